/*
 * Shows a friend's profile picture on a progress marker, or hides the marker when there is no
 * picture.
 */
using UnityEngine;
using UnityEngine.UI;



public class FriendProgressItem : MonoBehaviour
{
    #region Inspector
    [Header("References")]
    [SerializeField] private Image profilePic;
    #endregion

    #region Members
    #endregion

    #region Accessors
    #endregion

    #region Unity Functions
    #endregion

    #region Public Functions
    public void Init(Sprite picture)
    {
        // A null picture hides the marker; the parameterless Init uses this to clear a slot.
        if (picture == null)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        profilePic.sprite = picture;
    }

    public void Init()
    {
        Init(null);
    }
    #endregion

    #region Private Functions
    #endregion
}
