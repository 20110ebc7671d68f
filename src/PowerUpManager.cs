using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using MivoNor.Audio;
using MivoNor.Utils;

/// <summary>
/// Controls the use of power items such as hints, shuffling, and swapping.
/// </summary>
public class PowerUpManager : SaveableBehaviour
{
    //--Components
    [Header("In-Game Power Ups")]
    [SerializeField]
    private PowerUpHelper powerUpHelper;

    private PowerUpButton hintButton;
    private PowerUpButton shuffleButton;
    private PowerUpButton swapButton;
    private Button confirmSwapButton;
    private Image confirmSwapIcon;

    //--Sounds
    [Header("Sounds")]
    [SerializeField]
    private SoundHelper hintActivatedSound;
    [SerializeField]
    private SoundHelper shuffleActivatedSound;
    [SerializeField]
    private SoundHelper swapActivatedSound;
    [Space(10.0f)]
    [SerializeField]
    private SoundHelper hintWiggleSound;
    [SerializeField]
    private SoundHelper swapConfirmedSound;
    [SerializeField]
    private SoundHelper swapCancelledSound;
    [SerializeField]
    private SoundHelper swapSelectSound;
    [SerializeField]
    private SoundHelper swapDeselectSound;

    //--Power Up
    private int hintCount;
    private int shuffleCount;
    private int swapCount;

    //--Stats
    private int hintsUsed;
    private int shufflesUsed;
    private int swapsUsed;

    //--Settings
    [Header("Settings")]
    [SerializeField]
    private Vector2 idleHintActivateRange = new Vector2(5.0f, 8.0f);

    //--Colours
    [Header("Colours")]
    [SerializeField]
    private Color iconColorUnavailable = Color.white;

    private Color iconColorNormal = Color.white;


    //--Others
    // When idling, we need to give a hint even when the hint manager is not in a hint state yet.
    private float currentIdleTimer;
    private float idleHintActivateTime;
    private bool isShowingIdleHint;

    private bool isShowingHint;
    private bool isHintPaused;
    private bool isSwappingTiles;
    private bool isSwapConfirmed;

    //List of current letter tiles to be used in the word
    //  i.e. word will be "TIGER" has tile order [T, I, G, E, R]
    private List<Tile> currentHint;

    // List of all the tiles on the current board/level
    private List<Tile> allTiles = new List<Tile>();
    // All the possible words on the game board - including all possible tiles used to make this word
    private Dictionary<string, List<Tile>> allWords = new Dictionary<string, List<Tile>>();

    private Dictionary<string, string> powerUpStoreListings = new Dictionary<string, string>();
    private List<Tile> tilesToSwap;

    private Coroutine idleHintCR;
    private Coroutine hintCR;


    //--Delegates and Events
    public delegate void PowerUpPurchasedDelegate(PowerUpType type, int amount);
    public static event PowerUpPurchasedDelegate OnPowerUpPurchased = delegate { };


    //--Properties
    public Dictionary<string, string> PowerUpStoreListings { get { return powerUpStoreListings; } }

    public bool IsShowingHint { get { return isShowingHint; } }

    public bool IsHintPaused { get { return isHintPaused; } }

    public bool IsSwappingTiles { get { return isSwappingTiles; } }

    public List<Tile> CurrentHint { get { return currentHint; } }

    public int HintCount { get { return hintCount; } }

    public int ShuffleCount { get { return shuffleCount; } }

    public int SwapCount { get { return swapCount; } }


    #region MONO_BEHAVIOUR
    protected override void Awake()
    {
        base.Awake();

        // Store listings are rebuilt whenever remote settings arrive. Until then they hold the
        // built-in defaults.
        RemoteSettings.Updated += RemoteSettings_Updated;
        SetStoreListings();
    }

    protected void Start()
    {
        if (powerUpHelper == null)
            powerUpHelper = UIManager.Instance.PowerUpHelper;

        hintButton = powerUpHelper.HintButton;
        shuffleButton = powerUpHelper.ShuffleButton;
        swapButton = powerUpHelper.SwapButton;
        confirmSwapButton = powerUpHelper.ConfirmSwapButton;
        confirmSwapIcon = powerUpHelper.ConfirmSwapIcon;

        currentIdleTimer = 0.0f;
        // With the default range the first idle hint comes after 5 to 8 seconds without input.
        idleHintActivateTime = Random.Range(idleHintActivateRange.x, idleHintActivateRange.y);
    }

