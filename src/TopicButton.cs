/*
 * Waits until LevelManager exists, then binds one topic, shows its name in upper case and a
 * completed/total word count, refreshes the count on re-enable, and opens the topic's word list
 * when pressed.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class TopicButton : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private int topicID;

    [Header("References")]
    [SerializeField] private TextMeshProUGUI topicNumberText;
    [SerializeField] private TextMeshProUGUI topicCompletionText;

    private Topic topic;

    protected void Start()
    {
        StartCoroutine(CR_WaitForLoad());
    }

    protected void OnEnable()
    {
        // topic is null until the load coroutine finishes.
        if (topic != null)
        {
            ReloadCounter();
        }
    }

    private void ReloadCounter()
    {
        topicCompletionText.text = $"{topic.CompletedTopicWords.Count}/{topic.AllTopicWords.Count}";
    }

    public void ShowTopicWords()
    {
        UIManager.Instance.TopicWordsModal.OpenForTopic(topic);
    }

    private IEnumerator CR_WaitForLoad()
    {
        yield return new WaitWhile(() => SaveableSingleton<LevelManager>.Instance == null);

        // topicID is 1-based, so topicID 1 reads Topics[0].
        topic = SaveableSingleton<LevelManager>.Instance.Topics[topicID - 1];
        topicNumberText.text = topic.TopicName.ToUpper();
        ReloadCounter();
    }
}
