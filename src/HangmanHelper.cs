/*
 * Shows the hangman target word as a row of letter tiles in the in-game tray and keeps their
 * states in step with the player's spelling. CreateWord must run first, since it builds the letter
 * list every other method reads. UpdateLetterStates compares each spelling it gets with the
 * previous one, then marks or releases one tray letter. ValidateLetterStates commits the marked
 * letters. CompleteTopicWord animates the finish and then calls back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MivoNor.Audio;
using MivoNor.Utils;
using UnityEngine;

public class HangmanHelper : MonoBehaviour {
    [Header("Settings")]
    [SerializeField] private GameObject topicWordLetterPrefab;

    [Header("Sounds")] 
    [SerializeField] private SoundHelper useLetterSound;
    [SerializeField] private SoundHelper targetWordCompleteSound;

    private List<TopicWordLetter> allLetters;
    private string targetWord;
    /// <summary>
    /// The spelling seen by the last UpdateLetterStates call; ValidateLetterStates clears it.
    /// </summary>
    private string previousWord = string.Empty;

    public string CurrentWord {
        get { return targetWord; }
    }

    public void CreateWord(string word) {
        targetWord = word;

        Transform tray = UIManager.Instance.InGameScreen.TopicWordTray;
        if (tray == null) {
            Debug.Log("topic word tray set incorrectly");
        }

        foreach (Transform child in tray) {
            Destroy(child.gameObject);
        }

        // The old letter objects go with the tray children destroyed above, so the list is emptied
        // to match.
        if (allLetters != null) { allLetters.Clear(); } else { allLetters = new List<TopicWordLetter>(); }
        
        // Tray letters hold upper-case characters; targetWord keeps the case it was given.
        word = word.ToUpper();
        foreach (char letter in word) {
            TopicWordLetter newLetter =
                Instantiate(topicWordLetterPrefab, UIManager.Instance.InGameScreen.TopicWordTray)
                    .GetComponent<TopicWordLetter>();
            newLetter.InitLetter(letter);
            allLetters.Add(newLetter);
        }
    }

    public void UpdateLetterStates(string _currentWord) {
        if (string.IsNullOrEmpty(_currentWord)) {
            ResetLetterStates();
        } else if (previousWord.Length < _currentWord.Length) {
            //Add a letter
            string difference = _currentWord;
            // Removes one occurrence of each previous character from the new spelling, leaving the
            // added one: "CA" to "CAT" leaves "T". Regex.Escape keeps characters such as '.'
            // literal.
            foreach (char ch in previousWord) {
                Regex rx = new Regex(Regex.Escape(ch.ToString()));
                difference = rx.Replace(difference, string.Empty, 1);
            }
            
            // An empty difference yields a space, which marks nothing unless the word itself holds
            // a space.
            char targetChar = difference.Length > 0 ? difference[0] : ' ';
            
            foreach (TopicWordLetter letter in allLetters) {
                // Marks the leftmost tray letter of that character that is still unused.
                if (letter.LetterChar == targetChar && letter.State == LetterState.NotUsed) {
                    letter.UpdateLetterState(true);
                    break;
                }
            }
        } else if (previousWord.Length > _currentWord.Length) {
            // Remove a letter
            string difference = previousWord;
            // Same removal the other way round: "CAT" to "CA" leaves "T".
            foreach (char ch in _currentWord) {
                Regex rx = new Regex(Regex.Escape(ch.ToString()));
                difference = rx.Replace(difference, string.Empty, 1);
            }

            char targetChar = difference.Length > 0 ? difference[0] : ' ';

            // usingCount is tray letters of this char still marked Using; spelledCount is how many the
            // shorter spelling still holds. A letter is released only when Using exceeds what is
            // still spelled. For a tray holding one "A", "AA" to "A" leaves one Using and one
            // spelled, so it stays.
            int usingCount = 0;
            foreach (TopicWordLetter letter in allLetters) {
                if (letter.LetterChar == targetChar && letter.State == LetterState.Using) {
                    usingCount++;
                }
            }

            int spelledCount = 0;
            foreach (char c in _currentWord) {
                if (c == targetChar) {
                    spelledCount++;
                }
            }

            if (spelledCount < usingCount) {
                // Releases the rightmost Using letter of that character, the mirror of the
                // left-first marking.
                for (int i = allLetters.Count - 1; i >= 0; i--) {
                    if (allLetters[i].LetterChar == targetChar &&
                        allLetters[i].State == LetterState.Using) {
                        allLetters[i].UpdateLetterState(false);
                        break;
                    }
                }
            }
        }
        
        // Stored after every branch, including the reset, so the next call compares against this
        // spelling.
        previousWord = _currentWord;
    }

    /// <summary>
    /// Every Using letter becomes Used, with the sound played once per letter. Clearing
    /// previousWord makes the next spelling compare against empty. Returns true when no tray letter
    /// is still NotUsed.
    /// </summary>
    public bool ValidateLetterStates() {
        foreach (TopicWordLetter letter in allLetters) {
            if (letter.State == LetterState.Using) {
                letter.UseLetter();
                useLetterSound.Play();
            }
        }

        previousWord = string.Empty;
        return GetUnusedLetters().Count == 0;
    }

    public void CompleteTopicWord(Action onComplete) {
        targetWordCompleteSound.Play();
        StartCoroutine(CR_CompleteTopicWord(onComplete));
    }
    
    public List<string> GetUnusedLetters() {
        List<string> unusedLetters = new List<string>();
        foreach (TopicWordLetter letter in allLetters) {
            if (letter.State == LetterState.NotUsed) {
                unusedLetters.Add(letter.LetterChar.ToString());
            }
        }

        return unusedLetters;
    }

    public List<string> GetUsedLetters() {
        List<string> usedLetters = new List<string>();
        foreach (TopicWordLetter letter in allLetters) {
            // Using, Used and Complete letters all count as used.
            if (letter.State != LetterState.NotUsed) {
                usedLetters.Add(letter.LetterChar.ToString());
            }
        }

        return usedLetters;
    }

    private void ResetLetterStates() {
        foreach (TopicWordLetter letter in allLetters) {
            if (letter.State == LetterState.Using) {
                letter.UpdateLetterState(false);
            }
        }
    }

    /// <summary>
    /// Moves each letter to Used, then to Complete, 0.04 s apart, with a 0.1 s pause between the
    /// passes and 0.3 s before onComplete. A five-letter word takes 0.2 + 0.1 + 0.2 + 0.3 = 0.8 s.
    /// </summary>
    private IEnumerator CR_CompleteTopicWord(Action onComplete) {
        foreach (TopicWordLetter letter in allLetters) {
            letter.UseLetter();
            yield return new WaitForSeconds(.04f);
        }

        yield return new WaitForSeconds(.1f);

        foreach (TopicWordLetter letter in allLetters) {
            letter.CompleteLetter();
            yield return new WaitForSeconds(.04f);
        }

        yield return new WaitForSeconds(.3f);
        onComplete();
    }
}