    protected void Update()
    {
        // The timer runs only while an idle hint is allowed and none is showing, so it keeps its
        // value through menus and swaps.
        if (!CanShowIdleHint() || isShowingIdleHint)
            return;

        currentIdleTimer += Time.deltaTime;
        // idleHintActivateTime is drawn again by ResetIdleHint, so each idle period waits a
        // different length of time.
        if (currentIdleTimer > idleHintActivateTime)
            GetIdleHint();
        else
        {
            Debug.Log(idleHintActivateTime - currentIdleTimer);
        }
    }

    protected void OnDestroy()
    {
        RemoteSettings.Updated -= RemoteSettings_Updated;
    }
    #endregion

    private void RemoteSettings_Updated()
    {
        SetStoreListings();
    }

    private void SetStoreListings()
    {
        // Clearing first is required because Dictionary.Add throws on a key that is already
        // present, and this runs again on every remote settings update.
        powerUpStoreListings.Clear();
        foreach (PowerUpType type in System.Enum.GetValues(typeof(PowerUpType)))
        {
            foreach (PowerUpPackSize size in System.Enum.GetValues(typeof(PowerUpPackSize)))
            {
                // Keys join the enum names, for example Hint and Small give "HintSmall". The same
                // key is used to look up the remote value.
                string key = string.Format("{0}{1}", type.ToString(), size.ToString());
                string value = null;
                if (type == PowerUpType.Hint)
                {
                    if (size == PowerUpPackSize.Small)
                        value = RemoteSettings.GetString(key, "1,15");
                    else if (size == PowerUpPackSize.Medium)
                        value = RemoteSettings.GetString(key, "5,65");
                    else if (size == PowerUpPackSize.Large)
                        value = RemoteSettings.GetString(key, "25,300");
                }
                else if (type == PowerUpType.Shuffle)
                {
                    if (size == PowerUpPackSize.Small)
                        value = RemoteSettings.GetString(key, "1,6");
                    else if (size == PowerUpPackSize.Medium)
                        value = RemoteSettings.GetString(key, "5,25");
                    else if (size == PowerUpPackSize.Large)
                        value = RemoteSettings.GetString(key, "25,100");
                }
                else if (type == PowerUpType.Swap)
                {
                    if (size == PowerUpPackSize.Small)
                        value = RemoteSettings.GetString(key, "1,8");
                    else if (size == PowerUpPackSize.Medium)
                        value = RemoteSettings.GetString(key, "5,35");
                    else if (size == PowerUpPackSize.Large)
                        value = RemoteSettings.GetString(key, "25,150");
                }

                // The value is stored as the raw comma-separated string and is not parsed here. A
                // type and size pair not covered above is stored as null.
                powerUpStoreListings.Add(key, value);
            }
        }
    }

    public void SetPowerupState(bool isEnabled)
    {
        // An empty power-up is marked out of items and its interactable state is left as it was.
        if (hintCount > 0)
        {
            hintButton.SetOutOfItems(false);
            hintButton.SetInteractable(isEnabled);
        }
        else
        {
            hintButton.SetOutOfItems(true);
        }

        if (shuffleCount > 0)
        {
            shuffleButton.SetOutOfItems(false);
            shuffleButton.SetInteractable(isEnabled);
        }
        else
        {
            shuffleButton.SetOutOfItems(true);
        }

        if (swapCount > 0)
        {
            swapButton.SetOutOfItems(false);
            swapButton.SetInteractable(isEnabled);
        }
        else
            swapButton.SetOutOfItems(true);
    }

    #region IN_GAME_CONTROL
    public void InitInGame()
    {
        allWords.Clear();
        allTiles.Clear();

        currentHint = null;
        hintCR = null;
        isShowingHint = false;
        hintButton.SetAnimActive(false);

        shuffleButton.SetAnimActive(false);
        swapButton.SetAnimActive(false);

        hintButton.UpdateCount(hintCount);
        shuffleButton.UpdateCount(shuffleCount);
        swapButton.UpdateCount(swapCount);

        hintButton.SetButtonType("BoolIsHint");
        shuffleButton.SetButtonType("BoolIsShuffle");
        swapButton.SetButtonType("BoolIsReset");

        // Swap starts disabled at level start. Other code calls SetPowerupState to enable it.
        swapButton.SetInteractable(false);
    }

