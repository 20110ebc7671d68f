/*
 * Lists a topic's words in sections grouped by word length, marks the completed ones and pauses
 * play while open. OpenForTopic rebuilds the list and remembers whether a game was in progress.
 * ResumeGame uses that to decide whether to restore GameManager.IsInGame.
 */
using MivoNor.Audio;
using MivoNor.UI;
using MivoNor.Utils;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TopicWordsModal : UIModal
{
    [Header("Elements")]
    [SerializeField] private TextMeshProUGUI subtitle;
    [SerializeField] private GameObject topicWordListItemPrefab;
    [SerializeField] private GameObject topicWordSectionPrefab;
    [SerializeField] private Transform topicWordContainer;
    [SerializeField] private ScrollRect scrollRect;

    [Header("Sounds")]
    [SerializeField] private SoundHelper topicOpenSound;

    /// <summary>
    /// True when the modal was opened with no game in progress, so ResumeGame leaves IsInGame as it
    /// is.
    /// </summary>
    private bool isGameFinished;
    private float currentBannerHeight;
    private RectTransform m_RectTransform;

    public void OpenForTopic(Topic topic)
    {
        topicOpenSound.Play();

        if(SaveableSingleton<GameManager>.Instance.IsInGame)
        {
            SaveableSingleton<GameManager>.Instance.IsInGame = false;
            isGameFinished = false;
        }
        else
        {
            isGameFinished = true;
        }

        // Destroy is deferred to the end of the frame, so the old rows still exist for this frame
        // alongside the new ones.
        foreach (Transform tr in topicWordContainer.transform)
        {
            Destroy(tr.gameObject);
        }

        // A new section starts at the first word and whenever a word is longer than the current
        // section's length. A shorter word that follows a longer one stays in the current section.
        // For example, lengths 3, 3, 4 give a 3-letter section with two rows and a 4-letter
        // section with one row. The first 3-letter row hides its bottom border because the next
        // word has the same length.
        int oldLength = 0;
        TopicWordSection section = null;
        for (int i = 0; i < topic.AllTopicWords.Count; i++)
        {
            if (topic.AllTopicWords[i].Length > oldLength || section == null)
            {
                oldLength = topic.AllTopicWords[i].Length;
                section = (Instantiate(topicWordSectionPrefab, topicWordContainer)).GetComponent<TopicWordSection>();
                section.Init(oldLength);
            }

            TopicWordListItem newItem = (Instantiate(topicWordListItemPrefab, section.TopicWordContainer)).GetComponent<TopicWordListItem>();
            bool hideBottomBorder = (i + 1 < topic.AllTopicWords.Count) && (oldLength == topic.AllTopicWords[i + 1].Length);
            newItem.Init(topic.AllTopicWords[i], topic.CompletedTopicWords.Contains(topic.AllTopicWords[i]), hideBottomBorder);
        }

        subtitle.text = string.Format("{0} - {1}/{2}",
            topic.TopicName.ToUpper(),
            topic.CompletedTopicWords.Count,
            topic.AllTopicWords.Count);

        scrollRect.verticalNormalizedPosition = 1f;
        UpdateRectForBanner();
        OpenSelf(false);
    }

    public void SetBannerHeight(float height)
    {
        currentBannerHeight = height;
    }
    private void UpdateRectForBanner()
    {
        if (m_RectTransform == null)
        {
            m_RectTransform = GetComponent<RectTransform>();
        }

        // Only the top edge is inset here, and the bottom offset stays as the layout set it.
        m_RectTransform.offsetMax = new Vector2(m_RectTransform.offsetMax.x, -currentBannerHeight);
    }

    public void ResumeGame()
    {
        if(!isGameFinished)
        {
            SaveableSingleton<GameManager>.Instance.IsInGame = true;
        }

        CloseSelf();
    }
}
