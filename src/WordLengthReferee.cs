/*
 * Runs a move-limited level that is won by spelling enough words of at least targetWordLength
 * letters. UpdateLetterTray stores the primed tiles' letters as the tray is shown, and the
 * following score event spends one move and counts that stored string as a long word when it is
 * long enough. The hint length override ties topic hints to the same length, and the remaining
 * moves feed the end-of-level bonus.
 */
using UnityEngine;
using MivoNor.Utils;

public class WordLengthReferee : Referee
{
    private int totalMoves;
    private int currentMoves;
    private int targetWordLength;
    private int longWords;
    /// <summary>
    /// Written in UpdateLetterTray and read in UpdateScore, so for each word the letter tray event
    /// has to come before the score event.
    /// </summary>
    private string lastLetterString;

    public override LevelMode Mode { get { return LevelMode.WordLength; } }
    public override int MinTopicWordHintLength { get { return targetWordLength; } }
    /// <summary>
    /// E.g. 3 long words toward a 5-word target gives 60.
    /// </summary>
    public override float Progress { get { return (float)longWords / (float)target * 100f; } }

    public override void Init(Level level)
    {
        totalMoves = level.Moves;
        currentMoves = totalMoves;
        targetWordLength = level.TargetWordLength;
        base.Init(level);

        longWords = 0;
        MonoSingleton<UIManager>.Instance.InGameScreen.UpdateTarget(longWords);
    }

    protected override void UpdateScore(int score)
    {
        base.UpdateScore(score);

        currentMoves--;
        MonoSingleton<UIManager>.Instance.InGameScreen.UpdateMovesRemaining(currentMoves);

        // Check if level target updates
        if (lastLetterString.Length >= targetWordLength)
        {
            // A word counts when it reaches the target length, e.g. with a target of 6 "PLANET"
            // counts and "PLANE" does not.
            longWords++;
            MonoSingleton<UIManager>.Instance.InGameScreen.UpdateTarget(longWords);
        }

        // At zero moves the level is won with enough long words, otherwise lost after extra moves
        // or the out-of-moves modal is shown; with moves left, reaching the target wins early.
        if (currentMoves <= 0)
        {
            // No extra moves available, trigger game end instead
            if (longWords >= target)
            {
                // Check if enough long words have been spelled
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
        // If enough long words have been spelled, check if there were still moves remaining
        else if (longWords >= target)
            EndGame(true, currentMoves);
    }

    protected override void UpdateLetterTray(string word, int score, int bonusScore, int multiplier, bool isValidWord)
    {
        base.UpdateLetterTray(word, score, bonusScore, multiplier, isValidWord);

        // Takes the primed tiles' string from the grid rather than the word argument.
        lastLetterString = MonoSingleton<GridManager>.Instance.PrimedTilesString;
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
        // True once the remaining moves have fallen to turnActivated or below.
        return turnActivated >= currentMoves;
    }
}