    public void ResumeInGame()
    {
        hintButton.SetAnimActive(false);
        shuffleButton.SetAnimActive(false);
        swapButton.SetAnimActive(false);

        SetPowerupState(true);

        hintButton.UpdateCount(hintCount);
        shuffleButton.UpdateCount(shuffleCount);
        swapButton.UpdateCount(swapCount);
    }

    public void BuyPowerUp(PowerUpType type, int amount)
    {
        switch (type)
        {
            case PowerUpType.Hint:
                hintCount += amount;
                break;
            case PowerUpType.Shuffle:
                shuffleCount += amount;
                break;
            case PowerUpType.Swap:
                swapCount += amount;
                break;
        }

        // The event starts with an empty delegate, so it is not null unless every handler,
        // including that one, is removed.
        if (OnPowerUpPurchased != null)
            OnPowerUpPurchased(type, amount);
    }
    #endregion


    #region IDLE_HINT
    /// <summary>
    /// Whether an idle hint may be shown: in game, grid interactable, not spelling,
    /// not showing a hint, not swapping and not in the tutorial.
    /// </summary>
    private bool CanShowIdleHint()
    {
        return SaveableSingleton<GameManager>.Instance.IsInGame && MonoSingleton<GridManager>.Instance.IsInteractable && !SaveableSingleton<GameManager>.Instance.Game.IsSpellingWord && !IsShowingHint && !IsSwappingTiles && !MonoSingleton<UIManager>.Instance.InGameScreen.IsTutorial;
    }

    /// <summary>
    /// Shows an idle hint. Action is cancelled by a touch on screen.
    /// </summary>
    public void GetIdleHint()
    {
        isShowingIdleHint = true;
        currentIdleTimer = 0.0f;

        // The word map is rebuilt on every idle hint because shuffles and swaps change the grid
        // between calls.
        allWords = new Dictionary<string, List<Tile>>();
        allTiles = MonoSingleton<GridManager>.Instance.AllTiles;

        foreach (Tile currTile in allTiles)
        {
            var usedTiles = new List<Tile>() { currTile };
            GetAllWords(currTile.LetterChar.ToString(), currTile, usedTiles);
        }

        // Shortest words come first, so the idle hint points the player at one of the easier words
        // on the board.
        var words = allWords.OrderBy(x => x.Key.Length).Select(x => x.Key).ToList();
        if (words.Count == 0)
        {
            // With no word on the board the idle flag is cleared, and Update keeps counting toward
            // another attempt.
            isShowingIdleHint = false;
            return;
        }

        // Random.Range with ints excludes its upper bound, so the pick comes from the shortest
        // words only. With 10 words the index is 0 to 8; with more than 51 it is 0 to 49; with one
        // word Range(0, 0) returns 0.
        string hintWord = words[Random.Range(0, Mathf.Min(words.Count - 1, 50))];

        // Searching the board can take a while, so the conditions are checked again before the
        // looping hint starts.
        if (CanShowIdleHint())
            idleHintCR = StartCoroutine(CR_ShowIdleHint(allWords[hintWord]));
        else
            isShowingIdleHint = false;
    }

    /// <summary>
    /// Starts a looping Coroutine that keeps wiggling letter tiles in the specified word.
    /// This "idle hint" is only shown after a period of idle time in-game. Once show, only an
    /// input will remove it
    /// </summary>
    private IEnumerator CR_ShowIdleHint(List<Tile> tiles)
    {
        Tile prevTile = null;
        while (isShowingIdleHint)
        {
            foreach (Tile tile in tiles)
            {
                tile.AddHint(prevTile);

                prevTile = tile;
                yield return new WaitForSeconds(0.2f);
            }
            yield return new WaitForSeconds(1.0f);
        }
    }


    /// <summary>
    /// Resets the idle hint. This is called mostly at the beginning of an interaction to 
    /// prevent an idle hint while the player is using the board (currently only hint tiles)
    /// </summary>
    public void ResetIdleHint()
    {
        currentIdleTimer = 0.0f;
        idleHintActivateTime = Random.Range(idleHintActivateRange.x, idleHintActivateRange.y);

        if (!isShowingIdleHint)
            return;

        isShowingIdleHint = false;
        if (idleHintCR != null)
            StopCoroutine(idleHintCR);
        foreach (Tile tile in allTiles)
        {
            if (tile.IsHint)
                tile.RemoveHint();
        }
    }
    #endregion


