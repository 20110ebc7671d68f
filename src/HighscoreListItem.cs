/*
 * Fills one highscore row with rank, short name, score, profile picture and a small copy of the
 * player's mascot wearing their costume. The mascot is fetched from PlayFab asynchronously and
 * built under playerOwlPosition when the reply arrives, while the text fields are filled at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MivoNor.Utils;

public class HighscoreListItem : MonoBehaviour
{
    #region Inspector
    [Header("Resources")]
    [SerializeField] private Sprite selectedSprite;
    [SerializeField] private Sprite defaultSprite;

    [Header("References")]
    [SerializeField] private Image outline;
    [SerializeField] private Image profilePicture;
    [SerializeField] private TextMeshProUGUI username;
    [SerializeField] private TextMeshProUGUI score;
    [SerializeField] private Transform playerOwlPosition;
    #endregion

    #region Members
    // Counts the Init calls, so a mascot reply for an earlier player can be told apart.
    private int lastInit;
    #endregion

    #region Accessors
    #endregion

    #region Unity Functions
    #endregion

    #region Public Functions
    public void Init(string playfabId, Sprite picture, int place, string name, int score)
    {
        // Clears the mascot left from the row's previous use before the new one is requested.
        foreach(Transform child in playerOwlPosition)
        {
            Destroy(child.gameObject);
        }
        // The mascot arrives asynchronously. The first value returned is the character, the second
        // the costume index. A reply that comes after the row went to another player is dropped.
        int init = ++lastInit;
        MonoSingleton<PlayfabManager>.Instance.GetUserCharacterData(playfabId, (List<int> returnData) => {
            if (init != lastInit)
            {
                return;
            }
            int characterID = returnData[0];
            int costumeID = returnData[1];

            Character playerOwl = Instantiate(SaveableSingleton<CharacterManager>.Instance.FindSpecificCharacterGO(characterID), playerOwlPosition, false).GetComponent<Character>();
            playerOwl.Animator.enabled = false;
            // The costume index picks from the character manager's costume list. The animator is
            // off so the mascot stays still.
            SaveableSingleton<CharacterManager>.Instance.Costumes[costumeID].ApplyCostumeToCharacter(playerOwl, true);
        });
        profilePicture.sprite = picture;
        string[] nameArray = name.Split(' ');
        // Keeps only the first letter of the second word. Example: name "Ann Lee" at place 0 gives
        // "1. Ann L"; a single-word name gives "1. Ann " with no initial.
        string lastInitial = (nameArray.Length > 1 && nameArray[1].Length > 0) ? nameArray[1][0].ToString() : string.Empty;
        username.text = string.Format("{0}. {1} {2}", (place + 1).ToString(), nameArray[0], lastInitial);
        this.score.text = score.ToString();

        // The current user's row, matched by full name, gets the selected outline.
        outline.sprite = (name == MonoSingleton<PlayfabManager>.Instance.CurrentUser.fullname) ? selectedSprite : defaultSprite;
    }
    #endregion

    #region Private Functions
    #endregion
}
