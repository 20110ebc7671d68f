/*
 * Shows the level's mode icon and objective before play, as a coroutine the caller can wait on. It
 * opens, waits for the open animation state, then holds for openDuration seconds unless an early
 * exit is both allowed and requested. Afterwards it runs the close animation and closes once the
 * Closed state is reached.
 */
using System.Collections;
using System.Collections.Generic;
using MivoNor.UI;
using MivoNor.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PregameModal : UIModal
{
    [Header("References")]
    [SerializeField] private Image levelIcon = null;
    [SerializeField] private TextMeshProUGUI objectiveText = null;

    [Header("Settings")]
    [SerializeField] private float openDuration = 2f;

    /// <summary>
    /// Set from outside by ExitEarly and read on each frame of the hold loop in CR_Show.
    /// </summary>
    private bool exitEarly = false;
    private float duration = 0f;

    public IEnumerator CR_Show(Level level, bool canExitEarly)
    {
        // Both are reset on each showing, so a tap from an earlier showing cannot cut this one
        // short.
        this.exitEarly = false;
        this.duration = 0f;

        OpenSelf(true);

        UpdateDetails(level);

        yield return new WaitUntil(() =>
        {
            return _animator.GetCurrentAnimatorStateInfo(0).IsName("Victory Open");
        });

        // Frame time is added each frame, so the default hold lasts about 2 s. ExitEarly ends it
        // sooner only when canExitEarly was passed as true.
        while (duration < this.openDuration)
        {
            if (canExitEarly && exitEarly)
            {
                break;
            }

            duration += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        // Clearing IsOpen and waiting for the Closed state lets the close animation finish before
        // CloseSelf runs.
        _animator.SetBool("IsOpen", false);

        yield return new WaitUntil(() =>
        {
            return _animator.GetCurrentAnimatorStateInfo(0).IsName("Closed");
        });

        this.CloseSelf();
    }

    public void ExitEarly()
    {
        this.exitEarly = true;
    }

    private void UpdateDetails(Level level)
    {
        this.levelIcon.sprite = SaveableSingleton<LevelManager>.Instance.GetIconForMode(level.Mode, level.TargetWordLength);

        switch (level.Mode)
        {
            case LevelMode.ScoreAttack:
                this.objectiveText.text = string.Format("Reach {0} points", level.Target);
                break;
            case LevelMode.TimeTrial:
                // The time in seconds is split into minutes and seconds: 90 gives "1:30 minutes",
                // 45 gives "45 seconds" and 120 gives "2 minutes".
                int minutes = Mathf.FloorToInt(level.Time / 60f);
                int seconds = Mathf.FloorToInt(level.Time - (minutes * 60));
                if (minutes == 0 && seconds != 0)
                {
                    this.objectiveText.text = string.Format("Spell " + level.Target + " words in " + seconds + (seconds == 1 ? " second" : " seconds"));
                }
                else if (minutes != 0 && seconds == 0)
                {
                    this.objectiveText.text = string.Format("Spell " + level.Target + " words in " + minutes + (minutes == 1 ? " minute" : " minutes"));
                }
                else if (minutes != 0 && seconds != 0)
                {
                    this.objectiveText.text = string.Format("Spell {0} words in {1:0}:{2:00} minutes", level.Target, minutes, seconds);
                }
                break;
            case LevelMode.Hangman:
                // The objective names the player's saved character.
                this.objectiveText.text = string.Format("Teach {0} {1} target words", SaveableSingleton<CharacterManager>.Instance.SavedCharacter.CharacterName, level.Target);
                break;
            case LevelMode.TileBlast:
                this.objectiveText.text = string.Format("Use {0} tiles", level.Target);
                break;
            case LevelMode.WordLength:
                this.objectiveText.text = string.Format("Spell {0} words using {1} tiles", level.Target, level.TargetWordLength);
                break;
            case LevelMode.BuddyTiles:
                this.objectiveText.text = string.Format("Pair {0} buddy tiles", level.Target);
                break;
        }
    }
}