    #region OBTAIN_HINT_SETUP
    /// <summary>
    /// Triggered by an input, this outlines one word by:
    /// - removal of initial Idle Hint, if present (by ResetIdleHint())
    /// - updating of the players hint count
    /// - all possible words on the board to be used in the hint code
    /// </summary>
    public void GetHint(string targetWord = "", bool isPower = false)
    {
        ResetIdleHint();

        // A named target word or a power call shows a hint even when the player has no hints left.
        // Only a plain press needs a positive count.
        if (hintCount > 0 || !string.IsNullOrEmpty(targetWord) || isPower)
        {
            // If the player is MOUSE-DOWN (isShowingHint) OR DISABLED (and not pressed via power button)...
            // return (do nothing)
            if (isShowingHint || hintButton.IsDisabled && !isPower)
            {
                return;
            }

            // Reset local list of words and list of tiles from current game manager's gridManager'
            allWords = new Dictionary<string, List<Tile>>();
            allTiles = MonoSingleton<GridManager>.Instance.AllTiles;

            foreach (Tile currTile in allTiles)
            {
                var usedTiles = new List<Tile>() { currTile };

                GetAllWords(currTile.LetterChar.ToString(), currTile, usedTiles);
            }

            ShowHint(targetWord, isPower);

            if (isPower)
            {
                hintButton.SetInteractable(false);
                shuffleButton.SetInteractable(false);
                swapButton.SetInteractable(false);
            }
            else
                hintActivatedSound.Play();
        }
        else if (hintCount <= 0)
        {
            // Reaching the store branch clamps the count back to zero before the store modal
            // opens.
            hintCount = 0;
            UIManager.Instance.StoreModal.Init(true);
        }
    }


