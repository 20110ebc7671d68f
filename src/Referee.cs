/*
 * Serves as the base for level-mode referees: Init reads the level's target and star goal and
 * attaches the referee to static GameMode and Tile events, after which score, letter-tray and
 * tile-used callbacks drive each subclass's rules. EndGame, EarlyEndGame and ExitGame each detach
 * those handlers; because the events are static, a referee that never reaches one of them keeps
 * receiving callbacks, and a second Init without one adds each handler twice. Subclasses override
 * UpdateScore and the bonus hooks, and GetTotalBonus combines the bonus hooks into one figure.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using MivoNor.Utils;

public abstract class Referee : MonoBehaviour
{
    protected int currentScore; // Total score
    protected int target;       // Varied depending on the mode
    protected int starGoal;

    public virtual LevelMode Mode { get { return LevelMode.None; } }

    // Used to enable topic name hints in topic word modes
    public virtual int MinTopicWordHintLength { get { return SaveableSingleton<GameManager>.Instance.Game.MinWordLength; } }
    public virtual float Progress { get { return 0f; } }
    public abstract bool ActivateHintPower(int turnActivated, float timeActivated);

    public virtual void Init(Level level)
    {
        currentScore = 0;
        target = level.Target;
        // The third star target is the goal shown beside the total score.
        starGoal = level.StarTargets[2];
        MonoSingleton<UIManager>.Instance.InGameScreen.Init(level);

        // Subscribe to events
        GameMode.UpdateLetterTray += UpdateLetterTray;
        GameMode.UpdateScore += UpdateScore;
        Tile.OnTileUsed += OnTileUsed;
    }

    public virtual void EarlyEndGame(TileType tileType)
    {
        // Get info on ending the level early in order to show different first screen
        SaveableSingleton<GameManager>.Instance.Game.EarlyEndLevel(tileType, currentScore);

        // Unsubscribe to events
        GameMode.UpdateScore -= UpdateScore;
        GameMode.UpdateLetterTray -= UpdateLetterTray;
        Tile.OnTileUsed -= OnTileUsed;
    }

    public virtual void EndGame(bool didWin, float moves = 0f)
    {
        if (!didWin)
        {
            // Analytics
            MonoSingleton<AnalyticsManager>.Instance.LogLevelFailStats(SaveableSingleton<GameManager>.Instance.CurrentLevel.LevelNumber, SaveableSingleton<GameManager>.Instance.Game.Referee.Progress);
        }
        
        // moves carries whatever the subclass passes, such as remaining moves or seconds, and is 0
        // when no value is given.
        SaveableSingleton<GameManager>.Instance.Game.EndLevel(didWin, currentScore, moves);

        // Unsubscribe to events
        GameMode.UpdateScore -= UpdateScore;
        GameMode.UpdateLetterTray -= UpdateLetterTray;
        Tile.OnTileUsed -= OnTileUsed;
        
    }

    public virtual void ExitGame()
    {
        // Unsubscribe to events
        GameMode.UpdateScore -= UpdateScore;
        GameMode.UpdateLetterTray -= UpdateLetterTray;
        Tile.OnTileUsed -= OnTileUsed;
    }

    protected virtual void UpdateLetterTray(string word, int score, int bonusScore, int multiplier, bool isValidWord)
    {
        int combinedScore = GameMode.GetCombinedScore(score, multiplier, bonusScore);
        MonoSingleton<UIManager>.Instance.InGameScreen.UpdateLetterTray(word, combinedScore, multiplier, isValidWord);
    }

    protected virtual void OnTileUsed(Tile usedTile)
    {
        // Used in some modes but is optional
    }

    public virtual void AddReward(int rewardAmount, bool isPower = false)
    {
        // Disable the outofmoves modal
        MonoSingleton<UIManager>.Instance.OutOfMovesModal.Hide();
    }

    public virtual bool CanShowTopicHint()
    {
        return true;
    }

    public virtual bool ScoreWin(int score)
    {
        // Tests whether adding this score would reach the target without changing currentScore.
        return (currentScore + score >= target);
    }

    protected virtual void UpdateScore(int score)
    {
        currentScore += score;

        MonoSingleton<UIManager>.Instance.InGameScreen.UpdateTotalScoreText(currentScore, starGoal);
    }

    // Retained for potential future features
    public virtual float PercentageLevelComplete()
    {
        return 0f;
    }

    public virtual int GetBonusValue()
    {
        return 0;
    }

    public virtual int GetBonusAmount(int forValue)
    {
        return 0;
    }

    public virtual void ReduceRemainingUI(int amount)
    {
        // Default does no reduction at all
    }

    public virtual int GetTotalBonus()
    {
        int total = 0;
        int bonusValue = GetBonusValue();
        // Sums GetBonusAmount for 0 up to GetBonusValue minus one; with 3 moves left, constant C
        // and multiplier M that gives C + (C+M) + (C+2M) = 3C+3M, and a bonus value of zero or
        // below gives 0.
        for(int i = 0; i < bonusValue; i++)
        {
            total += GetBonusAmount(i);
        }

        return total;
    }
}
