/*
 * Drives one letter tile on the word grid: its letter and score sprites, selection and hint
 * arrows, its optional special effect, and the moves that carry it between grid slots. Settling
 * runs in steps. ResetBeforeSettle, SettleTile or SettleTileNew record waypoints in settlePath
 * while updating row and column. FinishSettle then waits a delay based on distance, after which
 * Update walks the tile through the waypoints frame by frame. Slot-to-world positions come from
 * GridManager's origin, grid size and tile scale, with larger rows lower and negative rows above
 * the grid. The special effect, when present, receives selection, use and per-frame updates, and
 * is swapped through UpdateTileType.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MivoNor.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;

public class Tile : MonoBehaviour
{    
    #region Variables

    /// <summary>
    /// Looked up in InitTile as the first Animator among this object and its children; Select
    /// fetches it again if it is still null.
    /// </summary>
    private Animator _animator;
    /// <summary>
    /// First SpriteRenderer found by GetComponentInChildren in InitTile; UpdateSortingLayer changes
    /// its layer together with the letter and score renderers.
    /// </summary>
    private SpriteRenderer _spriteRenderer;
    
    /// <summary>
    /// Reference to any special effect this Tile might have
    /// </summary>
    public SpecialTile SpecialEffect => specialEffect;
    
    /// <summary>
    /// Easing curve sampled over t from 0 to 1 by CR_MoveTile, for both shuffle and swap moves.
    /// </summary>
    [SerializeField] private AnimationCurve shuffleAnimCurve;
    
    [Header("References")]
    [SerializeField] private SpriteRenderer letter;
    [SerializeField] private SpriteRenderer score;
    [SerializeField] private GameObject arrow;
    /// <summary>
    /// Fetched in InitTile including inactive children, so it is found even while the arrow object
    /// is hidden.
    /// </summary>
    private Animator arrowAnimator;
    [SerializeField] private TextMeshPro bombCountdownText;
    
    [Space(10)]
    [SerializeField] private GameObject bombExplosionPrefab;
    [SerializeField] private GameObject burnedUpPrefab;
    [SerializeField] private GameObject bombExplodedByPrefab;
    /// <summary>
    /// The cached letter assigned to this tile
    /// </summary>
    public char LetterChar => letterChar;
    
    /// <summary>
    /// swapDuration is the seconds a swap takes, and CR_MoveTile uses its reciprocal as speed, so
    /// 0.5 gives speed 2. shuffleSpeedRange bounds a random speed in curve passes per second, so 1
    /// to 3 gives moves from one second down to a third of one.
    /// </summary>
    [Header("Settings")]
    [SerializeField] private float swapDuration = 0.5f;
    [SerializeField] private Vector2 shuffleSpeedRange = new Vector2(1.0f, 3.0f);
    
    /// <summary>
    /// The x,y grid position of this tile
    /// </summary>
    public int Row
    {
        get
        {
            return row;
        }
        set
        {
            row = value;
        }
    }

    public int Column => column;
    
    /// <summary>
    /// The ID used to identify the tiles within the letters SO
    /// </summary>
    public int TileID
    {
        get
        {
            return tileID;
        }
        set
        {
            tileID = value;
        }
    }

    /// <summary>
    /// Grid row: larger values lie lower, and negative values mean the tile waits above the grid
    /// before falling in.
    /// </summary>
    private int row;
    /// <summary>
    /// Changed only by SetTilePosition, SwapTilePosition and the sideways moves in SettleTile,
    /// since Column has no setter.
    /// </summary>
    private int column;
    private char letterChar;
    private int tileID;
    
    /// <summary>
    /// Delegate for when a tile is used
    /// </summary>
    /// <param name="usedTile"></param>
    public delegate void TileUsedDelegate (Tile usedTile);
    
    /// <summary>
    /// Event that is called when a tile is used
    /// </summary>
    public static event TileUsedDelegate OnTileUsed = delegate {};
    
    /// <summary>
    /// Null means a normal tile; UpdateTileType replaces it and calls Remove on the previous
    /// effect, while InitTile simply drops it.
    /// </summary>
    private SpecialTile specialEffect = null;

    private bool isSelected = false;
    /// <summary>
    /// If this tile is currently selected
    /// </summary>
    public bool IsSelected => isSelected;
    
    private bool willUseTopicLetter = false;
    /// <summary>
    /// Whether this tile should be replaced by a topic letter. Used to reserve the slot when calculating the grid and actual replacement when appearing.
    /// </summary>
    public bool WillUseTopicLetter
    {
        get { return willUseTopicLetter; }
        set { willUseTopicLetter = value; }
    }

    private bool isHint = false;
    /// <summary>
    /// If this tile is being used as a hint
    /// </summary>
    public bool IsHint => isHint;

    /// <summary>
    /// True for fresh tiles from InitTile and after Vanish; Appear clears it.
    /// </summary>
    private bool isVanished = false;

    /// <summary>
    /// If this tile is being 'vanished' and not currently in play
    /// </summary>
    public bool IsVanished
    {
        get => isVanished;
        set => isVanished = value;
    } 

    private bool isPrimed = false;

    /// <summary>
    /// If this tile is currently marked as primed, used for specials or anything that should give indication that it should be avoided
    /// </summary>
    public bool IsPrimed
    {
        // Reports true while selected as well, so a selected tile counts as primed even when the
        // flag itself is false.
        get => (isPrimed || isSelected);
        set
        {
            // The setter drives the animator's threatened state directly; Select and DeThreaten
            // can later change that state without touching isPrimed.
            _animator.SetBool("BoolIsThreatened", value);
            isPrimed = value;
        }
    } 

    /// <summary>
    /// Set by InitTile and cleared after the first letter is read from a quest layout, so only a
    /// fresh tile's first fill uses the fixed layout.
    /// </summary>
    private bool isStart = false;

    #endregion // variables
    
    #region Unity methods

    protected void Update()
    {
        // The tile moves only after FinishSettle's delay has set shouldSettle, and it consumes
        // settlePath front to back, one waypoint at a time.
        if (shouldSettle && settlePath.Count > 0)
        {
            Vector3 gridStartPos = GridManager.Instance.transform.position;
            Vector3 gridStartPosAdjusted = gridStartPos + new Vector3(GridManager.Instance.GridSizeUnits / 2.0f, GridManager.Instance.GridSizeUnits / 2.0f, 0.0f);
            gridStartPosAdjusted -= new Vector3(GridManager.Instance.TileScale / 2.0f, GridManager.Instance.TileScale / 2.0f, 0.0f); // adjust for tile pivot
            
            // Same slot-to-world mapping as SetTilePosition. With the grid at the origin,
            // GridSizeUnits 5 and TileScale 1, the base is (2, 2), so waypoint (1, 3) lands at (1,
            // -1).
            Vector3 newPos = gridStartPosAdjusted - new Vector3(GridManager.Instance.TileScale * (int) settlePath[0].x, GridManager.Instance.TileScale * (int) settlePath[0].y, -transform.position.z);
            // This is a distance per frame, not scaled by deltaTime. The fall curve, sampled by
            // time since moveTime was reset, scales MaxFallSpeed. moveTime is not reset between
            // waypoints, so speed keeps building along a path with several steps.
            float moveStep = GridManager.Instance.MaxFallSpeed * GridManager.Instance.FallCurve.Evaluate(Mathf.Clamp01(moveTime / GridManager.Instance.FallTime));  // speed * time along curve
            moveTime += Time.deltaTime;
            Vector3 movePos = Vector3.MoveTowards(transform.position, newPos, moveStep);
            
            // Snapping once the remaining gap is smaller than one step lands the tile exactly on
            // the waypoint.
            if (Vector3.Distance(movePos, newPos) < moveStep)
            {
                settlePath.RemoveAt(0);
                transform.position = newPos;
                
                // Last waypoint reached; Update leaves the tile still until FinishSettle arms it
                // again.
                if (settlePath.Count == 0)
                {
                    shouldSettle = false;
                }
            }
            else
            {
                transform.position = movePos;
            }
        }

        // Update any special effects it has
        if (SaveableSingleton<GameManager>.Instance.IsInGame && specialEffect != null)
        {
            // Effects tick each frame only in Infinite and TimeTrial modes.
            if (SaveableSingleton<GameManager>.Instance.Game.Mode == LevelMode.Infinite || SaveableSingleton<GameManager>.Instance.Game.Mode == LevelMode.TimeTrial)
            {
                specialEffect.Update();
            }
        }
    }
    
    #endregion // unity methods

    #region Initialisation
    
    /// <summary>
    /// Initialise a fresh tile
    /// </summary>
    /// <param name="id"></param>
    public void InitTile(int id)
    {
        // Components are cached here, so InitTile has to run before methods such as Appear or
        // Vanish use the animator.
        _spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        _animator = GetComponentInChildren<Animator>();
        
        tileID = id;
        
        specialEffect = null;
        isHint = false;
        isSelected = false;
        // Starting as vanished lets UpdateTileLetter assign the first letter, since it leaves
        // tiles in play unchanged.
        isVanished = true;
        isPrimed = false;
        isStart = true;
        
        arrow.SetActive(false);
        bombCountdownText.text = string.Empty;
        arrowAnimator = arrow.GetComponentInChildren<Animator>(true);
    }

    #endregion // initialisation
    
    #region Settle
    
    /// <summary>
    /// Waypoints as (column, row) in grid units, consumed from the front by Update; SettleTile's
    /// sideways checks read it to avoid revisiting a slot.
    /// </summary>
    List<Vector2> settlePath = new List<Vector2>();
    
    public void ResetBeforeSettle()
    {
        // Only tiles waiting above the grid with no path yet are reset.
        if (row < 0 && settlePath.Count == 0)
        {
            int newRow = row;
        
            // Moves down while the slot below is empty, never past row -1. From -4, with -3 and -2
            // empty and -1 filled, it stops at -2.
            while (GridManager.Instance.GetTile(column, newRow + 1) == null && newRow < -1)
            {
                newRow++;
            }

            // Placed instantly and recorded as the first waypoint, so the fall starts from here.
            SetTilePosition(column, newRow, false);
            settlePath.Add(new Vector2(column, newRow));
            row = newRow;
        }
    }

    [HideInInspector]
    public Tile previousTile = null;

    /// <summary>
    /// Armed by CR_FinishSettle after the staggered delay and cleared by Update when the path is
    /// used up.
    /// </summary>
    private bool shouldSettle = false;
    /// <summary>
    /// Seconds since the current fall began, used to sample the fall curve.
    /// </summary>
    private float moveTime;
    
    public void SettleTileNew()
    {
        // Scans upward from the bottom row for the lowest free slot, giving up at the tile's own
        // row.
        int newRow = GridManager.Instance.GridTileCount - 1;
        moveTime = 0;

        while (newRow >= row && !GridManager.Instance.IsSlotFree(column, newRow))
        {
            newRow--;
        }

        // Records the slot only if it is below the tile and not already a waypoint; otherwise row
        // stays unchanged.
        if (!settlePath.Contains(new Vector2(column, newRow)) && newRow > row)
        {
            row = newRow;
            settlePath.Add(new Vector2(column, newRow));
        }
    }
    
    /// <summary>
    /// Try settle the tile, from 0 to two (can handle diagonals), returns true if it's able to settle
    /// </summary>
    /// <param name="pass"></param>
    /// <returns></returns>
    public bool SettleTile(int pass)
    {
        bool didSettle = false;
        // A tile at row -1 with no path is first lifted above any other tiles queued in its
        // column, so two tiles do not share a start slot; SetTilePosition also writes the new
        // negative row.
        if (this.row == -1 && settlePath.Count == 0)
        {
            int newRow = -1;
            while (GridManager.Instance.GetTiles(this.column, newRow).Any(t => t != this))
            {
                newRow--;
            }

            SetTilePosition(this.column, newRow, false);
            settlePath.Add(new Vector2(this.column, newRow));
        }
        
        // Resetting the fall clock only when no path exists keeps a tile that settles over several
        // passes on one continuous speed curve.
        if (settlePath.Count == 0)
        {
            moveTime = 0;
        }
        
        // Pass 0 drops straight down; its only waypoint is the final one added after the branches.
        if (pass == 0) // top tile
        {
            // Each free slot below advances row: from row 1, with rows 2 and 3 free and row 4
            // filled, row ends at 3.
            while (GridManager.Instance.IsSlotFree(column, row + 1) && row + 1 < GridManager.Instance.GridTileCount)
            {
                row++;
                didSettle = true;
            }
        }
        else if (pass == 1) // diaganols
        {
            while (GridManager.Instance.IsSlotFree(column, row + 1) && row + 1 < GridManager.Instance.GridTileCount)
            {
                row++;
                didSettle = true;
            }
            
            // The bottom of the straight drop becomes its own waypoint, so a following diagonal
            // step is animated as a separate segment.
            if (didSettle)
            {
                settlePath.Add(new Vector2(this.column, row));
            }

            // Tries to slide diagonally right, then left.
            if (column + 1 < GridManager.Instance.GridTileCount && row + 1 < GridManager.Instance.GridTileCount && GridManager.Instance.IsSlotFree(column + 1, row + 1))
            {
                // At most one diagonal step is taken per call, trying right before left;
                // GridTileCount bounds columns as well as rows.
                column++;
                row++;
                didSettle = true;
            }
            else if (column - 1 >= 0 && row + 1 < GridManager.Instance.GridTileCount && GridManager.Instance.IsSlotFree(column - 1, row + 1))
            {
                column--;
                row++;
                didSettle = true;
            }
        } 
        else if (pass == 2) // vanished ones or sides
        {
            // Sideways slides are tried only for tiles already on the grid that have a path, and
            // they skip slots already in the path so a tile cannot bounce back.
            if (this.row >= 0 && settlePath.Count > 0)
            {
                if (column + 1 < GridManager.Instance.GridTileCount && GridManager.Instance.IsSlotFree(column + 1, this.row) && !settlePath.Contains(new Vector2(column + 1, row)))
                {
                    column++;
                    didSettle = true;
                }
                else if (column - 1 >= 0 && GridManager.Instance.IsSlotFree(column - 1, this.row) && !settlePath.Contains(new Vector2(column - 1, row)))
                {
                    column--;
                    didSettle = true;
                }
            }
            
            // A tile still at -1 moves to the first other column whose top slot is free, starting
            // above any tiles already queued there.
            if (this.row == -1)
            {
                for (int i = 0; i < GridManager.Instance.GridTileCount; i++)
                {
                    if (GridManager.Instance.IsSlotFree(i, 0) && this.column != i)
                    {
                        int newRow = -1;
                        // Climbs past every tile waiting above column i: with tiles at -1 and -2
                        // it starts at -3.
                        while (GridManager.Instance.GetTiles(i, newRow).Count > 0)
                        {
                            newRow--;
                        }

                        this.row = 0;
                        this.column = i;
                        didSettle = true;

                        if (settlePath.Count > 0)
                        {
                            // The old path belonged to the previous column, so it is dropped
                            // before the new start waypoint is added.
                            settlePath.Clear();
                        }

                        SetTilePosition(i, newRow, false);
                        settlePath.Add(new Vector2(i, newRow));
                        break;
                    }
                }
            }
        }
        
        // Any move appends the final slot as a waypoint.
        if (didSettle)
        {
            settlePath.Add(new Vector2(this.column, this.row));
        }
        return didSettle;
    }
    
    /// <summary>
    /// Call this when a 'fall' is finished so the tile will animate this cycle
    /// </summary>
    public void FinishSettle()
    {
        if (settlePath.Count > 0)
        {
            // The delay counts slots: the rows between the end slot and GridTileCount, plus how
            // far above the grid the fall began. With 8 rows, a tile falling from -2 to row 5 gets
            // 3 + 2 = 5, so lower landings start first and tiles from higher up wait longer.
            float distance = (GridManager.Instance.GridTileCount - settlePath[settlePath.Count - 1].y); // top - current
        
            if (settlePath[0].y < 0.0f) // above grid
            {
                distance += Mathf.Abs(settlePath[0].y);
            }
        
            StartCoroutine(CR_FinishSettle(Mathf.Max(distance, 0.0f)));
        }
    }

    private IEnumerator CR_FinishSettle(float waitTime)
    {
        // Each slot of distance adds GridManager's FallDelay seconds.
        yield return new WaitForSeconds(waitTime * GridManager.Instance.FallDelay);
        shouldSettle = true;
    }
    #endregion // settle

    #region animations
    public void SetTilePosition(int column, int row, bool animate)
    {
        Vector3 gridStartPos = GridManager.Instance.transform.position;
        Vector3 gridStartPosAdjusted = gridStartPos + new Vector3(GridManager.Instance.GridSizeUnits / 2.0f, GridManager.Instance.GridSizeUnits / 2.0f, 0.0f);
        gridStartPosAdjusted -= new Vector3(GridManager.Instance.TileScale / 2.0f, GridManager.Instance.TileScale / 2.0f, 0.0f); // adjust for tile pivot

        // Column and row are written first, so grid coordinates are current even while an animated
        // move is still running.
        this.column = column;
        this.row = row;
        
        Vector3 newPos = gridStartPosAdjusted - new Vector3(GridManager.Instance.TileScale * column, GridManager.Instance.TileScale * row, -transform.position.z);

        // Animated moves take the shuffle path with a random speed.
        if (animate)
        {
            StartCoroutine(CR_MoveTile(newPos, true));
        }
        else
        {
            transform.position = newPos;
        }
        
        // Moving a selected tile clears its selection and arrow.
        if (isSelected)
        {
            DisableArrow();
            Select(false);
        }
    }
    
    /// <summary>
    /// Like SetTilePosition, but always animated at the fixed swap speed and without touching
    /// selection.
    /// </summary>
    public void SwapTilePosition(int column, int row)
    {
        Vector3 gridStartPos = GridManager.Instance.transform.position;
        Vector3 gridStartPosAdjusted = gridStartPos + new Vector3(GridManager.Instance.GridSizeUnits / 2.0f, GridManager.Instance.GridSizeUnits / 2.0f, 0.0f);
        gridStartPosAdjusted -= new Vector3(GridManager.Instance.TileScale / 2.0f, GridManager.Instance.TileScale / 2.0f, 0.0f); // adjust for tile pivot
        
        this.column = column;
        this.row = row;
        
        Vector3 newPos = gridStartPosAdjusted - new Vector3(GridManager.Instance.TileScale * column, GridManager.Instance.TileScale * row, -transform.position.z);
        StartCoroutine(CR_MoveTile(newPos, false));
    }
    
    IEnumerator CR_MoveTile(Vector3 endPos, bool isShuffling)
    {
        _animator.SetTrigger("TrigShuffle");
        
        Vector3 startPos = transform.position;
        // A move lasts 1 / speed seconds: swap speed 2 gives half a second, and shuffle speeds of
        // 1 to 3 give one second down to a third.
        float speed = 0.0f;
        if (isShuffling)
        {
            speed = UnityEngine.Random.Range(shuffleSpeedRange.x, shuffleSpeedRange.y);
        }
        else
        {
            speed = (1.0f / swapDuration);
        }
        
        // t advances by frame time times speed and is eased through shuffleAnimCurve, so the curve
        // shapes the motion while speed sets its length.
        for (float t = 0; t < 1.0f; t += Time.deltaTime * speed)
        {
            Vector3 tempPos = Vector3.Lerp(startPos, endPos, shuffleAnimCurve.Evaluate(t));

            transform.position = tempPos;
            yield return new WaitForEndOfFrame();
        }

        // The loop's last sample is below t = 1, so the tile is snapped to the exact end, and
        // UpdateSortingLayer's default then sets z to 0.
        transform.position = endPos;
        UpdateSortingLayer(true);
    }

    #endregion // animations
    
    #region Interactions
    public void Select(bool selected)
    {
        if (_animator == null) // can be called before start somehow
        {
            _animator = GetComponentInChildren<Animator>();
           
        }

        isSelected = selected;
        
        _animator.SetBool("BoolIsSelected", IsSelected);
        // Selecting hides the threatened look, and deselecting restores it for a primed tile still
        // in play; here IsPrimed reduces to the primed flag because isSelected is already false.
        if (selected)
        {
            _animator.SetBool("BoolIsThreatened", false);
        }
        else if (IsPrimed && !isVanished)
        {
            _animator.SetBool("BoolIsThreatened", true);
        }

        if (specialEffect != null)
        {
            // The special effect mirrors the selection state.
            specialEffect.Select(selected);
        }
    }
    
    public void Appear()
    {
        gameObject.SetActive(true);
        // Marks the tile in play, so UpdateTileLetter stops replacing its letter.
        isVanished = false;
        isPrimed = false;
        _animator.SetBool("BoolIsVanished", false);
    }

    public void Vanish()
    {
        isVanished = true;
        bombCountdownText.text = string.Empty;
        _animator.SetBool("BoolIsVanished", true);

        // Any special effect is dropped through UpdateTileType, which calls its Remove.
        if (specialEffect != null)
        {
            UpdateTileType(TileType.Normal);
        }

        DeThreaten();
    } 

    public void ResetToNormal()
    {
        StartCoroutine(CR_ResetToNormal());
    }

    IEnumerator CR_ResetToNormal()
    {
        _animator.SetTrigger("TrigSpecialToNormal");
        // Waits until animator layer 8 is in the transition state before dropping the effect, so
        // the visual change plays first.
        yield return new WaitUntil(() => _animator.GetCurrentAnimatorStateInfo(8).IsName("Special To Normal Transition"));       
        UpdateTileType(TileType.Normal);
    }

    public void EnableArrow(Vector3 direction, bool isHint = false)
    {
        // Looks up the arrow offset and rotation configured for this direction vector in
        // GridManager.
        var newPosition = GridManager.Instance.ArrowPositions.Where(x => x.tileDirection == direction).FirstOrDefault();
        arrow.transform.localPosition = newPosition.arrowPosition;
        arrow.transform.rotation = Quaternion.Euler(0, 0, newPosition.arrowRotation);

        if (!arrow.activeSelf)
        {
            arrow.SetActive(true);
        }
        arrowAnimator.SetBool("BoolIsHint", isHint);
    }

    public void RevertToHintArrow()
    {
        arrowAnimator.SetBool("BoolIsHint", true);
    }

    public void DisableArrow()
    {
        arrow.SetActive(false);
    }

    /// <summary>
    /// Add a hint to this tile.
    /// This process is unfortunately more complicated than it should be.
    /// Given that we're adding a hint go ahead and give the PREVIOUS tile in the 
    /// chain an arrow, which we have to work out the direction from current position and previous position
    /// </summary>
    /// <param name="prevTile"> The previous tile, so we can create an arrow </param>
    public void AddHint(Tile prevTile)
    {        
        //if current or previous tile are not hints, set parameters change animation
        if (!isHint)
        {
            isHint = true;

            if (prevTile != null)
            {
                // Offset from the previous tile to this one, rounded per axis to -1, 0 or 1. A
                // diagonal normalizes to about 0.71 per axis and rounds to 1, so (1, -1) stays (1,
                // -1).
                var directionToPrev = (gameObject.transform.position - prevTile.gameObject.transform.position).normalized;
                directionToPrev.x = Mathf.RoundToInt(directionToPrev.x);
                directionToPrev.y = Mathf.RoundToInt(directionToPrev.y);

                // The arrow sits on the previous tile and points toward this one.
                prevTile.EnableArrow(directionToPrev, isHint);
            }

            _animator.SetBool("BoolIsHint", isHint);
        }

        //if current and previous tiles are already a hint, set animation to re-activated
        else
        {
            // An existing hint only replays its animation; no arrow is added.
            _animator.SetTrigger("TrigHintReactivate");
        }
    }
    
    public void RemoveHint()
    {
        isHint = false;
        
        //we don't want to remove the arrow if the tile is selected
        if (IsSelected == false)
        {
            DisableArrow();
        }
        
        _animator.SetBool("BoolIsHint", isHint);
    }

    public void FadeOut()
    {
        // FadeOut and FadeIn only toggle the animator's not-hint state and change no tile fields.
        _animator.SetBool("BoolIsNotHint", true);
    }

    public void FadeIn()
    {
        _animator.SetBool("BoolIsNotHint", false);
    }

    public void SetSwap(bool isSwapping)
    {
        // Drives the selected look without setting isSelected, so IsSelected and IsPrimed are
        // unaffected.
        _animator.SetBool("BoolIsSwitch", isSwapping);
        _animator.SetBool("BoolIsSelected", isSwapping);
    }

    #endregion
    
    #region Tile Specials

    public void UpdateTileType(TileType newType)
    {
        // The old effect is removed before the new one is built, so its Remove runs even when
        // switching between two special types.
        if (specialEffect != null)
        {
            specialEffect.Remove();
        }
        
        specialEffect = null;
        switch (newType)
        {
            case TileType.Lightning:
                specialEffect = new LightningTile(this, _animator);
                break;
            case TileType.Ice:
                specialEffect = new IceTile(this, _animator);
                break;
            case TileType.Streak:
                specialEffect = new StreakTile(this, _animator);
                break;
            case TileType.Bomb:
                specialEffect = new BombTile(this, _animator, bombCountdownText);
                break;
            case TileType.Fire:
                specialEffect = new FireTile(this, _animator);
                break;
            case TileType.DoubleWord:
                specialEffect = new WordBonusTile(this, _animator, 2);
                break;
            case TileType.TripleWord:
                specialEffect = new WordBonusTile(this, _animator, 3);
                break;
            // Normal and any unlisted type leave the tile with no effect.
            default:
                break;
        }

        if (specialEffect != null)
        {
            specialEffect.Apply();
        }
    }

    public void RemoveSpecialEffect()
    {
        UpdateTileType(TileType.Normal);
    }

    #endregion // tile specials

    #region letters
    public void UpdateTileLetter()
    {
        // Only vanished tiles get a new letter; tiles in play keep theirs.
        if (isVanished)
        {
            // The reset trigger is set only when the object is active.
            if (gameObject.activeInHierarchy)
            {
                _animator.SetTrigger("TrigTileReset");
            }
            
            // if in quest mode
            if (SaveableSingleton<GameManager>.Instance.CurrentLevel.SpecialGridLayout.Count != 0 && isStart)
            {
                // Quest layouts give a fixed letter per slot, indexed [row][column], so row and
                // column have to be in range for the first fill.
                letterChar = SaveableSingleton<GameManager>.Instance.CurrentLevel.SpecialGridLayout[row][column];
                isStart = false;
            }
            // else level is practice or infinite
            else 
            {
                string chosenLetter = SaveableSingleton<WordManager>.Instance.GetWeightedLetter(this);

                // Letter selected can be multiple chars if it's double letter or two, and now possibly a topic letter. so we want it all, but just one char for our letter representation
                letterChar = chosenLetter[0];                               
            }
            
            // Letter and score sprites both come from the single cached character.
            letter.sprite = SaveableSingleton<GameManager>.Instance.GetLetterSprite(letterChar);
            score.sprite = SaveableSingleton<GameManager>.Instance.GetLetterScoreSprite(letterChar);
        }
    }

    #endregion // letters
    
    #region Game Events
    public void UseTile()
    {
        //After dealing with special tiles we want to remove the link after
        if (specialEffect == null)
        {
            // Normal tiles vanish at once; a special effect decides itself how use affects the
            // tile.
            Vanish();
        }
        else
        {
            specialEffect.UseTile();
        }

        DisableArrow();
        Select(false);
        // Every use ends by raising the static OnTileUsed event.
        FireUsedEvent();
    }

    public void FireUsedEvent()
    {
        // OnTileUsed starts with an empty handler, so raising it with no subscribers does not
        // throw; because it is static, listeners hear from every tile.
        OnTileUsed(this);
    }
    
    public void Invalidate()
    {
        _animator.SetTrigger("TrigInvalidWord");
        
        // Hint tiles keep their arrow after an invalid word.
        if (!IsHint)
        {
            DisableArrow();
        }
        
        Select(false);
    }
    
    public void Threaten()
    {
        _animator.SetBool("BoolIsThreatened", true);
    }

    public void DeThreaten()
    {
        _animator.SetBool("BoolIsThreatened", false);
    }

    public void SetBuddy(bool isBuddy)
    {
        _animator.SetBool("BoolIsBuddyEgg", isBuddy);

    }

    public void CompleteBuddy()
    {
        _animator.SetBool("BoolIsBuddyEgg", false);
        _animator.SetBool("BoolIsBuddyNest", false);
        _animator.SetTrigger("TrigBuddyCombine");
    }

    public void Burn(bool isInfinite)
    {
        StartCoroutine(CR_Burn(isInfinite));
    }

    IEnumerator CR_Burn(bool isInfinite)
    {
        GameObject burnedGO = PoolingManager.Instance.GetNextInactive(burnedUpPrefab);
        ParticleSystem ps = burnedGO.GetComponent<ParticleSystem>();

        burnedGO.transform.position = transform.position;
        burnedGO.transform.localScale = Vector3.one;
        burnedGO.SetActive(true);

        _animator.SetTrigger("TrigBurned");
        // A short pause lets the burn animation start before the tile vanishes.
        yield return new WaitForSeconds(0.1f);

        Vanish();
        
        // Only in infinite mode does a burning tile collapse the grid right away.
        if (isInfinite)
         GridManager.Instance.CollapseGrid(false, false);

        // ps.IsAlive is the wait condition, so the pooled effect is deactivated only after it
        // finishes.
        yield return new WaitWhile(ps.IsAlive);

        burnedGO.SetActive(false);
    }

    public void Explode(bool isPrimary)
    {
        StartCoroutine(CR_Explode(isPrimary));
    }

    IEnumerator CR_Explode(bool isPrimary)
    {
        // A primary bomb uses its own explosion prefab; tiles caught in the blast use the other.
        GameObject explosion = PoolingManager.Instance.GetNextInactive(isPrimary ? bombExplosionPrefab : bombExplodedByPrefab);

        explosion.transform.position = transform.position;
        explosion.transform.localScale = Vector3.one;
        explosion.SetActive(true);
        List<ParticleSystem> psList = new List<ParticleSystem>(explosion.GetComponentsInChildren<ParticleSystem>());

        // Waits for every child particle system to finish, not only the root, before deactivating
        // the pooled effect.
        yield return new WaitWhile(() =>
        {
            return psList.Any(ps => ps.IsAlive());
        });
            
        explosion.SetActive(false);
    }
    
    public void UpdateSortingLayer(bool setRow, float zPos = 0.0f)
    {
        if (setRow)
        {
            // Row r draws on layer "Row" + (r + 1), so row 0 uses Row1 and row 3 uses Row4; the
            // animator gets the same number.
            _spriteRenderer.sortingLayerName = "Row" + (row + 1).ToString();
            letter.sortingLayerName = "Row" + (row + 1).ToString();
            score.sortingLayerName = "Row" + (row + 1).ToString();

            _animator.SetInteger("IntRowNumber", row + 1);

            transform.position = new Vector3(transform.position.x, transform.position.y, zPos);
        }
        else
        {
            // Without setRow the tile is drawn on Row1 and its z is set to the negated zPos.
            _spriteRenderer.sortingLayerName = "Row1";
            letter.sortingLayerName = "Row1";
            score.sortingLayerName = "Row1";

            transform.position = new Vector3(transform.position.x, transform.position.y, -zPos);
        }
    }
    
    /// <summary>
    /// Returns the score (base letter value * any tile bonuses) of the letter in question
    /// </summary>
    public int GetScore()
    {
        int retVal = SaveableSingleton<GameManager>.Instance.GetLetterScore(letterChar);

        if (specialEffect != null)
        {
            // Letter bonuses multiply the base score: a base of 3 with a bonus of 2 scores 6.
            retVal *= specialEffect.GetLetterBonus();
        }

        return retVal;
    }

    public int GetMultiplier()
    {
        // A tile with no effect returns 0 rather than 1.
        int retVal = 0;
        
        if (specialEffect != null)
        {
            retVal = specialEffect.GetWordBonus();
        }

        return retVal;
    }
    #endregion // game events
}
