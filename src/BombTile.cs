using System.Collections.Generic;
using MivoNor.Utils;
using UnityEngine;
using TMPro;

/// <summary>
/// Bomb tile: when used, it explodes nearby tiles. Their score is added and they are primed when
/// the bomb is selected, and both are taken back if it is deselected while not primed.
/// </summary>
public class BombTile : SpecialTile
{
    int streakLength;
    public int StreakLength { get { return streakLength; } }
    List<Tile> tilesToExplode = new List<Tile>(); // Used for deselect
    public List<Tile> TilesToExplode { get { return tilesToExplode; } set { tilesToExplode = value; } }

    public BombTile(Tile _tile, Animator _tileAnimator, TextMeshPro countdownText) : base(_tile, _tileAnimator)
    {
        tileType = TileType.Bomb;
        tilesToExplode = new List<Tile>();
    }

    public override void Apply()
    {
        // Transforms the tile into empty space immediately with an explode animation
        tileAnimator.SetBool(BOOL_BOMB_HASH, true);
        // The timer parameter is set to 2 both when applied and when removed.
        tileAnimator.SetInteger(INT_BOMBTIMER_HASH, 2);

        base.Apply();
    }

    public override void UseTile()
    {
        // The used event is left to base.UseTile, so the explosion does not fire it twice.
        BombExplode(false);

        base.UseTile();
    }

    public override void Update()
    {
    }

    public override void Remove()
    {
        tileAnimator.SetBool(BOOL_BOMB_HASH, false);
        tileAnimator.SetInteger(INT_BOMBTIMER_HASH, 2);
        tileAnimator.SetInteger(INT_BOMB_INTENSITY, 0);

        base.Remove();
    }

    public void UpdateStreakLength(int length)
    {
        streakLength = length;
        // Intensity is zero at length 4 and capped at 4. Example: length 6 gives 2 and length 10
        // gives 4.
        tileAnimator.SetInteger(INT_BOMB_INTENSITY, Mathf.Min(4, length - 4));
    }

    public void BombExplode(bool fireUsedEvent = true)
    {
        // Propagates frame animation passed from the bomb tile
        tile.Explode(true);

        // Use the bigger explosion sound when more than 8 tiles explode
        SaveableSingleton<GameManager>.Instance.Game.TileSoundHelper.OnBombExploded(tilesToExplode.Count > 8);

        // Attempt to update the Bombastic achievement for the session
        SaveableSingleton<GameManager>.Instance.UpdateBombAchievement(tilesToExplode.Count);

        // Exploded tiles can be other bombs, which already found their own targets while being
        // selected.
        for (int i = 0; i < tilesToExplode.Count; i++)
        {
            // Propagates destructive nature from the bomb tile
            tilesToExplode[i].Explode(false);

            // If the tile isn't selected it won't fire it's used event
            // So, the bomb will do it's best to fire the used event instead
            if (!tilesToExplode[i].IsSelected)
                tilesToExplode[i].UseTile();
        }
        // Cleared so a later select searches the area again.
        tilesToExplode.Clear();

        // Used mainly to end the bomb tile's visual effects and remove it from the primed tiles
        if (fireUsedEvent)
            tile.FireUsedEvent();
    }

    public void RemoveTileFromList(Tile tile)
    {
        // Checks for an initialised tilesToExplode and removes the tile
        // In general way when a chained bomb explodes but is not destructive
        if (tilesToExplode == null)
            return;

        if (tilesToExplode.Contains(tile))
            tilesToExplode.Remove(tile);
    }

    public override void Select(bool selected)
    {
        base.Select(selected);

        if (selected)
        {
            // Only searches when the list is empty, so a reselect does not add the score again.
            if (tilesToExplode.Count == 0)
                FindTilesToExplode();
        }
        else
        {
            // If not primed the bomb will need to deselect
            // Otherwise, it will wait for it's removal from the list
            if (!tile.IsPrimed)
                Deselect();
        }
    }

    private void Deselect()
    {
        for (int i = 0; i < tilesToExplode.Count; i++)
        {
            tilesToExplode[i].IsPrimed = false;
            // Takes back the score added in FindTilesToExplode.
            SaveableSingleton<GameManager>.Instance.Game.RemoveScoreFromTile(tilesToExplode[i]);
            // If the other tiles list contains another bomb, deselect its children
            if (tilesToExplode[i].SpecialEffect != null && tilesToExplode[i].SpecialEffect.Type == TileType.Bomb)
                (tilesToExplode[i].SpecialEffect as BombTile).Deselect();
        }
        tilesToExplode.Clear();
    }

    private void FindTilesToExplode()
    {
        tilesToExplode = new List<Tile>();

        // Calculate the bomb length which may have been altered by crushes
        int bombLength = streakLength - (SaveableSingleton<GameManager>.Instance.Game.BombTileSpawnLength - 1);
        // Cap the bomb to a length of 4
        bombLength = Mathf.Min(bombLength, 4);

        // Structure parts: Before = Ceil / 1, TheBomb = 1, After = Floor / 1
        // So, we need the split on each side as well as the main axis
        int odd = Mathf.CeilToInt((bombLength) / 2f);
        for (int i = -odd; i <= odd; i++)
        {
            for (int j = -odd; j <= odd; j++)
            {
                // Checks to ignore corner and future prime cells and own cell (odd split overlap contingency)
                Tile tile = MonoSingleton<GridManager>.Instance.GetTile(this.tile.Column + i, this.tile.Row + j);
                // Only the row and column through the bomb count; the square pass below fills the
                // corners.
                if (i == 0 || j == 0)
                {
                    // Primed tiles are left out so two bombs do not score the same tile.
                    if (tile != this.tile && tile != null && !tile.IsPrimed)
                        tilesToExplode.Add(tile);
                }
            }
        }

        // Corners (splits at side)
        int even = Mathf.CeilToInt(((bombLength - 1) / 2f));
        for (int i = -even; i <= even; i++)
        {
            for (int j = -even; j <= even; j++)
            {
                Tile tile = MonoSingleton<GridManager>.Instance.GetTile(this.tile.Column + i, this.tile.Row + j);

                // Contains stops a tile already on the cross from being added twice.
                if (tile != this.tile && tile != null && !tile.IsPrimed && !tilesToExplode.Contains(tile))
                    tilesToExplode.Add(tile);
            }
        }

        // Calculates the score and primes the tiles for use on allocation
        for (int i = 0; i < tilesToExplode.Count; i++)
        {
            SaveableSingleton<GameManager>.Instance.Game.AddScoreFromTile(tilesToExplode[i], false);
            // Every tile is primed before chained bombs search, so they skip this bomb's area.
            tilesToExplode[i].IsPrimed = true;
        }

        // Propagate bombs in the new item list
        for (int i = 0; i < tilesToExplode.Count; i++)
        {
            // If the other tiles list contains another bomb, update its children
            if (tilesToExplode[i].SpecialEffect != null && tilesToExplode[i].SpecialEffect.Type == TileType.Bomb)
                (tilesToExplode[i].SpecialEffect as BombTile).FindTilesToExplode();
        }
    }
}
