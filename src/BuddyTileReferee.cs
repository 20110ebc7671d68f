/*
 * Runs a level mode where two marked buddy tiles must both be used in one word, counting moves
 * down and completed pairs up. Init stores the move budget and target, then a coroutine waits for
 * the grid's tiles before marking the first pair. UpdateScore relies on UpdateLetterTray having
 * already stored the primed tiles and the pair's positions for the same word. When both buddies
 * were primed, the pair counts and a new pair is chosen; otherwise each buddy that was primed is
 * moved elsewhere. The level is won at the target, or lost at zero moves once extra moves were
 * used.
 */
using System.Collections.Generic;
using System.Linq;
using MivoNor.Utils;
using UnityEngine;

public class BuddyTileReferee : Referee
{
    int totalMoves;
    int currentMoves;

    int buddyTarget;
    int buddiesMade;

    Tile tileA;
    Tile tileB;

    Vector3 tileAPos;
    Vector3 tileBPos;

    List<Tile> lastPrimedList = null;

    /// <summary>
    /// Percent of the target reached, e.g. 2 of 5 pairs gives 40.
    /// </summary>
    public override float Progress => (((float)buddiesMade / buddyTarget) * 100f);

    public override LevelMode Mode => LevelMode.BuddyTiles;

    public override void Init(Level level)
    {
        // The total is kept apart from the countdown because the hint check and
        // PercentageLevelComplete compare against it.
        totalMoves = level.Moves;
        currentMoves = totalMoves;

        base.Init(level);

        buddyTarget = level.Target;
        buddiesMade = 0;

        StartCoroutine(CR_WaitForStart());
    }

    System.Collections.IEnumerator CR_WaitForStart()
    {
        // Tiles cannot be marked until the grid has built them, so marking waits for a non-empty
        // tile list.
        yield return new WaitUntil(() => MonoSingleton<GridManager>.Instance.AllTiles != null &&
                MonoSingleton<GridManager>.Instance.AllTiles.Count > 0);

        tileA = PickRandomTile();
        // Passing tileA makes the second buddy prefer tiles near the first, using the level's
        // proximity.
        tileB = PickRandomTile(tileA);

        tileA.SetBuddy(true);
        tileB.SetBuddy(true);
    }

    public override bool CanShowTopicHint()
    {
        // Hints are held back before the first move and on the last remaining move.
        return currentMoves != 1 && currentMoves != totalMoves;
    }

    /// <summary>
    /// Returns a random tile without a special effect; given exclude, prefers such tiles within
    /// proximity rows and columns of it. For exclude at column 0, row 3 with proximity 1, columns 0
    /// to 1 and rows 2 to 4 are searched, and exclude itself is already removed.
    /// </summary>
    Tile PickRandomTile(Tile exclude = null)
    {
        // Works on a copy so removals leave the grid's own list untouched.
        var allTiles = new List<Tile>(MonoSingleton<GridManager>.Instance.AllTiles);
        if (exclude == null)
        {
            // Just remove primed tiles and pick a random one
            for (int i = 0; i < MonoSingleton<GridManager>.Instance.AllTiles.Count; i++)
            {
                if (MonoSingleton<GridManager>.Instance.AllTiles[i].SpecialEffect != null && allTiles.Contains(MonoSingleton<GridManager>.Instance.AllTiles[i]))
                {
                    allTiles.Remove(MonoSingleton<GridManager>.Instance.AllTiles[i]);
                }
            }

            return allTiles[Random.Range(0, allTiles.Count)];
        }
        else
        {
            // First remove the excluded tile
            allTiles.Remove(exclude);

            // Now remove primed ones
            allTiles.RemoveAll(t => t.SpecialEffect != null);

            List<Tile> availableTiles = new List<Tile>();

            int proximity = GameManager.Instance.CurrentLevel.BuddyTileProximity;
            // The same GridTileCount bound clamps both columns and rows, keeping the search window
            // inside the grid.
            for (int c = Mathf.Max(exclude.Column - proximity, 0); c <= Mathf.Min(exclude.Column + proximity, GridManager.Instance.GridTileCount - 1); c++)
            {
                for (int r = Mathf.Max(exclude.Row - proximity, 0); r <= Mathf.Min(exclude.Row + proximity, GridManager.Instance.GridTileCount - 1); r++)
                {
                    Tile avTile = allTiles.Find(t => t.Row == r && t.Column == c);
                    if (avTile != null && !availableTiles.Contains(avTile))
                    {
                        availableTiles.Add(avTile);
                    }
                }
            }

            // If no free tile lies in range, any remaining free tile is used instead.
            return availableTiles.Count > 0 ? availableTiles[Random.Range(0, availableTiles.Count)] : allTiles[UnityEngine.Random.Range(0, allTiles.Count)];
        }
    }

