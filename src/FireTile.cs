using UnityEngine;
using MivoNor.Utils;

/// <summary>
/// Special Fire tile which burns the tile below it, moving downwards until it reaches the bottom row.
/// </summary>
public class FireTile : SpecialTile
{
    private float counter;

    // The square below this one
    private Tile tileBelow;

    private bool justSpawned;

    // Subclass Constructors
    //-----------------------------------------------------

    public FireTile(Tile _tile, Animator _tileAnimator)
        : base(_tile, _tileAnimator)
    {
        tileType = TileType.Fire;
    }

    // SpecialTile overrides
    //-----------------------------------------------------

    public override void Apply()
    {
        if (SaveableSingleton<GameManager>.Instance.Game.SpecialTiles.Contains(tile))
        {
            // Saved Game being resumed: no need to fire an animation out but need to cleanup tile below if there is one
            if (tileBelow != null)
            {
                tileBelow.DeThreaten();
            } 
            FindTileBelow(tile);
        }
        else // Otherwise a new tile that will emit smoke
        {
            // Timed modes count down from the full fire interval, so the first burn happens one
            // interval after spawning.
            counter = SaveableSingleton<GameManager>.Instance.FireTileTime; // Reset the counter
            tileAnimator.SetBool(BOOL_FIRE_HASH, true);
            justSpawned = true; // On new tile don't burn other tile when it spawns
            FindTileBelow(tile);
        }
        base.Apply();
    }

    public override void UseTile()
    {
        tile.UpdateTileType(TileType.Normal);
        tile.Vanish();
    }

    public override void Update()
    {
        LevelMode mode = SaveableSingleton<GameManager>.Instance.Game.Mode;
        if (mode == LevelMode.Infinite || mode == LevelMode.TimeTrial)
        {
            // Keep Burning
            counter -= Time.deltaTime;
            if (counter <= 0)
            {
                BurnBelow(tile, true);
                counter = SaveableSingleton<GameManager>.Instance.FireTileTime; // Reset the counter
            }
        }
        else
        {
            // Only burn once as you got one match
            if (justSpawned)
            {
                justSpawned = false;
            }
            else
            {
                BurnBelow(tile, false);
            }
        }
    }

    public override void Remove()
    {
        tileAnimator.SetBool(BOOL_FIRE_HASH, false);
        if (tileBelow != null)
        {
            tileBelow.DeThreaten();
        }
        base.Remove();
    }

    // Private Methods
    //-----------------------------------------------------

    private void BurnBelow(Tile tile, bool isInfinite)
    {
        // On the bottom row, a fire tile with nothing recorded below ends
        // the game early. If something is recorded below, the reference is only dropped, so the
        // next burn on this row ends the game.
        if (tile.Row == MonoSingleton<GridManager>.Instance.GridTileCount - 1)
        {
            // Bottom row: Game Over if nothing below
            if (tileBelow == null)
            {
                SaveableSingleton<GameManager>.Instance.Game.Referee.EarlyEndGame(Type);
            } else
            {
                tileBelow = null;
            }
            
        }
        else if (tileBelow != null && tileBelow.Row == tile.Row + 1)
        {
            // Only plain tiles and the bomb, lightning, streak and ice specials get burned. Any
            // other special below, including another fire tile, is skipped, but the search still
            // moves one row further down.
            if (tileBelow.SpecialEffect == null || tileBelow.SpecialEffect.Type == TileType.Bomb ||
                tileBelow.SpecialEffect.Type == TileType.Lightning || tileBelow.SpecialEffect.Type == TileType.Streak ||
                tileBelow.SpecialEffect.Type == TileType.Ice)
            {
                tileBelow.Burn(isInfinite);
            }
            // The search starts from the tile just burned, so each burn moves the target one row
            // lower in this column.
            FindTileBelow(tileBelow);
        }
        else if (tileBelow != null && tileBelow.Row != tile.Row + 1)
        {
            FindTileBelow(tile);
        }
    }
    
    private void FindTileBelow(Tile tile)
    {
        if (tile.Row == MonoSingleton<GridManager>.Instance.GridTileCount - 1)
        {
            tileBelow = null;
        } else
        {
            foreach (Tile t in MonoSingleton<GridManager>.Instance.AllTiles)
            {
                if (t.Column == tile.Column && t.Row == tile.Row + 1)
                {
                    // Fire tiles are recorded as the tile below but never threatened, so Remove
                    // later calls DeThreaten on a tile that was never threatened.
                    if (t.SpecialEffect != null && t.SpecialEffect.Type == TileType.Fire)
                    {
                        tileBelow = t; // Does not threaten another fire tile
                    }
                    else
                    {
                        tileBelow = t;
                        tileBelow.Threaten(); // Warn player that the row below them has been changed
                    }
                }
            }
        }       
    }
}
