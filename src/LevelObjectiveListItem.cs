/*
 * Shows one level goal as a line of text with an icon that stays hidden until the goal is marked
 * achieved or failed. Set(Level) builds the goal text from the level's mode and target. Achieve,
 * Fail and Empty switch the icon between a check, a cross and hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using MivoNor.Utils;
using TMPro;

public class LevelObjectiveListItem : MonoBehaviour
{
    #region Inspector
    [Header("Elements")]
    [SerializeField] private Image goalImage;
    [SerializeField] private TextMeshProUGUI goalText;

    [Header("References")]
    [SerializeField] private Sprite checkSprite;
    [SerializeField] private Sprite crossSprite;
    #endregion

    #region Members
    #endregion

    #region Accessors
    #endregion

    #region Unity Functions
    #endregion

    #region Public Functions
    public void Set(string text)
    {
        // Plain text resets the icon, so a reused row loses its previous check or cross.
        goalImage.sprite = null;
        goalImage.gameObject.SetActive(false);
        goalText.text = text;
    }

    public void Set(Level level)
    {
        // Modes not listed here leave the text unchanged.
        switch (level.Mode)
        {
            case LevelMode.ScoreAttack:
                Set(string.Format("Reach {0} points", level.Target));
                break;
            case LevelMode.TimeTrial:
                // Splits level.Time, in seconds, into whole minutes and the remainder. Example: 90
                // gives 1 and 30, shown as "1:30 minutes"; 120 gives "2 minutes"; 45 gives "45
                // seconds".
                int minutes = Mathf.FloorToInt(level.Time / 60f);
                int seconds = Mathf.FloorToInt(level.Time - (minutes * 60));

                if(minutes == 0 && seconds != 0)
                {
                    Set(string.Format("Spell {0} words in {1}{2}", level.Target, seconds, seconds == 1 ? " second" : " seconds"));
                }
                else if (minutes != 0 && seconds == 0)
                {
                    Set(string.Format("Spell {0} words in {1}{2}", level.Target, minutes, minutes == 1 ? " minute" : " minutes"));
                }
                else if (minutes != 0 && seconds != 0)
                {
                    Set(string.Format("Spell {0} words in {1:0}:{2:00} minutes", level.Target, minutes, seconds));
                }
                else
                {
                    // Reached only when both parts are zero, such as when Time is below one
                    // second.
                    Set("error");
                }
                break;
            case LevelMode.Hangman:
                // Uses the saved character's name as the one being taught.
                Set(string.Format("Teach {0} {1} target words", SaveableSingleton<CharacterManager>.Instance.SavedCharacter.CharacterName, level.Target));
                break;
            case LevelMode.TileBlast:
                Set(string.Format("Use {0} tiles", level.Target));
                break;
            case LevelMode.WordLength:
                Set(string.Format("Spell {0} words using {1} tiles", level.Target, level.TargetWordLength));
                break;
            case LevelMode.BuddyTiles:
                Set(string.Format("Pair {0} buddy tiles", level.Target));
                break;
        }
    }

    public void Achieve()
    {
        goalImage.sprite = checkSprite;
        goalImage.gameObject.SetActive(true);
    }

    public void Fail()
    {
        goalImage.sprite = crossSprite;
        goalImage.gameObject.SetActive(true);
    }

    public void Empty()
    {
        // Hides the icon while leaving the check sprite ready on it.
        goalImage.sprite = checkSprite;
        goalImage.gameObject.SetActive(false);
    }
    #endregion

    #region Private Functions
    #endregion
}