    protected override void UpdateScore(int score)
    {
        base.UpdateScore(score);

        // Every scored word costs one move, whether or not it used a buddy.
        currentMoves--;
        MonoSingleton<UIManager>.Instance.InGameScreen.UpdateMovesRemaining(currentMoves);

        // A pair counts only when both buddies were primed in the word just scored.
        if (lastPrimedList.Contains(tileA) && lastPrimedList.Contains(tileB))
        {
            buddiesMade++;
            SaveableSingleton<GameManager>.Instance.UpdateBuddyTilesAchievement();

            // Trigger VFX on the Grid Manager
            MonoSingleton<GridManager>.Instance.CombineBuddyTiles(tileAPos, tileBPos);

            // Reset tiles
            tileA.CompleteBuddy();
            tileB.CompleteBuddy();

            // Do it all again

            tileA = PickRandomTile();
            tileB = PickRandomTile(tileA);

            tileA.SetBuddy(true);
            tileB.SetBuddy(true);

            // Update progress
            MonoSingleton<UIManager>.Instance.InGameScreen.UpdateTarget(buddiesMade);
        } else
        {
            // Replace tiles
            if (lastPrimedList.Contains(tileA))
            {
                // A buddy used alone is unmarked and replaced near the other one, keeping the pair
                // close.
                tileA.SetBuddy(false);

                tileA = PickRandomTile(tileB);

                tileA.SetBuddy(true);
            }

            if (lastPrimedList.Contains(tileB))
            {
                tileB.SetBuddy(false);

                // Picks near the current tileA, which may have just been replaced above.
                tileB = PickRandomTile(tileA);

                tileB.SetBuddy(true);
            }
        }

        // Check for level completion
        if (buddiesMade >= buddyTarget)
        {
            EndGame(true, currentMoves);
        } else
        {
            if (currentMoves <= 0)
            {
                // Running out of moves first offers extra moves; only after they were used does
                // the level fail.
                if (SaveableSingleton<GameManager>.Instance.Game.UsedExtraMoves)
                {
                    EndGame(false);
                } else
                {
                    SaveableSingleton<GameManager>.Instance.Game.ShowOutOfMovesModal();
                }
            }
        }
    }

    protected override void UpdateLetterTray(string word, int score, int bonusScore, int multiplier, bool isValidWord)
    {
        base.UpdateLetterTray(word, score, bonusScore, multiplier, isValidWord);

        if (tileA != null && tileB != null)
        {
            tileAPos = tileA.transform.position;
            tileBPos = tileB.transform.position;
        }

        // Stored for UpdateScore, which checks both buddies against it.
        lastPrimedList = GridManager.Instance.PrimedTiles;
    }

    public override void AddReward(int rewardAmount, bool isPower = false)
    {
        int oldAmount = currentMoves;
        currentMoves += rewardAmount;

        MonoSingleton<UIManager>.Instance.InGameScreen.IncreaseMovesRemaining(oldAmount, currentMoves);

        // Power rewards still add moves but skip the base reward handling.
        if (!isPower)
        {
            base.AddReward(rewardAmount, isPower);
        }
    }

    public override float PercentageLevelComplete()
    {
        // Fraction of moves spent, e.g. 20 total with 5 left gives 0.75.
        return 1f - (currentMoves / (float)totalMoves);
    }

    public override int GetBonusValue()
    {
        return currentMoves;
    }

    public override int GetBonusAmount(int forValue)
    {
        // Bonus is the constant plus the multiplier for each remaining move, e.g. constant 10,
        // multiplier 2 and 4 moves give 18.
        return SaveableSingleton<GameManager>.Instance.Game.BonusMovesConstant + (forValue * SaveableSingleton<GameManager>.Instance.Game.BonusTurnsMultiplier);
    }

    public override void ReduceRemainingUI(int amount)
    {
        currentMoves -= amount;
        MonoSingleton<UIManager>.Instance.InGameScreen.UpdateMovesRemaining(currentMoves);
    }

    // turnActivated is compared with the remaining moves, not the total, because of extra moves
    public override bool ActivateHintPower(int turnActivated, float timeActivated)
    {
        // True once the remaining moves have dropped to or below the turn the hint was activated
        // on.
        return turnActivated >= currentMoves;
    }
}