    /// <summary>
    /// Searches the board for words and returns true as soon as at least one word can be spelled.
    /// </summary>
    /// <returns><c>true</c>, if spell was found, <c>false</c> otherwise.</returns>
    public bool CanSpellWord()
    {
        allWords = new Dictionary<string, List<Tile>>();
        allTiles = MonoSingleton<GridManager>.Instance.AllTiles;

        foreach (Tile currTile in allTiles)
        {
            var usedTiles = new List<Tile>() { currTile };
            GetAllWords(currTile.LetterChar.ToString(), currTile, usedTiles);

            // The search stops after the first starting tile that yields any word, so allWords may
            // hold only part of the board afterwards.
            if (allWords.Count > 0)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Gets a list of tiles which you can make a word with
    /// </summary>
    /// <returns>The adjacent tiles.</returns>
    /// <param name="currentTile">Current tile.</param>
    /// <param name="usedTiles">Used tiles.</param>
    private List<Tile> GetAdjacentTiles(Tile currentTile, List<Tile> usedTiles)
    {
        List<Tile> adjacentTiles = new List<Tile>();
        foreach (Tile adjTile in allTiles)
        {
            if (adjTile == null) continue;
            if (adjTile == currentTile) continue;
            // Tiles already on the path are skipped, so a word never uses the same tile twice.
            if (usedTiles.Contains(adjTile)) continue;

            // These checks cover all eight neighbours: left and right in the same row, above and
            // below in the same column, and the four diagonals.
            if (adjTile.Row == currentTile.Row)
            {
                if (adjTile.Column == currentTile.Column - 1 || adjTile.Column == currentTile.Column + 1)
                {
                    adjacentTiles.Add(adjTile);
                    continue;
                }
            }
            if (adjTile.Column == currentTile.Column)
            {
                if (adjTile.Row == currentTile.Row - 1 || adjTile.Row == currentTile.Row + 1)
                {
                    adjacentTiles.Add(adjTile);
                    continue;
                }
            }
            if (Mathf.Abs(adjTile.Column - currentTile.Column) == 1 && Mathf.Abs(adjTile.Row - currentTile.Row) == 1)
            {
                adjacentTiles.Add(adjTile);
            }
        }
        return adjacentTiles;
    }

    /// <summary>
    /// Populates the allWords class list with tiles that together make up valid words
    /// </summary>
    /// <param name="currentWord">Current word.</param>
    /// <param name="currentTile">Current tile.</param>
    /// <param name="usedTiles">Used tiles.</param>
    private void GetAllWords(string currentWord, Tile currentTile, List<Tile> usedTiles)
    {
        
        // A word is added the first time it is reached. Later paths that spell the same word are
        // ignored, so each word maps to the first tile path found.
        if (currentWord.Length >= SaveableSingleton<GameManager>.Instance.Game.MinWordLength && SaveableSingleton<WordManager>.Instance.DictionaryTrie.IsValidWord(currentWord))
        {
            if (!allWords.ContainsKey(currentWord))
            {
                // usedTiles is stored by reference. Callers pass a fresh list for each branch, so
                // a stored path is not changed later.
                allWords.Add(currentWord, usedTiles);
            }
        }

        // Search for all adjacent tiles
        List<Tile> adjTiles = GetAdjacentTiles(currentTile, usedTiles);
        // For each direction, continue to traverse
        foreach (Tile tile in adjTiles)
        {
            // Clone the string -- say CAT in CATS
            string word = currentWord + tile.LetterChar.ToString();

            // Create a copy of used tiles. When we navigate we don't want one direction to overwrite
            // and all of the subsequent directions
            List<Tile> copyUsedTiles = new List<Tile>(usedTiles);            

            //if the new "word" is a valid beginning of a word
            if (SaveableSingleton<WordManager>.Instance.DictionaryTrie.IsValidPrefix(word))
            {
                // A prefix is followed deeper, and it is recorded as a word on the next call if it
                // is one, for example CAT before going on to CATS.
                copyUsedTiles.Add(tile);

                GetAllWords(word, tile, copyUsedTiles);
            }

            //if the word (at this point, say "CATS") is a valid WORD and not already in allWord hash...
            else if (word.Length >= SaveableSingleton<GameManager>.Instance.Game.MinWordLength && 
                     SaveableSingleton<WordManager>.Instance.DictionaryTrie.IsValidWord(word)   && 
                     !allWords.ContainsKey(word))
            {
                copyUsedTiles.Add(tile);
                allWords.Add(word, copyUsedTiles);
            }            
        }
    }

    public string GetTopicWord()
    {
        allTiles = MonoSingleton<GridManager>.Instance.AllTiles;
        
        foreach (Tile currTile in allTiles)
        {
            var usedTiles = new List<Tile>() { currTile };
            
            var word = SearchForTopicWord(currTile.LetterChar.ToString(), currTile, usedTiles);

            // Word is not null
            if (word != null)
            {
                return word;                
            }
        }
        // Null means no topic word could be traced from any starting tile.
        return null;
    }
    #endregion

    private string SearchForTopicWord(string currentWord, Tile currentTile, List<Tile> usedTiles)
    {
        // A topic word must be long enough, belong to the current topic, not be completed yet, and
        // also be a valid dictionary word. Topic lists are compared in lower case.
        if (currentWord.Length >= SaveableSingleton<GameManager>.Instance.Game.Referee.MinTopicWordHintLength && 
            SaveableSingleton<GameManager>.Instance.CurrentLevel.Topic.AllTopicWords.Contains(currentWord.ToLower()) && 
            !SaveableSingleton<GameManager>.Instance.CurrentLevel.Topic.CompletedTopicWords.Contains(currentWord.ToLower()) &&
            SaveableSingleton<WordManager>.Instance.DictionaryTrie.IsValidWord(currentWord))
        {
            return currentWord;           
        }

        // Search for all adjacent tiles
        List<Tile> adjTiles = GetAdjacentTiles(currentTile, usedTiles);
        // For each direction, continue to traverse
        foreach (Tile tile in adjTiles)
        {
            // Clone the string -- say CAT in CATS
            string word = currentWord + tile.LetterChar.ToString();

            // Create a copy of used tiles. When we navigate we don't want one direction to overwrite
            // and all of the subsequent directions
            List<Tile> copyUsedTiles = new List<Tile>(usedTiles);

            if (word.Length >= SaveableSingleton<GameManager>.Instance.Game.Referee.MinTopicWordHintLength &&
                SaveableSingleton<GameManager>.Instance.CurrentLevel.Topic.AllTopicWords.Contains(word.ToLower()) &&
                !SaveableSingleton<GameManager>.Instance.CurrentLevel.Topic.CompletedTopicWords.Contains(word.ToLower()) &&
                SaveableSingleton<WordManager>.Instance.DictionaryTrie.IsValidWord(word))
            {
                return word;
            }

            //if the new "word" is a valid beginning of a word
            if (SaveableSingleton<WordManager>.Instance.DictionaryTrie.IsValidPrefix(word))
            {
                // The search descends only when some topic word starts with this prefix. A branch
                // that finds nothing leaves the remaining adjacent tiles to be tried.
                for (int i = 0; i < SaveableSingleton<GameManager>.Instance.CurrentLevel.Topic.AllTopicWords.Count; i++)
                {
                    if (SaveableSingleton<GameManager>.Instance.CurrentLevel.Topic.AllTopicWords[i].StartsWith(word.ToLower()))
                    {
                        copyUsedTiles.Add(tile);

                        string found = SearchForTopicWord(word, tile, copyUsedTiles);
                        if (found != null) return found;
                        break;
                    }
                }
            }
        }
        return null;
    }

    #region HINT_VISUAL
    /// <summary>
    /// Shows the hint. Creates and activates a string of style adjacent tiles
    /// </summary>
    private void ShowHint(string targetWord, bool isPower = false)
    {
        if (!SaveableSingleton<GameManager>.Instance.IsInGame)
            return;
        
        if (!isShowingHint)
        {
            int wordScore = 0;
            string wordKey = string.Empty;

            // Keys in allWords are built from tile letters and are compared here in upper case.
            // When the target is missing or empty, the word with the highest score is picked, and
            // a word must score above zero to be chosen.
            if (!allWords.ContainsKey(targetWord.ToUpper()))
            {
                // Pick the word with the highest score
                foreach (string word in allWords.Keys)
                {
                    int achievedScore = SaveableSingleton<GameManager>.Instance.GetWordScore(allWords[word]);
                    if (achievedScore > wordScore)
                    {
                        wordKey = word;
                        wordScore = achievedScore;
                    }
                }
            }
            else
                wordKey = targetWord.ToUpper();

            // No word on the board scores above zero: nothing is shown and no hint is spent.
            if (!allWords.ContainsKey(wordKey))
                return;

            if (string.IsNullOrEmpty(targetWord) && !isPower)
            {
                // Update local hintCount
                hintCount--;
                hintButton.UpdateCount(hintCount);
                hintsUsed++;

                SaveableSingleton<AchievementManager>.Instance.UpdateAchievementProgressByID("UH", hintsUsed);
            }

            // currentHint holds the same list object that is stored in allWords. StopHint clears
            // that list in place.
            currentHint = allWords[wordKey];
            hintCR = StartCoroutine(CR_ShowHint(currentHint));
        }
    }

    /// <summary>
    /// Triggered by an interaction with the hint button. Will halt the current
    /// hint Coroutine and thereby remove the hints
    /// </summary>
    public void StopHint()
    {
        if (currentHint != null)
        {
            if (hintCR != null)
                StopCoroutine(hintCR);

            foreach (Tile tile in currentHint)
            {
                if (tile.IsSelected)
                    tile.Select(false);

                tile.DisableArrow();
            }

            // Tiles showing the hint lose it, and all other tiles are faded back in to undo the
            // fade from CR_ShowHint.
            foreach (Tile tile in allTiles)
            {
                if (tile.IsHint)
                    tile.RemoveHint();
                else
                {
                    tile.FadeIn();
                }
            }

            currentHint.Clear();
        }
        
        isShowingHint = false;
        hintButton.SetAnimActive(false);
        isHintPaused = false;

        // Shuffle and swap become usable again directly through the button, without the
        // out-of-items check in SetPowerupState.
        powerUpHelper.ShuffleButton.Button.interactable = true;
        powerUpHelper.SwapButton.Button.interactable = true;
    }

    public void PauseHint()
    {
        // Pausing with no active hint does nothing, so ResumeHint later finds isHintPaused false
        // and leaves things unchanged.
        if (currentHint == null || currentHint.Count == 0)
            return;

        isHintPaused = true;
        if (hintCR != null)
            StopCoroutine(hintCR);

        foreach (Tile tile in allTiles)
        {
            if (tile.IsHint)
                tile.RemoveHint();
            else
                tile.FadeIn();
        }
    }

    public void ResumeHint()
    {
        // Resume restarts the coroutine from the first tile of the saved hint.
        if (currentHint == null || !isHintPaused)
            return;

        isHintPaused = false;
        hintCR = StartCoroutine(CR_ShowHint(currentHint));
    }


    /// <summary>
    /// Coroutine that triggers the "arrows" and tile hint animations to wiggle (wiggling
    /// animation is controlled in the Tile.cs body) in a adjacent pattern, giving sense of a word
    /// </summary>
    /// <returns>The show hint.</returns>
    /// <param name="tiles">Tiles.</param>
    private IEnumerator CR_ShowHint(List<Tile> tiles)
    {
        // StartCoroutine runs this up to the first yield right away, so isShowingHint is already
        // true when ShowHint returns.
        isShowingHint = true;

        // Every tile outside the hinted word is faded so the word stands out. StopHint and
        // PauseHint fade them back in.
        List<Tile> notHintTiles = new List<Tile>(allTiles);
        foreach (Tile tile in allTiles)
        {
            if (tiles.Contains(tile))
                notHintTiles.Remove(tile);
        }

        foreach (Tile tile in notHintTiles)
        {
            tile.FadeOut();
        }

        Tile prevTile = null;
        while (isShowingHint)
        {
            foreach (Tile tile in tiles)
            {
                // prevTile carries over between loops, so after the first pass the first tile is
                // linked back to the last tile of the word.
                tile.AddHint(prevTile);

                prevTile = tile;
                hintWiggleSound.Play();
                yield return new WaitForSeconds(0.2f);
            }
            yield return new WaitForSeconds(1.0f);
        }
    }
    #endregion


    #region SHUFFLE
    public void Shuffle(bool isFree = false)
    {
        if (!SaveableSingleton<GameManager>.Instance.IsInGame)
            return;

        ResetIdleHint();
        if (shuffleCount > 0 || isFree)
        {
            if (shuffleButton.IsDisabled)
                return;

            // A running hint is stopped first because the shuffle moves its tiles.
            StopHint();

            hintButton.SetInteractable(false);
            swapButton.SetInteractable(false);

            // A free shuffle costs nothing and does not count toward the achievement.
            // FinishShuffle turns the buttons back on when the grid is done.
            if (!isFree)
            {
                --shuffleCount;
                shuffleButton.UpdateCount(shuffleCount);
                shuffleButton.SetInteractable(false);
                shufflesUsed++;

                SaveableSingleton<AchievementManager>.Instance.UpdateAchievementProgressByID("USh", shufflesUsed);
            }

            MonoSingleton<GridManager>.Instance.ShuffleGrid();
            shuffleActivatedSound.Play();
        }
        else
        {
            shuffleCount = 0;
            UIManager.Instance.StoreModal.Init(true);
        }
    }

    public void FinishShuffle()
    {
        ResetIdleHint();
        shuffleButton.SetAnimActive(false);
        shuffleButton.SetInteractable(true);
        hintButton.SetInteractable(true);
        swapButton.SetInteractable(true);
    }
    #endregion


    #region TILE_SWAP

    public void ShowSwapOptions()
    {
        if (!SaveableSingleton<GameManager>.Instance.IsInGame)
            return;

        ResetIdleHint();

        if (swapCount > 0)
        {
            isSwappingTiles = true;
            isSwapConfirmed = false;

            powerUpHelper.PowerUpAnimator.SetBool("BoolIsHidden", true);
            confirmSwapButton.interactable = false;
            confirmSwapIcon.color = iconColorUnavailable;

            // The hint is paused, not stopped, so cancelling the swap can bring the same hint
            // back.
            PauseHint();
            foreach (Tile tile in allTiles)
            {
                // All tiles start faded and unselected. AddToSwapTiles fades chosen tiles back in.
                tile.FadeOut();
                tile.Select(false);
            }

            swapActivatedSound.Play();
        }
        else
        {
            swapCount = 0;
            UIManager.Instance.StoreModal.Init(true);
        }
    }

    public void AddToSwapTiles(Tile newTile)
    {
        if (tilesToSwap == null)
            tilesToSwap = new List<Tile>();

        // Check if tile already exists
        if (tilesToSwap.Contains(newTile))
        {
            tilesToSwap.Remove(newTile);
            newTile.FadeOut();
            newTile.SetSwap(false);

            swapDeselectSound.Play();
        }
        else if (tilesToSwap.Count < 2)
        {
            tilesToSwap.Add(newTile);
            newTile.FadeIn();
            newTile.SetSwap(true);

            swapSelectSound.Play();
        }

        // Confirm is enabled only with exactly two tiles held.
        confirmSwapButton.interactable = tilesToSwap.Count == 2;
        confirmSwapIcon.color = (tilesToSwap.Count == 2) ? iconColorNormal : iconColorUnavailable;
    }


    public void ConfirmSwap()
    {
        // ConfirmSwap and CancelSwap share one flag, so only the first of them acts in each swap
        // session. ShowSwapOptions resets the flag.
        if (!isSwapConfirmed)
        {
            isSwapConfirmed = true;

            // This expects two chosen tiles, which the confirm button allows only when the count
            // is exactly two.
            MonoSingleton<GridManager>.Instance.SwapTiles(tilesToSwap[0], tilesToSwap[1]);

            // The count goes down only on confirm. Opening or cancelling a swap costs nothing.
            --swapCount;
            swapsUsed++;
            SaveableSingleton<AchievementManager>.Instance.UpdateAchievementProgressByID("USw", swapsUsed);
            swapButton.UpdateCount(swapCount);

            swapConfirmedSound.Play();
        }
    }

    public void CancelSwap()
    {
        if (!isSwapConfirmed)
        {
            isSwapConfirmed = true;

            if (tilesToSwap != null)
            {
                for (int i = 0; i < tilesToSwap.Count; ++i)
                    tilesToSwap[i].SetSwap(false);
                tilesToSwap.Clear();
            }

            isSwappingTiles = false;

            powerUpHelper.PowerUpAnimator.SetBool("BoolIsHidden", false);
            foreach (Tile tile in allTiles)
                tile.FadeIn();

            // This brings back a hint that ShowSwapOptions paused. Without a paused hint the call
            // does nothing.
            ResumeHint();

            swapCancelledSound.Play();
        }
    }

    public void FinishSwap()
    {
        for (int i = 0; i < tilesToSwap.Count; ++i)
            tilesToSwap[i].SetSwap(false);
        tilesToSwap.Clear();

        isSwappingTiles = false;

        powerUpHelper.PowerUpAnimator.SetBool("BoolIsHidden", false);
        foreach (Tile tile in allTiles)
            tile.FadeIn();

        // After a swap the old hint path may no longer spell a word, so the hint is stopped, not
        // resumed.
        ResetIdleHint();
        StopHint();
    }
    #endregion


    #region SAVE_LOAD
    public override Dictionary<string, string> Save()
    {
        // These short keys must match the ones read in Load. Changing one loses that value from
        // existing saves.
        Dictionary<string, string> saveDict = new Dictionary<string, string>()
        {
            { "HC", hintCount.ToString() },
            { "ShC", shuffleCount.ToString() },
            { "SC", swapCount.ToString() },
            { "HU", hintsUsed.ToString() },
            { "ShU", shufflesUsed.ToString() },
            { "SwU", swapsUsed.ToString() }
        };
        return saveDict;
    }

    public override void Load(Dictionary<string, string> data)
    {
        // Null data means there is no save yet, so every count starts at zero.
        if (data == null)
        {
            hintCount = 0;
            shuffleCount = 0;
            swapCount = 0;
            hintsUsed = 0;
            shufflesUsed = 0;
            swapsUsed = 0;
            return;
        }

        // A missing key keeps the current value. Convert.ToInt32 throws on text that is not a
        // number.
        if (data.ContainsKey("HC"))
            hintCount = System.Convert.ToInt32(data["HC"]);

        if (data.ContainsKey("ShC"))
            shuffleCount = System.Convert.ToInt32(data["ShC"]);

        if (data.ContainsKey("SC"))
            swapCount = System.Convert.ToInt32(data["SC"]);

        if (data.ContainsKey("HU"))
            hintsUsed = System.Convert.ToInt32(data["HU"]);

        if (data.ContainsKey("ShU"))
            shufflesUsed = System.Convert.ToInt32(data["ShU"]);

        if (data.ContainsKey("SwU"))
            swapsUsed = System.Convert.ToInt32(data["SwU"]);
    }
    #endregion
}
