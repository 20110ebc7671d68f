using UnityEngine;

/// <summary>
/// This tile has a chance to spawn as a double or triple word tile.
/// </summary>
public class WordBonusTile : SpecialTile
{
    /// <summary>
    /// Stays 2 or 3 while active and becomes 1 after Remove.
    /// </summary>
    private int wordScoreMultiplier = 0;
    
    public WordBonusTile(Tile _tile, Animator _tileAnimator) : base(_tile, _tileAnimator)
    {
        tileType = TileType.DoubleWord;
        wordScoreMultiplier = 2;
    }
    
    public WordBonusTile(Tile _tile, Animator _tileAnimator, int _wordScoreMultiplier) : base(_tile, _tileAnimator)
    {
        if (_wordScoreMultiplier == 2)
        {
            tileType = TileType.DoubleWord;
        }
        else if (_wordScoreMultiplier == 3)
        {
            tileType = TileType.TripleWord;
        }
        else
        {
            // A value other than 2 or 3 still becomes the multiplier, but tileType is left unset.
            Debug.LogWarning("[WordBonusTile]::Tried to init with multiplier: " + _wordScoreMultiplier);
        }
        
        wordScoreMultiplier = _wordScoreMultiplier;
    }

    public override void Apply()
    {
        // The animator parameter is one more than the multiplier, and Remove sets it back to 1.
        tileAnimator.SetInteger(INT_MULTIPLIER_HASH, wordScoreMultiplier + 1); // 2 or 3
        base.Apply();
    }
    
    /// <summary>
    /// Remove the flair, the tile has been used.
    /// </summary>
    public override void Remove()
    {
        wordScoreMultiplier = 1;
        tileAnimator.SetInteger(INT_MULTIPLIER_HASH, wordScoreMultiplier);
        base.Remove();
    }
    
    /// <summary>
    /// Gives back the cached score multiplier for this tile
    /// </summary>
    /// <returns></returns>
    public override int GetWordBonus()
    {
        return wordScoreMultiplier;
    }
}
