using UnityEngine;
using MivoNor.Utils;
using System.Collections.Generic;

/// <summary>
/// Hangman mode: the level is won by spelling target topic words in order, each move costs one
/// move, and running out falls back to the out-of-moves modal once before failing.
/// </summary>
public class HangmanReferee : Referee
{
    private int totalMoves;
    private int currentMoves;

    private HangmanHelper hangmanHelper;

    private List<string> targetWords;
    private string previousWordLetters;
    private int wordsSpelled;

    // Set enum for custom referees
    public override LevelMode Mode { get { return LevelMode.Hangman; } }
    /// <summary>
    /// Throws if wordsSpelled reaches targetWords.Count, so level data needs at least target words.
    /// </summary>
    public string CurrentTargetWord { get { return targetWords[wordsSpelled]; } }
    /// <summary>
    /// On the last word this returns the current word instead of reading past the end of the list.
    /// </summary>
    public string NextTargetWord { get { return wordsSpelled < targetWords.Count - 1 ? targetWords[wordsSpelled + 1] : CurrentTargetWord; } }
    /// <summary>
    /// Example: 2 of 5 words spelled gives 40.
    /// </summary>
    public override float Progress { get { return (float)wordsSpelled / (float)target * 100f; } }

    public override void Init(Level level)
    {
        totalMoves = level.Moves;
        currentMoves = totalMoves;
        // Moves are set before base.Init so they are ready when the base subscribes to score
        // events.
        base.Init(level);

        hangmanHelper = SaveableSingleton<GameManager>.Instance.Game.HangmanHelper;

        wordsSpelled = 0;
        targetWords = level.TargetWords;

        // Uses word zero; an empty TargetWords list throws here, before the count warning below.
        hangmanHelper.CreateWord(CurrentTargetWord);
        if (target > targetWords.Count)
            Debug.LogWarning(string.Format("[HangmanReferee]::Error: {0} topic words required, {1} target words in level {2} data", target, targetWords.Count, level.LevelNumber));
    }

    protected override void UpdateScore(int score)
    {
        base.UpdateScore(score);

        // The next word is created only inside the completion callback, so CurrentTargetWord
        // already points at it while the finishing animation plays.
        if (hangmanHelper.ValidateLetterStates())
        {
            // Update words spelled and check if any words remain
            wordsSpelled += 1;
            hangmanHelper.CompleteTopicWord(
                () =>
                {
                    // If there are more topic words to spell, create the next one
                    if (wordsSpelled < target)
                        hangmanHelper.CreateWord(CurrentTargetWord);
                }
            );
        }

        // Take away some moves and check that the player has some left
        currentMoves--;
        MonoSingleton<UIManager>.Instance.InGameScreen.UpdateMovesRemaining(currentMoves);

        // Foolproofing just in case something else went wrong and wordsSpelled
        //  was not updated
        MonoSingleton<UIManager>.Instance.InGameScreen.UpdateTarget(wordsSpelled);

        // The move count drops even on the word that completes the level, so the last move reaches
        // the zero branch and wins without passing remaining moves.
        if (currentMoves <= 0)
        {
            // No extra moves available, trigger game end instead
            if (wordsSpelled >= target)
            {
                // Check if all words have been spelled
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
        // If all words have been spelled, check if there were still moves remaining
        else if (wordsSpelled >= target)
            EndGame(true, currentMoves);
    }

    protected override void UpdateLetterTray(string word, int score, int bonusScore, int multiplier, bool isValidWord)
    {
        base.UpdateLetterTray(word, score, bonusScore, multiplier, isValidWord);

        // Only invalid words feed letters into the hangman guesses; valid words score through the
        // base class.
        if (!isValidWord)
            SaveableSingleton<GameManager>.Instance.Game.HangmanHelper.UpdateLetterStates(MonoSingleton<GridManager>.Instance.PrimedTilesString);
    }

    public override void AddReward(int rewardAmount, bool isPower = false)
    {
        int tempMoves = currentMoves;
        currentMoves += rewardAmount;

        MonoSingleton<UIManager>.Instance.InGameScreen.IncreaseMovesRemaining(tempMoves, currentMoves);

        // Power rewards add moves without hiding the out-of-moves modal.
        if (!isPower)
            base.AddReward(rewardAmount);
    }

    public override bool CanShowTopicHint()
    {
        return false;
    }

    public override bool ScoreWin(int score)
    {
        return wordsSpelled >= target;
    }

    // Retained for potential future features
    public override float PercentageLevelComplete()
    {
        // Example: 20 total and 5 left gives 0.75; a level with zero moves divides by zero.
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
        // True once the turn number recorded at activation is at or above the moves left, meaning
        // enough moves have been spent.
        return turnActivated >= currentMoves;
    }
}
