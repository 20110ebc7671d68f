/*
 * Owns the word dictionary, the word of the day and the letters dealt to board tiles. Start loads
 * the word-of-the-day file, has DictionaryManager build the trie through a callback and picks
 * today's word, repeating the pick whenever remote settings update. GetWeightedLetter steers new
 * tiles toward spelling a seed word along adjacent tiles, keeping seed state in fields that
 * ResetLetterWeighting clears. Save and Load persist the word-of-the-day dates, streak and count.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MivoNor.Utils;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class WordManager : SaveableSingleton<WordManager> {
    public Trie DictionaryTrie {
        get { return dictionaryTrie; }
    } 
    
    public string WordOfTheDay { get { return wordOfTheDay; } }
    /// <summary>
    /// Placeholder kept while no list has supplied a word for today.
    /// </summary>
    public static string NoWordOfTheDay = "---";
    private string wordOfTheDay = NoWordOfTheDay;
    private string[] wordsOfTheDay;
    
    public bool HasLoaded { get { return trieReady; }}
    
    [Header("Tile Letters")]
    [SerializeField] private List<TileLetters> tileLetterLists;

    private Trie dictionaryTrie;
    private bool trieReady;

    DateTime lastWOTDSpelled;
    DateTime lastWOTDRewardCollected;
    int currentWOTDStreak;
    int WOTDSpelledCount;

    /// <summary>
    /// Reported as at least 1, so a fresh save with streak 0 shows 1.
    /// </summary>
    public int CurrentWOTDStreak { get { return Mathf.Max(currentWOTDStreak, 1); } }
    /// <summary>
    /// Both checks compare local calendar dates, so they turn false at local midnight.
    /// </summary>
    public bool HasSpelledWOTD { get { return lastWOTDSpelled.Date == DateTime.Today; } }
    public bool HasCollectedWOTDReward { get { return lastWOTDRewardCollected.Date == DateTime.Today; } }
    public int TileLetterCount {
        get { return tileLetterLists.Count; } 
    }

    protected void Start() {
        trieReady = false;

        TextAsset textFile = Resources.Load<TextAsset>("WordOfTheDay");
        if (textFile == null || textFile.text == null) {
            Debug.Log("Read Error: WordOfTheDay.txt");
        }

        wordsOfTheDay = textFile.text.Split('\n');

        LoadWordData();

        UnityEngine.RemoteSettings.Updated += RemoteSettings_Updated;
        
        SetWordOfTheDay();
    }

    private void RemoteSettings_Updated() {
        SetWordOfTheDay();
    }

    protected void OnDestroy() {
        UnityEngine.RemoteSettings.Updated -= RemoteSettings_Updated;
    }

    private void SetWordOfTheDay() {
        DateTime now = DateTime.Now;
        string key = string.Format("dailyWords_{0}", now.Month.ToString("00"));
        string dailyWordCSV = RemoteSettings.GetString(key, wordsOfTheDay[now.Month - 1]);
        string[] dailyWords = dailyWordCSV.Split(',');

        int dayOfMonth = now.Day - 1;
        if (dayOfMonth < dailyWords.Length) {
            wordOfTheDay = dailyWords[dayOfMonth];
        }   
    }

    private void LoadWordData() {
        Stopwatch timer = new Stopwatch();
        timer.Start();

        // IsValidWord refuses lookups until this callback sets trieReady.
        DictionaryManager.Instance.CreateTrie(dictionary => {
            dictionaryTrie = dictionary;
            trieReady = true;
            timer.Stop();
        });
    }

    public bool IsValidWord(string word) {
        if (!trieReady) {
            Debug.LogError("Cannot check words before dictionary has loaded");
            return false;
        }
        
        word = word.ToLower();
        bool isValid = dictionaryTrie.IsValidWord(word);
        return isValid;
    }

    [Serializable]
    public class TileLetters {
        public List<string> letters;
    }

    /// <summary>
    /// Seed letters still to place, head first.
    /// </summary>
    private List<string> seedWordLetters;
    /// <summary>
    /// The seed as laid so far plus what remains; entry i must match trail tile i.
    /// </summary>
    private string seedWord;
    private List<Tile> currentSeedTrail;

    public void ResetLetterWeighting() {
        seedWordLetters = null;
        seedWord = string.Empty;
        currentSeedTrail = null;
        failCount = 0;
    }

    /// <summary>
    /// Consecutive tiles that got no seed letter.
    /// </summary>
    private int failCount;
    public string GetWeightedLetter(Tile tile) {
        if (seedWordLetters == null) {
            seedWordLetters = new List<string>();
        }

        float chanceOfSeedChar = .45f;

        // A new seed is picked when the current one is used up, its trail no longer holds the seed
        // letters on adjacent tiles, or misses reach half the tile count (integer division: 31
        // tiles allow 15).
        if (seedWordLetters.Count == 0 || !IsTrailConnected() ||
            failCount >= GridManager.Instance.AllTiles.Count/2) {
            string newSeedWord = "";
            
            if (SaveableSingleton<GameManager>.Instance.CurrentLevel.Mode == LevelMode.Hangman) {
                HangmanHelper hangmanHelper = SaveableSingleton<GameManager>.Instance.Game.HangmanHelper;
                HangmanReferee referee = SaveableSingleton<GameManager>.Instance.Game.Referee as HangmanReferee;
                // Hangman first seeds with the unused target letters joined together. If the board
                // already holds at least twice each one's count in that seed, it seeds with the
                // referee's next target word instead. For unused C and A, a board with two Cs and
                // one A keeps "CA". An empty list also passes the check.
                newSeedWord = string.Join("", hangmanHelper.GetUnusedLetters().ToArray()).ToUpper();
                bool  lettersOnBoard = true;
                foreach (char letter in newSeedWord) {
                    if (GridManager.Instance.LetterCount(letter.ToString()) < (2 * GetLetterCount(newSeedWord, letter.ToString()))) {
                        lettersOnBoard = false;
                        break;
                    }
                }

                if (lettersOnBoard) {
                    newSeedWord = referee.NextTargetWord.ToUpper();
                }
                // Raises the chance of placing a seed letter on a tile whose list lacks it.
                chanceOfSeedChar = .65f;
            } else {
                // Copied, so adding the word of the day leaves the topic's own list untouched.
                List<string> availableWords = new List<string>(SaveableSingleton<GameManager>.Instance.CurrentLevel.Topic.AllTopicWords);
                if (availableWords.Count != 0 && wordOfTheDay != NoWordOfTheDay) {
                    // The word of the day joins the pool only when the topic has words and the
                    // month's list gave a word for today.
                    availableWords.Add(wordOfTheDay);
                }

                if (availableWords.Count > 0) {
                    // Integer Random.Range excludes its upper bound. An empty pool gives an empty
                    // seed, so the next call picks again.
                    newSeedWord = availableWords[UnityEngine.Random.Range(0, availableWords.Count)].ToUpper();
                } else {
                    newSeedWord = string.Empty;
                }
            }

            seedWordLetters = new List<string>();

            foreach (char c in newSeedWord) {
                seedWordLetters.Add(c.ToString());
            }

            seedWord = newSeedWord;
            currentSeedTrail = new List<Tile>();
        }

        // Tile IDs map to letter lists by modulo, so ID 7 with 3 lists uses list 1. The copy lets
        // the vowel filters below remove entries.
        List<string> availableLetters = new List<string>(tileLetterLists[tile.TileID % tileLetterLists.Count].letters);

        Tile previousTile = currentSeedTrail.LastOrDefault();
        // The first seed letter may go on any tile; later ones need a tile within one row and one
        // column of the last seed tile, diagonals included.
        bool isWithinOne = currentSeedTrail.Count  == 0 || (Mathf.Abs(tile.Row - previousTile.Row) <= 1 && Mathf.Abs(tile.Column - previousTile.Column) <= 1);
        string targetChar = seedWordLetters.Count > 0 ? seedWordLetters[0].ToUpper() : string.Empty;
        int currentLetterCount = GridManager.Instance.LetterCount(targetChar);
        int seedLetterCount = GetLetterCount(seedWord, targetChar);
        // Caps the board at twice the letter's count in the seed: a letter appearing once in the
        // seed is placed only while the board has fewer than two.
        if (seedWordLetters.Count > 0 && (availableLetters.Contains(targetChar) || UnityEngine.Random.value <= chanceOfSeedChar) && isWithinOne && currentLetterCount < seedLetterCount * 2) {
            failCount = 0;
            seedWordLetters.RemoveAt(0);
            currentSeedTrail.Add(tile);
            return targetChar;
        } else if (seedWordLetters.Count > 0 && currentLetterCount >= seedLetterCount * 2) {
            // The capped head letter is skipped, in seedWord too, so that seedWord[i] stays the
            // letter of the trail's tile i for IsTrailConnected.
            seedWordLetters.Remove(targetChar);
            seedWord = seedWord.Remove(currentSeedTrail.Count, 1);
        }

        // Reached whether the head letter was skipped or refused, so both count as a miss.
        failCount++;
        
        int vowelCount = 0;
        // Scans the eight neighbours; null tiles are skipped.
        for (int x = -1; x < 2; x++) {
            for (int y = -1; y < 2; y++) {
                if (x == 0 && y == 0) {
                    continue;
                }

                Tile nearby = GridManager.Instance.GetTile(tile.Column + x, tile.Row + y);
                if (nearby != null) {
                    // A neighbouring Q with no U in its own 3x3 block makes this tile a "U" at
                    // once, before vowels are counted.
                    if (nearby.LetterChar == 'Q') {
                        bool uChar = false;
                        for (int r = -1; r < 2; r++) {
                            if (!uChar) {
                                for (int c = -1; c < 2; c++) {
                                    Tile uTile = GridManager.Instance.GetTile(nearby.Column + c, nearby.Row + r);
                                    if (uTile != null && uTile.LetterChar == 'U') {
                                        uChar = true;
                                        break;
                                    }
                                }
                            }
                        }

                        if (!uChar) {
                            return "U";
                        }
                    } else if (vowels.Contains(nearby.LetterChar)) {
                        vowelCount += 1;
                    }
                }
            }
        }

        // Below two vowel neighbours, only vowels from the list are kept; above five, only
        // consonants; two to five picks from the whole list. A filter that empties the list falls
        // back to a pick from the full list.
        if (vowelCount < 2) {
            // Get a vowel
            for (int i = 0; i < availableLetters.Count; i++) {
                // Convert.ToChar needs each list entry to be exactly one character.
                if (!vowels.Contains(Convert.ToChar(availableLetters[i]))) {
                    availableLetters.RemoveAt(i);
                    // Steps back after RemoveAt so the element shifted into slot i is checked.
                    i--;
                }            
            }
            if (availableLetters.Count != 0) {
                return availableLetters[UnityEngine.Random.Range(0, availableLetters.Count)];
            }

            return tileLetterLists[tile.TileID % tileLetterLists.Count].letters[UnityEngine.Random.Range(0, tileLetterLists[tile.TileID % tileLetterLists.Count].letters.Count)];
        } else if (vowelCount > 5) {
            // Get a consonant
            for (int i = 0; i < availableLetters.Count; i++) {
                if (vowels.Contains(Convert.ToChar(availableLetters[i]))) {
                    availableLetters.RemoveAt(i);
                    i--;
                }            
            }
            if (availableLetters.Count != 0) {
                return availableLetters[UnityEngine.Random.Range(0, availableLetters.Count)];
            }
            return tileLetterLists[tile.TileID % tileLetterLists.Count].letters[UnityEngine.Random.Range(0, tileLetterLists[tile.TileID % tileLetterLists.Count].letters.Count)];
        }
        return tileLetterLists[tile.TileID % tileLetterLists.Count].letters[UnityEngine.Random.Range(0, tileLetterLists[tile.TileID % tileLetterLists.Count].letters.Count)];
    }

    private static List<char> vowels = new List<char> { 'A', 'E', 'I', 'O', 'U' };

    /// <summary>
    /// True with no trail or a single tile. Otherwise each tile but the last must still show
    /// seedWord's letter at its index and touch the next tile, diagonals included; a null entry
    /// fails.
    /// </summary>
    private bool IsTrailConnected() {
        if (currentSeedTrail == null) {
            return true;
        }

        if (currentSeedTrail.Count <= 1) {
            return true;
        }

        for (int i = 0; i < currentSeedTrail.Count-1; i++) {
            if (currentSeedTrail[i] == null) {
                return false;
            }

            if (currentSeedTrail[i].LetterChar != seedWord[i]) {
                return false;
            }
            
            if (Mathf.Abs(currentSeedTrail[i].Row - currentSeedTrail[i+1].Row) > 1 || Mathf.Abs(currentSeedTrail[i].Column - currentSeedTrail[i+1].Column) > 1) {
                return false;
            }
        }

        return true;
    }
    
    /// <summary>
    /// Counts only the first character of letter, case-sensitively; a null or empty letter counts
    /// 0.
    /// </summary>
    private int GetLetterCount(string word, string letter) {
        if (string.IsNullOrEmpty(letter)) {
            return 0;
        }
        
        char chr = letter[0];
        int count = 0;
        foreach (char c in word) {
            if (c == chr) {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// In hangman mode, scans this tile's list in order and returns the first entry that is still
    /// an unused target letter, so that choice is not random. Otherwise it picks uniformly from the
    /// list.
    /// </summary>
    public string GetRandomLetter(int tileID) {
        List<string> availableLetters = tileLetterLists[tileID % tileLetterLists.Count].letters;
        if (SaveableSingleton<GameManager>.Instance.Game.Mode == LevelMode.Hangman) {
            List<string> unusedLetters =
                SaveableSingleton<GameManager>.Instance.Game.HangmanHelper.GetUnusedLetters();
            for (int i = 0; i < availableLetters.Count; i++) {
                for (int j = 0; j < unusedLetters.Count; j++) {
                    if (availableLetters[i] == unusedLetters[j]) {
                        return availableLetters[i];
                    }
                }
            }
        }
        int rand = Random.Range(0, availableLetters.Count);
        return availableLetters[rand];
    }

    /// <summary>
    /// Counts at most once per local day. Spelling on the day after the last spelling extends the
    /// streak; any longer gap restarts it at 1. The running total becomes the progress of the WOTD
    /// achievement.
    /// </summary>
    public void WOTDSpelled() {
        if (lastWOTDSpelled.Date == DateTime.Today) {
            // Already spelled today
            return;
        }

        DateTime yesterday = DateTime.Now.AddDays(-1);
        if (lastWOTDSpelled.Date == yesterday.Date) {
            currentWOTDStreak++;
        } else {
            currentWOTDStreak = 1;
        }

        WOTDSpelledCount++;
        
        AchievementManager.Instance.UpdateAchievementProgressByID(AchievementManager.WOTDAchievementID, WOTDSpelledCount);
        lastWOTDSpelled = DateTime.Now;
    }

    public void CollectedWOTDReward() {
        lastWOTDRewardCollected = DateTime.Now;
    }

    /// <summary>
    /// Position j swaps with a random index from j to the end. For 4 items, j = 1 and value 0.5
    /// give k = 1 + (int)(0.5 * 3) = 2.
    /// </summary>
    public static void ShuffleList<T>(List<T> list) {
        for (int i = list.Count, j = 0; j < i; j++) {
            // Random.value can return 1.0 exactly, which would give k = Count.
            int k = Mathf.Min(j + (int)(UnityEngine.Random.value * (i - j)), i - 1);
            T temp = list[k];
            list[k] = list[j];
            list[j] = temp;
        }
    }
    
    /// <summary>
    /// Dates are saved as file-time numbers, which Load reads back with DateTime.FromFileTime.
    /// </summary>
    public override Dictionary<string, string> Save() {
        var data = new Dictionary<string, string>();
        data.Add("lastWOTDSpelled", lastWOTDSpelled.ToFileTime().ToString());
        data.Add("lastWOTDRewardCollected", lastWOTDRewardCollected.ToFileTime().ToString());
        data.Add("currentStreak", currentWOTDStreak.ToString());
        data.Add("WOTDSpelledCount", WOTDSpelledCount.ToString());

        return data;
    }

    /// <summary>
    /// Only keys that are present overwrite fields. A null dictionary resets the dates to file time
    /// 0 and the counts to zero, so HasSpelledWOTD is false and the next spelling starts a streak
    /// of 1.
    /// </summary>
    public override void Load(Dictionary<string, string> data) {
        if (data != null) {
            if (data.ContainsKey("lastWOTDSpelled")) {
                lastWOTDSpelled = DateTime.FromFileTime(Convert.ToInt64(data["lastWOTDSpelled"]));
            }
            if (data.ContainsKey("lastWOTDRewardCollected")) {
                lastWOTDRewardCollected = DateTime.FromFileTime(Convert.ToInt64(data["lastWOTDRewardCollected"]));
            }
            if (data.ContainsKey("currentStreak")) {
                currentWOTDStreak = Convert.ToInt32(data["currentStreak"]);
            }
            if (data.ContainsKey("WOTDSpelledCount")) {
                WOTDSpelledCount = Convert.ToInt32(data["WOTDSpelledCount"]);
            }
        } else {
            lastWOTDSpelled = DateTime.FromFileTime(0);
            lastWOTDRewardCollected = DateTime.FromFileTime(0);
            currentWOTDStreak = 0;
            WOTDSpelledCount = 0;
        }
    }
}
