/*
 * A rating prompt that starts on a question panel and then moves either to a store-rating panel or
 * to a feedback panel. Each choice logs an analytics design event. Going to the store or to the
 * feedback form sets LevelManager.ShowRateModal to false.
 */
using UnityEngine;
using MivoNor.UI;
using MivoNor.Utils;

public class RateThisAppModal : UIModal
{
    #region Variables - Public - References
    [Header("References")]

    [SerializeField]
    GameObject questionPanel;

    [SerializeField]
    GameObject rateUsPanel;

    [SerializeField]
    GameObject giveFeedbackPanel;
    #endregion

    [Header("Settings")]
    [SerializeField] string feedbackLink;

    /// <summary>
    /// The panels keep their state between showings, so they are reset to the question panel on
    /// every open.
    /// </summary>
    public void Show()
    {
        questionPanel.SetActive(true);
        rateUsPanel.SetActive(false);
        giveFeedbackPanel.SetActive(false);

        OpenSelf(true);
    }

    public void ShowRateGameQuestion()
    {
        questionPanel.SetActive(false);
        rateUsPanel.SetActive(true);

        AnalyticsManager.Instance.LogDesignEvent("Rate App:Likes App");
    }

    public void OpenRatingPopup()
    {
        Application.OpenURL("market://details?id=com.example.owlsandvowels");

        LevelManager.Instance.ShowRateModal = false;

        CloseSelf();

        AnalyticsManager.Instance.LogDesignEvent("Rate App:Open Store");
    }

    public void ShowFeedbackForm()
    {
        LevelManager.Instance.ShowRateModal = false;

        questionPanel.SetActive(false);
        giveFeedbackPanel.SetActive(true);

        AnalyticsManager.Instance.LogDesignEvent("Rate App:Dislikes App");
    }

    public void SendFeedback()
    {
        Application.OpenURL(feedbackLink);

        CloseSelf();

        AnalyticsManager.Instance.LogDesignEvent("Rate App:Open Feedback");
    }
}
