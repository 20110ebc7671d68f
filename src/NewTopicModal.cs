/*
 * Announces the topic of the highest unlocked level and can open that topic's word list while
 * closing itself. Both methods read the topic from LevelManager at the time they are called.
 */
using UnityEngine;
using MivoNor.UI;
using MivoNor.Utils;
using TMPro;

public class NewTopicModal : UIModal
{
    [SerializeField] private TextMeshProUGUI topicUnlockedText = null;

    public void OpenForTopic()
    {  
        this.topicUnlockedText.text = string.Format("You just unlocked the {0} topic!", SaveableSingleton<LevelManager>.Instance.HighestUnlockedLevel.Topic.TopicName);

        this.OpenSelf(false);
    }

    public void ShowCurrentTopicWords()
    {
        MonoSingleton<UIManager>.Instance.TopicWordsModal.OpenForTopic(SaveableSingleton<LevelManager>.Instance.HighestUnlockedLevel.Topic);
        CloseSelf();
    }
}
