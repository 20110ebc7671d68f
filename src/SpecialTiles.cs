/*
 * Special tile behaviours tied to a Tile and its Animator: each subclass sets an animator
 * parameter in Apply, reacts to a use in UseTile and resets its display in Remove. The base keeps
 * the tile in GameManager.Instance.Game.SpecialTiles from Apply until Remove, and supplies default
 * letter and word bonuses. Animator parameter names are hashed once into shared static fields.
 */
using UnityEngine;

public class IceTile : SpecialTile {
  /// <summary>
  /// Uses left before the ice is gone: with 2, the first UseTile drops it to 1 and updates the
  /// animator, and the second reaches 0 and turns the tile Normal.
  /// </summary>
  private int iceAmount = 2;

  public IceTile(Tile _tile, Animator _tileAnimator) : base(_tile, _tileAnimator) {
    tileType = TileType.Ice;
    iceAmount = 2;
  }

  public override void Apply() {
    tileAnimator.SetInteger(INT_ICEAMOUNT_HASH, iceAmount);
    base.Apply();
  }

  public override void UseTile(){
    iceAmount--;
    if(iceAmount == 0){
      tile.UpdateTileType(TileType.Normal);
    } else {
      tileAnimator.SetInteger(INT_ICEAMOUNT_HASH, iceAmount);
    }
  }

  public override void Remove() {
    // Zeroing first makes the animator show no ice before the tile is unregistered.
    iceAmount = 0;
    tileAnimator.SetInteger(INT_ICEAMOUNT_HASH, iceAmount);
    base.Remove();
  }
}

public class LightningTile : SpecialTile {
  public LightningTile(Tile _tile, Animator _tileAnimator) : base(_tile, _tileAnimator) {
    tileType = TileType.Lightning;
  }

  public override void Apply() {
    tileAnimator.SetBool(BOOL_LIGHTNING_HASH, true);
    base.Apply();
  }

  /// <summary>
  /// Unlike the base, this neither turns the tile Normal nor vanishes it; GridManager moves the
  /// lightning and the tile leaves the saved list.
  /// </summary>
  public override void UseTile(){
    GridManager.Instance.MoveLightningTile(tile);
    GameManager.Instance.Game.SpecialTiles.Remove(tile);
  }

  public override void Remove() {
    tileAnimator.SetBool(BOOL_LIGHTNING_HASH, false);
    base.Remove();
  }
}

public class ScoreBonusTile : SpecialTile {
  private int tileScoreMultiplier;

  public ScoreBonusTile(Tile _tile, Animator _tileAnimator) : base(_tile, _tileAnimator) {
    tileScoreMultiplier = 2;
  }
  /// <summary>
  /// Apply shows the passed multiplier on the animator, the value the tile scores with.
  /// </summary>
  public ScoreBonusTile(Tile _tile, Animator _tileAnimator, int _tileScoreMultiplier) : base(_tile, _tileAnimator) {
    tileScoreMultiplier = _tileScoreMultiplier;
  }

  public override void Apply() {
    tileAnimator.SetInteger(INT_MULTIPLIER_HASH, tileScoreMultiplier);
    base.Apply();
  }

  public override void Remove() {
    // 1 matches the base letter bonus, so a removed tile scores like a plain one.
    tileScoreMultiplier = 1;
    tileAnimator.SetInteger(INT_MULTIPLIER_HASH, tileScoreMultiplier);
    base.Remove();
  }

  public override int GetLetterBonus() {
    return tileScoreMultiplier;
  }
}

public abstract class SpecialTile {
  // SpecialTypes
  protected Tile tile;
  protected TileType tileType;
  protected Animator tileAnimator;

  // Animator Hashs
  public static int BOOL_VANISHED_HASH = Animator.StringToHash("BoolIsVanished");
  public static int BOOL_FIRE_HASH = Animator.StringToHash("BoolIsFireTile");
  public static int BOOL_LIGHTNING_HASH = Animator.StringToHash("BoolIsLightningTile");
  public static int BOOL_BOMB_HASH = Animator.StringToHash("BoolIsBombTile");
  public static int INT_ICEAMOUNT_HASH = Animator.StringToHash("IntIceAmount");
  public static int INT_MULTIPLIER_HASH = Animator.StringToHash("IntMultiplier");
  public static int INT_BOMBTIMER_HASH = Animator.StringToHash("IntBombTimer");
  public static int INT_BOMB_INTENSITY = Animator.StringToHash("IntMagicBombTileIntensity");

  public SpecialTile(Tile _tile, Animator _tileAnimator) {
    tile = _tile;
    tileAnimator = _tileAnimator;
  }

  /// <summary>
  /// Returns the type of tile.
  /// </summary>
  public TileType Type {
    get {return tileType;}
  }

  // Main Interfaces

  public virtual void Apply() {
    // Add tile to SpecialTiles in GameData (Saveable)
    if(!GameManager.Instance.Game.SpecialTiles.Contains(tile)) {
      // The Contains check keeps one entry per tile, since Apply can run again, as
      // StreakTile.UseTile does when its multiplier goes from 1 to 2.
      GameManager.Instance.Game.SpecialTiles.Add(tile);
    }
  }

  /// <summary>
  /// Default use reverts the tile to Normal, then vanishes it.
  /// </summary>
  public virtual void UseTile() {
    tile.UpdateTileType(TileType.Normal);
    tile.Vanish();
  }

  public virtual void Update() {}

  public virtual void Remove() {
    GameManager.Instance.Game.SpecialTiles.Remove(tile);
  }

  public virtual int GetLetterBonus() {
    return 1;
  }

  public virtual int GetWordBonus() {
    return 0;
  }

  public virtual void Select(bool selected) {}
}

public class StreakTile : SpecialTile {
  /// <summary>
  /// Starts at 0 until Remove sets it to 1; UseTile raises it one step per use up to MAX_STREAK.
  /// </summary>
  private int wordScoreMultiplier;
  public const int MAX_STREAK = 4;

  public StreakTile(Tile _tile, Animator _tileAnimator) : base(_tile, _tileAnimator) {
    tileType = TileType.Streak;
  }

  public override void Apply() {
    tileAnimator.SetInteger(INT_MULTIPLIER_HASH, wordScoreMultiplier);
    base.Apply();
  }

  public override void UseTile() {
    tileAnimator.SetBool(BOOL_VANISHED_HASH, false);
    // From 1, a use gives 2 and reruns Apply to show and re-register it; later uses show 3 and 4
    // on the animator only; at 4 the tile vanishes and the animator shows 1.
    if (wordScoreMultiplier == 1) {
      wordScoreMultiplier++;
      Apply();
    } else if (wordScoreMultiplier < MAX_STREAK) {
      wordScoreMultiplier++;
      tileAnimator.SetInteger(INT_MULTIPLIER_HASH, wordScoreMultiplier);
    } else { // if == max multiplier
      tile.Vanish();
      tileAnimator.SetInteger(INT_MULTIPLIER_HASH, 1);
    }
  }

  public override void Remove() {
    wordScoreMultiplier = 1;
    tileAnimator.SetInteger(INT_MULTIPLIER_HASH, wordScoreMultiplier);
    base.Remove();
  }

  public override int GetWordBonus() {
    return wordScoreMultiplier;
  }
}
