/*
 * A start-of-game power that adds time or turns to the game's referee. Outside tutorials, a
 * coroutine first blocks the grid and stops play for timed games. It makes the character lecture
 * and flies a pooled lightning trail from just above the character to the moves or timer text,
 * then grants the reward. In tutorials the reward is granted without the animation. The reward is
 * timeRewarded in TimeTrial mode and turnsRewarded in any other mode.
 */
using System.Collections;
using System.Collections.Generic;
using MivoNor.Utils;
using MivoNor.LexicalSage;
using UnityEngine;
using UnityEngine.UI;

public class ExtraMovesPower : Power
{
    [SerializeField] private GameObject lightningTrailPrefab;
    [SerializeField] private AnimationCurve trailCurve;

    [Header("Settings"), SerializeField]
    private int timeRewarded = 10;
    [SerializeField] private int turnsRewarded = 2;
    /// <summary>
    /// Fraction of the trail's path covered per second: 0.5 makes the flight take about two
    /// seconds.
    /// </summary>
    [SerializeField] private float lightningTrailSpeed = 0.5f;

    public ExtraMovesPower()
    {
        powerType = PowerType.StartOfGame;
        used = false;
    }

    public override void UsePower()
    {
        // Once used is set, further calls do nothing until ResetPower clears the flag.
        if (!used)
        {
            base.UsePower();
            StartCoroutine(CR_AddExtraMoves());
        }
    }

    public override bool CanActivelyUse()
    {
        return false;
    }

    private IEnumerator CR_AddExtraMoves()
    {

        MonoSingleton<GridManager>.Instance.IsInteractable = false;

        if (!MonoSingleton<UIManager>.Instance.InGameScreen.IsTutorial)
        {
            if (SaveableSingleton<GameManager>.Instance.Game.Referee is TimedReferee)
            {
                SaveableSingleton<GameManager>.Instance.IsInGame = false;
            }

            // The character animator may not exist yet at the start of a game, so the coroutine
            // waits for it before driving it.
            yield return new WaitUntil(() => MonoSingleton<UIManager>.Instance.InGameScreen.CurrentCharacterAnimator != null);

            MonoSingleton<UIManager>.Instance.InGameScreen.CurrentCharacterAnimator.SetBool("BoolIsLecturing", true);

            GameObject trail = MonoSingleton<PoolingManager>.Instance.GetNextInactive(lightningTrailPrefab);

            trail.transform.SetParent(this.transform);
            Vector2 trailPos = MonoSingleton<UIManager>.Instance.InGameScreen.CurrentCharacterAnimator.transform.position;
            // Starts the trail one world unit above the character.
            trail.transform.position = new Vector2(trailPos.x, trailPos.y + 1);
            trail.transform.localScale = Vector3.one;
            trail.SetActive(true);

            Vector3 startPos = trail.transform.position;
            Vector3 endPos = MonoSingleton<UIManager>.Instance.InGameScreen.ActionsOrTimerText.position;

            // t grows by deltaTime times speed each frame, and the curve reshapes that progress;
            // at speed 0.5 and 60 frames a second, the loop runs about 120 frames.
            for (float t = 0; t < 1; t += Time.deltaTime * lightningTrailSpeed)
            {
                Vector3 newPos = Vector3.Lerp(startPos, endPos, trailCurve.Evaluate(t));

                trail.transform.position = newPos;

                yield return new WaitForEndOfFrame();
            }

            MonoSingleton<UIManager>.Instance.InGameScreen.CurrentCharacterAnimator.SetBool("BoolIsLecturing", false);

            // Holds the trail near its end for half a second, then snaps it onto the target and
            // deactivates it.
            yield return new WaitForSeconds(.5f);

            trail.transform.position = endPos;
            trail.SetActive(false);
        }

        SaveableSingleton<GameManager>.Instance.Game.Referee.AddReward(GetRewardAmount(), true);
    }

    private int GetRewardAmount()
    {
        return SaveableSingleton<GameManager>.Instance.Game.Mode == LevelMode.TimeTrial ? timeRewarded : turnsRewarded;
    }
}
