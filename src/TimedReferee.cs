/*
 * Runs a time-trial level: Update counts timeRemaining down by frame time and ends the level once
 * it reaches zero. Each score event checks the game's total word count against the target,
 * allowing an early win. Rewards add seconds, and the whole seconds left feed the end-of-level
 * bonus.
 */
using UnityEngine;
using MivoNor.Utils;

public class TimedReferee : Referee
{
    private float timeRemaining;

    // Set enum for custom referees
    public override LevelMode Mode { get { return LevelMode.TimeTrial; } }
    public override float Progress { get { return (float)SaveableSingleton<GameManager>.Instance.Game.TotalWordCount / (float)target * 100f; } }

    protected void Update()
    {
        // The countdown runs only while a game is in progress and the current level is a time
        // trial.
        if (SaveableSingleton<GameManager>.Instance.IsInGame && SaveableSingleton<GameManager>.Instance.CurrentLevel.Mode == LevelMode.TimeTrial)
        {
            timeRemaining -= Time.deltaTime;
            MonoSingleton<UIManager>.Instance.InGameScreen.UpdateTimer(timeRemaining);

            if (timeRemaining <= 0)
            {
                // Clamped to zero before the final timer update and the win or loss decision.
                timeRemaining = 0f;
                MonoSingleton<UIManager>.Instance.InGameScreen.UpdateTimer(timeRemaining);

                if (SaveableSingleton<GameManager>.Instance.Game.TotalWordCount >= target)
                    EndGame(true);
                else
                    EndGame(false);
            }
        }
    }

    public override void Init(Level level)
    {
        timeRemaining = level.Time;
        base.Init(level);
    }

    protected override void UpdateScore(int score)
    {
        base.UpdateScore(score);

        // Update target should be updated automatically when UpdateScore is called
        MonoSingleton<UIManager>.Instance.InGameScreen.UpdateTarget(SaveableSingleton<GameManager>.Instance.Game.TotalWordCount);
        // An early win passes the remaining seconds to EndLevel as its moves value.
        if (SaveableSingleton<GameManager>.Instance.Game.TotalWordCount >= target)
            EndGame(true, timeRemaining);
    }

    public override void AddReward(int rewardAmount, bool isPower = false)
    {
        float tempTime = timeRemaining;
        timeRemaining += rewardAmount;

        MonoSingleton<UIManager>.Instance.InGameScreen.IncreaseMovesRemaining(tempTime, timeRemaining, true);

        if (!isPower)
            base.AddReward(rewardAmount);
    }

    public override int GetBonusValue()
    {
        // Whole seconds left, e.g. 7.8 gives 7 bonus steps in GetTotalBonus.
        return Mathf.FloorToInt(timeRemaining);
    }

    public override int GetBonusAmount(int forValue)
    {
        return SaveableSingleton<GameManager>.Instance.Game.BonusTimeConstant + (forValue * SaveableSingleton<GameManager>.Instance.Game.BonusTimeMultiplier);
    }

    public override void ReduceRemainingUI(int amount)
    {
        timeRemaining -= amount;
        // Drops any fraction after the subtraction, e.g. 10.6 minus 3 leaves 7.
        timeRemaining = Mathf.FloorToInt(timeRemaining);
        MonoSingleton<UIManager>.Instance.InGameScreen.UpdateTimer(timeRemaining);
    }

    public override bool ActivateHintPower(int turnActivated, float timeActivated)
    {
        // True once the remaining time has fallen to timeActivated or below.
        return timeActivated >= timeRemaining;
    }
}
