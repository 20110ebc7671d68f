/*
 * Heads a group of topic words by letter count and empties its container of earlier rows.
 */
using TMPro;
using UnityEngine;

public class TopicWordSection : MonoBehaviour
{
    [SerializeField] private Transform topicWordContainer;
    [SerializeField] private TextMeshProUGUI title;

    public Transform TopicWordContainer
    {
        get { return topicWordContainer; }
    }

    public void Init(int length)
    {
        title.text = $"{length} Letter Words";

        foreach (Transform t in topicWordContainer)
        {
            // Destroy takes effect at frame end, so the children stay in the container until then.
            Destroy(t.gameObject);
        }
    }
}
