/*
 * Shows or hides a button that opens the level details modal for a topic, based on the lock state
 * of that topic's levels in the level manager.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MivoNor.Utils;

public class InfiniteLevelButton : MonoBehaviour
{
    #region Inspector
    [SerializeField] private int topicID;

    [Header("References")]
    [SerializeField] private Button infiniteLevelButton;
    [SerializeField] private Image levelButtonImage;
    #endregion

    #region Members
    #endregion

    #region Accessors
    public int TopicID { get { return topicID; } }
    #endregion

    #region Unity Functions
    #endregion

    #region Public Functions
    public void PlayLevel()
    {

        // Passes the topic ID to the modal in place of a level ID.
        MonoSingleton<UIManager>.Instance.LevelDetailsModal.Init(topicID);
    }

    public void UpdateState()
    {
        bool isUnlocked = false;

        // For a topic index inside the topic list, the button shows if any level of that topic is
        // unlocked. For an index past the end, it shows only when no level of the previous topic
        // (topicID - 1) is locked. Example: with 4 topics and topicID 4, every level of topic 3
        // must be unlocked.
        if (SaveableSingleton<LevelManager>.Instance.Topics.Count > topicID)
        {
            foreach (Level levelToCheck in SaveableSingleton<LevelManager>.Instance.Levels)
            {
                if (levelToCheck.Topic == SaveableSingleton<LevelManager>.Instance.Topics[topicID])
                {
                    if (!levelToCheck.IsLocked)
                    {
                        isUnlocked = true;
                    }
                }
            }
        }
        else
        {
            isUnlocked = true;
            foreach (Level levelToCheck in SaveableSingleton<LevelManager>.Instance.Levels)
            {
                if (levelToCheck.Topic == SaveableSingleton<LevelManager>.Instance.Topics[topicID - 1])
                {
                    if (levelToCheck.IsLocked)
                    {
                        isUnlocked = false;
                    }
                }
            }
        }

        if (isUnlocked)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
    #endregion

    #region Private Functions
    #endregion
}
