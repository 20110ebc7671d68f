/*
 * Runs a move-limited score level: each GameMode score event spends one move, and the level is won
 * by reaching the target score before the moves run out. The base Referee keeps the score, while
 * this class counts the moves down and pushes both to the in-game screen. The remaining move count
 * also feeds the end-of-level bonus and the hint power check.
 */
using UnityEngine;
using MivoNor.Utils;

public class MoveCountReferee : Referee
{
    private int totalMoves;
    private int currentMoves;

    public override LevelMode Mode { get { return LevelMode.ScoreAttack; } }
    /// <summary>
    /// Percentage of the target score reached, e.g. 250 points toward a 500 target gives 50.
    /// </summary>
    public override float Progress { get { return ((float)currentScore / (float)target) * 100f; } }

    public override void Init(Level level)
    {
        totalMoves = level.Moves;
        currentMoves = totalMoves;
        base.Init(level);
    }

    protected override void UpdateScore(int score)
    {
        base.UpdateScore(score);

        // Each scored word costs exactly one move; in this class moves fall only here and in
        // ReduceRemainingUI.
        currentMoves--;
        MonoSingleton<UIManager>.Instance.InGameScreen.UpdateMovesRemaining(currentMoves);

        // Foolproofing just in case
        MonoSingleton<UIManager>.Instance.InGameScreen.UpdateTarget(currentScore);

        // At zero moves the level is won if the target is met; otherwise it is lost if extra moves
        // were already used, or else the out-of-moves modal is shown and nothing ends here. With
        // moves left, reaching the target wins early and passes the remaining moves on.
        if (currentMoves <= 0)
        {
            // No extra moves available, trigger game end instead
            if (currentScore >= target)
            {
                // Check if the target score has been reached
                EndGame(true);
            }
            else
            {
                // Player has run out of moves if Used extra moves is true
                if (SaveableSingleton<GameManager>.Instance.Game.UsedExtraMoves)
                    EndGame(false);
                else
                    SaveableSingleton<GameManager>.Instance.Game.ShowOutOfMovesModal();
            }
        }
        // If the target score has been reached, check if there were still moves remaining
        else if (currentScore >= target)
            EndGame(true, currentMoves);
    }

    public override float PercentageLevelComplete()
    {
        return 1f - ((float)currentMoves / (float)totalMoves);
    }

    public override bool CanShowTopicHint()
    {
        // Hints are hidden before the first move, while all moves remain, and when one move is
        // left.
        return currentMoves != 1 && currentMoves != totalMoves;
    }

    public override int GetBonusValue()
    {
        return currentMoves;
    }

    public override int GetBonusAmount(int forValue)
    {
        return SaveableSingleton<GameManager>.Instance.Game.BonusMovesConstant + (forValue * SaveableSingleton<GameManager>.Instance.Game.BonusTurnsMultiplier);
    }

    public override void ReduceRemainingUI(int amount)
    {
        currentMoves -= amount;
        MonoSingleton<UIManager>.Instance.InGameScreen.UpdateMovesRemaining(currentMoves);
    }

    public override void AddReward(int rewardAmount, bool isPower = false)
    {
        int tempMoves = currentMoves;
        currentMoves += rewardAmount;

        MonoSingleton<UIManager>.Instance.InGameScreen.IncreaseMovesRemaining(tempMoves, currentMoves);

        // Power rewards skip the base call, so the out-of-moves modal is left as it is.
        if (!isPower)
            base.AddReward(rewardAmount);
    }

    /// <summary>
    /// True once the remaining moves have fallen to turnActivated or below, e.g. turnActivated 12
    /// returns true when 12 or fewer moves remain.
    /// </summary>
    public override bool ActivateHintPower(int turnActivated, float timeActivated)
    {
        return turnActivated >= currentMoves;
    }
}
