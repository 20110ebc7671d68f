/*
 * Runs a move-limited level that is won by using a target number of tiles. The Tile.OnTileUsed
 * event adds one to the count for each reported tile, while each GameMode score event spends one
 * move and then checks the count against the target. Both the count and the remaining moves are
 * pushed to the in-game screen as they change, and the remaining moves feed the end-of-level
 * bonus.
 */
using UnityEngine;
using MivoNor.Utils;

public class TileCountReferee : Referee
{
    private int totalMoves;
    private int currentMoves;

    private int tilesUsed;

    public override LevelMode Mode { get { return LevelMode.TileBlast; } }
    /// <summary>
    /// Percentage of the tile target used, e.g. 30 of 40 tiles gives 75.
    /// </summary>
    public override float Progress { get { return (float)tilesUsed / (float)target * 100f; } }

    public override void Init(Level level)
    {
        totalMoves = level.Moves;
        currentMoves = totalMoves;
        base.Init(level);

        tilesUsed = 0;
        // Shows a count of zero on the target display at the start of the level.
        MonoSingleton<UIManager>.Instance.InGameScreen.UpdateTarget(tilesUsed);
    }

    protected override void UpdateScore(int score)
    {
        base.UpdateScore(score);

        currentMoves--;
        MonoSingleton<UIManager>.Instance.InGameScreen.UpdateMovesRemaining(currentMoves);

        // Only tiles already reported through OnTileUsed take part in this check. At zero moves
        // the level is won if enough tiles were used, otherwise lost after extra moves or the
        // out-of-moves modal is shown; with moves left, reaching the target wins early.
        if (currentMoves <= 0)
        {
            // No extra moves available, trigger game end instead
            if (tilesUsed >= target)
            {
                // Check if enough tiles have been used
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
        // If enough tiles have been used, check if there were still moves remaining
        else if (tilesUsed >= target)
            EndGame(true, currentMoves);
    }

    protected override void OnTileUsed(Tile usedTile)
    {
        base.OnTileUsed(usedTile);

        // Adds one per event call, whatever tile is reported.
        tilesUsed++;
        MonoSingleton<UIManager>.Instance.InGameScreen.UpdateTarget(tilesUsed);
    }

    public override void AddReward(int rewardAmount, bool isPower = false)
    {
        int tempMoves = currentMoves;
        currentMoves += rewardAmount;

        MonoSingleton<UIManager>.Instance.InGameScreen.IncreaseMovesRemaining(tempMoves, currentMoves);

        if (!isPower)
            base.AddReward(rewardAmount);
    }

    public override bool CanShowTopicHint()
    {
        // Hints are hidden before the first move and when one move is left.
        return currentMoves != 1 && currentMoves != totalMoves;
    }

    public override float PercentageLevelComplete()
    {
        // Fraction of moves spent, e.g. 20 total with 5 left gives 0.75.
        return 1f - ((float)currentMoves / (float)totalMoves);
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

    public override bool ActivateHintPower(int turnActivated, float timeActivated)
    {
        return turnActivated >= currentMoves;
    }
}
