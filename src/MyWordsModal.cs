/*
 * Fills the player profile modal each time it is enabled. It shows the stored best and longest
 * words from the GameManager, the highest unlocked level, and spelling totals from the
 * DictionaryManager. If Facebook reports a login, the picture and name come from the PlayFab user
 * once it has loaded; otherwise the image is transparent and the name reads "Guest". The define
 * buttons act only when the stored word is not empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MivoNor.Utils;
using MivoNor.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MyWordsModal : UIModal
{
    [Header("Facebook")]
    [SerializeField] private Image profileImage = null;
    [SerializeField] private TextMeshProUGUI nameText = null;
    [SerializeField] private TextMeshProUGUI currentLevelText = null;

    [Header("WordTracking")]
    [SerializeField] private TextMeshProUGUI longestWordText = null;
    [SerializeField] private TextMeshProUGUI longestWordLengthText = null;
    [SerializeField] private TextMeshProUGUI bestWordText = null;
    [SerializeField] private TextMeshProUGUI bestWordScoreText = null;

    [Header("Player Profile")]
    [SerializeField] private TextMeshProUGUI totalWordsSpelled = null;
    [SerializeField] private TextMeshProUGUI uniqueWordsSpelled = null;
    [SerializeField] private TextMeshProUGUI dictionaryCompletion = null;

    protected override void OnEnable()
    {
        base.OnEnable();

        InitMyWords();
        LoadTotals();

        if (MonoSingleton<FacebookManager>.Instance.IsLoggedIn)
        {
            StartCoroutine(CR_LoadProfile());
        }
        else
        {
            this.profileImage.color = new Color(1, 1, 1, 0);
            this.nameText.text = "Guest";
        }
    }

    #region My Words
    private void InitMyWords()
    {
        // A null or empty stored word shows "-" and a bare heading; otherwise the label shows the
        // word in upper case, with its length or score in the heading.
        longestWordText.text = string.IsNullOrEmpty(SaveableSingleton<GameManager>.Instance.LongestWord) ? "-" : SaveableSingleton<GameManager>.Instance.LongestWord.ToUpper();
        longestWordLengthText.text = string.IsNullOrEmpty(SaveableSingleton<GameManager>.Instance.LongestWord) ? "LONGEST WORD" : "LONGEST WORD - " + SaveableSingleton<GameManager>.Instance.LongestWord.Length + " letters";

        bestWordText.text = string.IsNullOrEmpty(SaveableSingleton<GameManager>.Instance.HighestScoringWord) ? "-" : SaveableSingleton<GameManager>.Instance.HighestScoringWord.ToUpper();
        bestWordScoreText.text = string.IsNullOrEmpty(SaveableSingleton<GameManager>.Instance.HighestScoringWord) ? "BEST WORD" : "BEST WORD - " + SaveableSingleton<GameManager>.Instance.HighestWordScore + " points";
        currentLevelText.text = SaveableSingleton<LevelManager>.Instance.HighestUnlockedLevel.LevelNumber.ToString();
    }
    #endregion

    #region Profile
    private void LoadTotals()
    {
        // The unique count is read once and used both for its own label and for the percentage.
        long uw = MonoSingleton<DictionaryManager>.Instance.GetUniqueWordsSpelled();

        totalWordsSpelled.text = string.Format("{0} words spelled", MonoSingleton<DictionaryManager>.Instance.GetTotalWordsSpelled());
        uniqueWordsSpelled.text = string.Format("{0} unique spelled", uw);
        // Uses float division to give a two-decimal percentage: 500 unique words out of 100000
        // total shows 0.50%.
        dictionaryCompletion.text = string.Format("Spelled {0:0.00}% of English words", (((float)uw / (float)MonoSingleton<DictionaryManager>.Instance.GetTotalWords()) * 100));
    }

    /// <summary>
    /// Checks once per frame until the PlayFab user has loaded. It then shows the picture fully
    /// opaque, or makes the image transparent when there is no picture.
    /// </summary>
    private IEnumerator CR_LoadProfile()
    {
        // Wait for load completion
        yield return new WaitUntil(() =>
        {
            return MonoSingleton<PlayfabManager>.Instance.CurrentUser.HasLoaded;
        });

        // Set profile image and name
        this.profileImage.color = MonoSingleton<PlayfabManager>.Instance.CurrentUser.picture == null ? new Color(1, 1, 1, 0) : new Color(1, 1, 1, 1);
        this.profileImage.sprite = MonoSingleton<PlayfabManager>.Instance.CurrentUser.picture;
        this.nameText.text = MonoSingleton<PlayfabManager>.Instance.CurrentUser.fullname;
    }
    #endregion

    public void DefineBestWord()
    {
        // Guarded so that an empty record opens no definition.
        if (string.IsNullOrEmpty(SaveableSingleton<GameManager>.Instance.HighestScoringWord) == false)
        {
            MonoSingleton<UIManager>.Instance.QuickDefineModal.DefineWord(SaveableSingleton<GameManager>.Instance.HighestScoringWord);
        }
    }

    public void DefineLongestWord()
    {
        if (string.IsNullOrEmpty(SaveableSingleton<GameManager>.Instance.LongestWord) == false)
        {
            MonoSingleton<UIManager>.Instance.QuickDefineModal.DefineWord(SaveableSingleton<GameManager>.Instance.LongestWord);
        }
    }
}
