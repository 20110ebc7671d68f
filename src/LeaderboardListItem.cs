/*
 * Fills one leaderboard row: rank badge or number, two-line name, score text, profile picture and
 * outline, row colour, and a copy of the player's mascot in costume. The mascot is requested from
 * PlayFab and instantiated under playerOwlPosition when the reply arrives; everything else is set
 * synchronously. The top three places get a medallion and their own colours. The current user's
 * row gets its own outline and, outside the top three, its own background.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MivoNor.Utils;

public class LeaderboardListItem : MonoBehaviour
{
    #region Inspector
    [Header("Settings")]
    [SerializeField] private Color defaultBgColor;
    [SerializeField] private Color myBgColor;
    [SerializeField] private List<Color> topRankColours;
    [Space(10)]
    [SerializeField] private List<Sprite> medallionSprites;
    [Space(10)]
    [SerializeField] private Sprite defaultProfilePictureBg;
    [SerializeField] private Sprite myProfilePictureBg;

    [Header("References")]
    [SerializeField] private Image listItemBackgound;
    [SerializeField] private TextMeshProUGUI rankLabel;
    [SerializeField] private Image medallionImage;
    [SerializeField] private TextMeshProUGUI medallionLabel;
    [SerializeField] private Image profilePicture;
    [SerializeField] private Image profileOutline;
    [SerializeField] private Transform playerOwlPosition;
    [SerializeField] private TextMeshProUGUI nameLabel;
    [SerializeField] private TextMeshProUGUI scoreLabel;
    #endregion

    #region Members
    /// <summary>
    /// Set when the current user is in the top three, so their row keeps the medal colour instead
    /// of myBgColor.
    /// </summary>
    private bool isUserTop;
    #endregion

    #region Accessors
    #endregion

    #region Unity Functions
    #endregion

    #region Public Functions
    public void Init(string playfabId, Sprite picture, int place, string name, int score, string scoreValue)
    {
        // Removes the mascot left from the previous use of this row.
        foreach (Transform child in playerOwlPosition)
        {
            Destroy(child.gameObject);
        }
        MonoSingleton<PlayfabManager>.Instance.GetUserCharacterData(playfabId, (List<int> returnData) => {
            int characterID = returnData[0];
            int costumeID = returnData[1];

            Character playerOwl = Instantiate(SaveableSingleton<CharacterManager>.Instance.FindSpecificCharacterGO(characterID), playerOwlPosition, false).GetComponent<Character>();
            playerOwl.Animator.enabled = false;
            SaveableSingleton<CharacterManager>.Instance.Costumes[costumeID].ApplyCostumeToCharacter(playerOwl, true);
        });
        // Reset on every Init because rows are reused.
        isUserTop = false;
        
        profilePicture.sprite = picture;
        
        string[] nameArray = name.Split(' ');
        // Puts the first word on line one and the second word, if any, on line two; any further
        // words are dropped.
        nameLabel.text = string.Format("{0}\n{1}", nameArray[0], nameArray.Length > 1 ? nameArray[1] : string.Empty);

        // Places are zero-based, so 0 to 2 index topRankColours and medallionSprites, and both
        // lists need at least three entries.
        if (place < 3)
        {
            if (name == MonoSingleton<PlayfabManager>.Instance.CurrentUser.fullname)
            {
                isUserTop = true;
            }
            rankLabel.gameObject.SetActive(false);

            medallionImage.gameObject.SetActive(true);
            medallionLabel.text = string.Format("#{0}", (place + 1).ToString());

            listItemBackgound.color = topRankColours[place];
            medallionImage.sprite = medallionSprites[place];
        }
        else
        {
            rankLabel.gameObject.SetActive(true);
            medallionImage.gameObject.SetActive(false);
            rankLabel.text = string.Format("#{0}", (place + 1).ToString());

            listItemBackgound.color = defaultBgColor;
        }

        // With no scoreValue only the number shows. Otherwise the value is upper-cased above the
        // number in brackets. Example: scoreValue "gold" and score 120 give "GOLD" then "(120)".
        if(string.IsNullOrEmpty(scoreValue))
        {
            scoreLabel.text = score.ToString();
        }
        else
        {
            scoreLabel.text = string.Format("{0}\n({1})", scoreValue.ToUpper(), score);
        }

        if (name == MonoSingleton<PlayfabManager>.Instance.CurrentUser.fullname)
        {
            profileOutline.sprite = myProfilePictureBg;
                
            // Inside the top three, the medal colour set above stays.
            if (!isUserTop)
            {
                listItemBackgound.color = myBgColor;
            }
        }
        else
        {
            profileOutline.sprite = defaultProfilePictureBg;
        }
    }
    #endregion

    #region Private Functions
    #endregion
}
