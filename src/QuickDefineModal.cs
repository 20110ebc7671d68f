/*
 * Shows dictionary definitions for a word in a scrolling modal and pauses gameplay while it is
 * open. DefineWord records whether a game was running and clears IsInGame, then FetchDefinition
 * builds the formatted text. A coroutine waits for layout and decides whether scrolling is needed.
 * ResumeGame sets IsInGame back only when DefineWord was the one that paused it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MivoNor.UI;
using MivoNor.Utils;
using TMPro;
using UnityEngine.UI;

public class QuickDefineModal : UIModal
{
    #region Variables - Private - Settings
    [Header("Settings")]
    [SerializeField, TextArea(2, 5)] private string noDefinitionText;
    #endregion

    #region Variables - Private - References
    [Header("References")]
    [SerializeField] private TextMeshProUGUI targetWord;
    [SerializeField] private TextMeshProUGUI definitionLabel;
    [SerializeField] private ScrollRect scrollRect;
    private RectTransform scrollRectTransform;
    [SerializeField] private RectTransform container;
    [SerializeField] private ContentSizeFitter containerSizeFitter;
    [SerializeField] private GameObject footer;
    [SerializeField] private GameObject dictionaryButton;
    [SerializeField] private GameObject shareButton;
    #endregion

    #region Variable - Private - Variable
    /// <summary>
    /// True when the modal opened outside a game, so ResumeGame does not set IsInGame to true.
    /// </summary>
    private bool isGameFinished;
    private string currentWord;
    #endregion

    public void DefineWord(string word)
    {
        if (GameManager.Instance.IsInGame)
        {
            GameManager.Instance.IsInGame = false;
            isGameFinished = false;
        }
        else
            isGameFinished = true;

        currentWord = word;

        // Open Modal
        OpenSelf(false);

        FetchDefinition();

        // The fitter is enabled and the view reset to the top before the coroutine measures the
        // new content.
        containerSizeFitter.enabled = true;
        scrollRect.verticalNormalizedPosition = 1;
        StartCoroutine(CR_CheckScrollRect());
    }

    /// <summary>
    /// Consecutive entries are grouped by type, and numbering restarts at each new heading. Types
    /// noun, noun, verb give a noun heading with 1. and 2., a blank line, then a verb heading with
    /// 1. A type that comes back later in the list gets a new heading.
    /// </summary>
    private void FetchDefinition()
    {
        targetWord.text = currentWord.ToUpper();

        List<DictionaryEntry> entries = DictionaryManager.Instance.GetDefinition(currentWord, false);

        definitionLabel.text = string.Empty;
        string currentType = string.Empty;
        int defNumber = 1;

        if (entries.Count > 0)
        {
            // The heading uses the first entry's spelling instead of the word that was passed in.
            targetWord.text = entries[0].word.ToUpper();

            for (int i = 0; i < entries.Count; i++)
            {
                if (currentType != entries[i].type)
                {
                    currentType = entries[i].type;

                    if (i != 0)
                        definitionLabel.text += "\n";

                    definitionLabel.text += "<b><size=130%>" + currentType + "</size></b>\n";
                    defNumber = 1;
                }

                definitionLabel.text += string.Format("{0}. <indent=8%>{2}</indent>\n", defNumber++, entries[i].type, entries[i].definition);
            }

            dictionaryButton.SetActive(false);
            // The share button and footer are hidden when the word is the word of the day.
            shareButton.SetActive(currentWord != WordManager.Instance.WordOfTheDay);
            footer.SetActive(currentWord != WordManager.Instance.WordOfTheDay);
        }
        else
        {
            definitionLabel.text = noDefinitionText;

            dictionaryButton.SetActive(true);
            footer.SetActive(true);
            shareButton.SetActive(false);
        }
    }

    /// <summary>
    /// Waiting until the end of the frame lets the layout rebuild, so sizeDelta reflects the new
    /// text. Scrolling is enabled only when the content height plus its y position exceeds the
    /// viewport height.
    /// </summary>
    private IEnumerator CR_CheckScrollRect()
    {
        if (scrollRectTransform == null)
            scrollRectTransform = scrollRect.gameObject.GetComponent<RectTransform>();

        yield return new WaitForEndOfFrame();

        scrollRect.enabled = Mathf.Abs(container.sizeDelta.y + container.transform.position.y) > scrollRectTransform.sizeDelta.y;
    }

    // Button Wiring
    public void ShareDefinition()
    {
        MonoSingleton<SharingManager>.Instance.ShareScreenshot();
    }

    public void ResumeGame()
    {
        if (!isGameFinished)
            GameManager.Instance.IsInGame = true;

        CloseSelf();
    }

    public void GoToDictionaryWebsite()
    {
        Application.OpenURL("https://dictionary.com/browse/" + currentWord);
    }
}
