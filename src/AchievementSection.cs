using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Component that represents an achievement section on the achievements modal
/// </summary>
public class AchievementSection : MonoBehaviour
{
    #region References
    [SerializeField] private Transform achievementContainer;
    #endregion

    #region Accessors
    public Transform AchievementContainer => achievementContainer;
    #endregion

    #region Public Functions
    /// <summary>
    /// Initializes this section by clearing the achievement container of contents
    /// </summary>
    public void Init()
    {
        //destroy all the contents
        foreach (Transform t in achievementContainer)
        {
            Destroy(t.gameObject);
        }
    }

    /// <summary>
    /// Sets the achievements from a list of <seealso cref="AchievementListItem"/>. Sets their parent, activates them, and sets their sibling index to last
    /// </summary>
    /// <param name="achievements">A list of <seealso cref="AchievementListItem"/></param>
    public void SetAchievements(List<AchievementListItem> achievements)
    {
        //parent all provided achievement list
        for (int i = 0; i < achievements.Count; i++)
        {
            // Moving each item to the end keeps the container order the same as the list order.
            achievements[i].transform.SetParent(achievementContainer);
            achievements[i].transform.SetAsLastSibling();
            achievements[i].gameObject.SetActive(true);
        }
    }
    #endregion
}
