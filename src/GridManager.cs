/*
 * Owns the square letter-tile board: it builds tiles and hole decorations from a boolean layout,
 * finds tiles by column and row, and runs board-wide moves and effects. BuildShuffledIndexes has
 * to run first, because it sets gridSize, the layout and the tiles, gridTiles and gridIndexes
 * lists that every other method reads; BuildGrid then gives each tile its index. After a word is
 * played, a collapse method puts vanished tiles back on the board, gives them new letters and
 * perhaps special types, and then checks that a word can still be spelled and may show a
 * topic-word hint. Shuffle and swap coroutines block input while tiles move, then rebuild the
 * per-column lists sorted by row. Lightning, bomb and buddy methods take pooled trail or egg
 * objects and move them along buddyTrailCurve.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MivoNor.Utils;
using System.Linq;

public class GridManager : MonoSingleton<GridManager>
{
    #region Inspector variables
    [Header("Grid Settings")]
    [SerializeField] private float gridWidth = 10f;   // grid's global size
    [Header("Tile Settings")]
    [SerializeField] private float tileScale = 0.85f;
    /// <summary>
    /// This class never reads the four fall values itself; they are only exposed through the
    /// getters below.
    /// </summary>
    [SerializeField] private float maxFallSpeed = 0.6f;
    [SerializeField] private float fallTime = 1f;
    [SerializeField] private float fallDelay = 0.15f;
    [SerializeField] private AnimationCurve fallCurve;
    /// <summary>
    /// Exposed as ArrowPositions and not read anywhere in this class.
    /// </summary>
    [SerializeField] private List<ArrowDirectionList> arrowList;
    /// <summary>
    /// Weighted pool that GetDecoration picks from for every blocked cell.
    /// </summary>
    [SerializeField] private List<WeightedDecoration> weightedDecorations;

    [Header("Shuffle Settings")]
    [SerializeField] private float shuffleStaggerTime = 0.05f;
    /// <summary>
    /// Tiles moved per batch before each pause; BuildShuffledIndexes overwrites it with gridSize,
    /// so a 7-wide board pauses after every seventh tile.
    /// </summary>
    private int tilesPerStagger = 5;

    [Header("Buddy Tile Settings")]
    [SerializeField] private float buddyTrailSpeed;
    /// <summary>
    /// Maps tween progress t to the lerp fraction for the lightning trails and buddy eggs.
    /// </summary>
    [SerializeField] private AnimationCurve buddyTrailCurve;

    [Header("References")]
    [SerializeField] private GameObject tilePrefab;
    /// <summary>
    /// Where the trail in CR_AddLightningTile starts.
    /// </summary>
    [SerializeField] private Transform topicWorldTrailSpawn;
    [SerializeField] private GameObject lightningTrailPrefab;
    [SerializeField] private GameObject wordScorePrefab;
    [SerializeField] private GameObject buddyEggPrefab;
    [SerializeField] private GameObject buddyCombinePrefab;
    [SerializeField] private Transform gridBackgroundTransform;

    private List<GameObject> decorations;

    #endregion

    #region Variables
    /// <summary>
    /// Every tile on the board. Shuffles reorder it, and BuildGrid numbers tiles by their place in
    /// this list.
    /// </summary>
    private List<Tile> tiles;
    /// <summary>
    /// One list per column index, ordered by row after a shuffle or swap; CollapseGridOLD reads and
    /// replaces these lists.
    /// </summary>
    private List<List<Tile>> gridTiles;
    /// <summary>
    /// One entry per playable cell. It is shuffled in place and paired by position with tiles to
    /// choose each tile's new cell.
    /// </summary>
    private List<Cell> gridIndexes;

    public List<ArrowDirectionList> ArrowPositions { get { return arrowList; } }
    /// <summary>
    /// World size of one cell, e.g. 10 / 5 = 2.
    /// </summary>
    public float TileScale { get { return gridWidth / gridSize; } }
    public float GridSizeUnits { get { return gridWidth; } }
    public int GridTileCount { get { return gridSize; } }
    public List<Tile> AllTiles { get { return tiles; } }
    /// <summary>
    /// Builds a new list on each call, in tiles order, and gives an empty list before the board is
    /// built.
    /// </summary>
    public List<Tile> PrimedTiles
    {
        get
        {
            return tiles != null ? tiles.Where(t => t.IsPrimed).ToList() : new List<Tile>();
        }
    }
    /// <summary>
    /// Joins the primed tiles' letters in tiles-list order, so primed C, A, T in that order give
    /// "CAT".
    /// </summary>
    public string PrimedTilesString
    {
        get
        {
            return PrimedTiles != null ? string.Join(string.Empty, PrimedTiles.Select(t => t.LetterChar.ToString()).ToArray()) : string.Empty;
        }
    }
    public float FallTime { get { return fallTime; } }
    public float MaxFallSpeed { get { return maxFallSpeed; } }
    public float FallDelay { get { return fallDelay; } }
    public AnimationCurve FallCurve { get { return fallCurve; } }

    /// <summary>
    /// The shuffle and swap coroutines clear this while tiles move and set it again after their 0.5
    /// s wait.
    /// </summary>
    public bool IsInteractable { get; set; }

    /// <summary>
    /// Cells per side; only BuildShuffledIndexes sets it.
    /// </summary>
    private int gridSize;

    private Coroutine topicWordCR;

    #endregion

    //-------------------------------------------------------------------------------------
    protected IEnumerator Start()
    {
        // The layout depends on the UI's aspect ratio, so nothing runs until the UI is ready.
        // Narrow ratios shrink the board to 80% and use one background placement. Otherwise, while
        // ads are shown, the board shrinks to 90% and the whole grid moves down, by less when the
        // UI reports the larger tablet. With a wide screen and ads removed, nothing changes.
        yield return new WaitUntil(() => UIManager.Instance.IsInitialized);

        // ipad air and ipad mini
        if (UIManager.Instance.AspectRatio < 0.55625f)
        {
            // Scaling gridWidth changes TileScale, so it affects only tiles and decorations built
            // after this point.
            gridWidth *= 0.8f;
            gridBackgroundTransform.localPosition = new Vector3(-4.77f, -5.82f, 0.55f);
            gridBackgroundTransform.localScale = new Vector3(9.55f, 9.55f, 9.55f);
        }
        else if (!SaveableSingleton<AppAdvisory.Ads.AdsManager>.Instance.AreAdsRemoved)
        {
            gridWidth *= 0.9f;

            // increase grid BG size
            if (UIManager.IsIPadPro())
            {
                gridBackgroundTransform.localPosition = new Vector3(-5.34f, -6.31f, 0.55f);
                transform.position = new Vector3(transform.position.x, -0.98f, transform.position.z);
            }
            else
            {
                gridBackgroundTransform.localPosition = new Vector3(-5.34f, -7.11f, 0.55f);
                transform.position = new Vector3(transform.position.x, -1.78f, transform.position.z);
            }
            gridBackgroundTransform.localScale = new Vector3(10.65f, 10.65f, 10.65f);
        }
    }

    //-------------------------------------------------------------------
    public Tile GetTile(int col, int row)
    {
        // Linear scan that returns the first tile at the cell, or null. During a collapse several
        // tiles can share a cell, for example row -1 in CollapseGridNew; GetTiles returns all of
        // them.
        return tiles.FirstOrDefault(t => t.Column == col && t.Row == row);
    }

    public List<Tile> GetTiles(int col, int row)
    {
        return tiles.Where(t => t.Column == col && t.Row == row).ToList();
    }

    public bool IsSlotFree(int col, int row)
    {
        // A blocked hole is never free. Cells outside the board count as unblocked, so they are
        // free whenever no tile claims them.
        if (IsTileBlocked(col, row))
            return false;
        return GetTile(col, row) == null;
    }

    //-------------------------------------------------------------------
    public int LetterCount(string letter)
    {
        // Only the first character is compared, so "AB" counts tiles showing 'A'. The comparison
        // is an exact char match.
        if (string.IsNullOrEmpty(letter))
            return 0;

        char c = letter[0];

        int count = 0;
        for (int i = 0; i < AllTiles.Count; ++i)
        {
            if (AllTiles[i].LetterChar == c)
                ++count;
        }

        return count;
    }

    //-----------------------------------------------------------------------------------
    public void BuildGrid()
    {
        // Each tile gets its current position in the tiles list, from 0 to count - 1.
        int count = 0;
        foreach (Tile tile in tiles)
        {
            tile.InitTile(count);
            ++count;
        }
    }

    //-----------------------------------------------------------------------------------
    public void ShuffleGrid()
    {
        StartCoroutine(CR_ShuffleGrid());
    }

    private IEnumerator CR_ShuffleGrid()
    {
        // Input stays blocked until 0.5 s after the last tile has been sent to its new cell.
        IsInteractable = false;

        // shuffle two lists (where to tiles go, which tiles do we have)
        WordManager.ShuffleList(gridIndexes);
        // Both lists are shuffled on their own and tile i then goes to cell i, which spreads the
        // tiles at random over the playable cells; holes are never targets because gridIndexes
        // holds only unblocked cells.
        WordManager.ShuffleList(tiles);

        // make sure tiles go below vanishing tiles - for a split second
        int j = 0;
        foreach (Tile tile in tiles)
        {
            // Each tile gets a distinct offset that grows by 0.15 in list order, so the tenth tile
            // (j = 9) gets 1.35.
            tile.UpdateSortingLayer(false, j * 0.15f);
            ++j;
        }

        // iterate the tiles by column, then row
        int i = 0;
        foreach (Tile tile in tiles)
        {
            tile.SetTilePosition(gridIndexes[i].column, gridIndexes[i].row, true);

            ++i;
            // Pauses after every tilesPerStagger tiles: 25 tiles in batches of 5 give five pauses
            // of 0.05 s, the last one after the final tile.
            if (shuffleStaggerTime > 0 && i % tilesPerStagger == 0)
            {
                yield return new WaitForSeconds(shuffleStaggerTime);
            }
        }

        // Once every tile has a target, the row-based sorting is restored.
        UpdateTileSortingLayers(true);

        // Column lists are rebuilt from each tile's new Column and Row; a column with holes gets
        // fewer entries.
        gridTiles.Clear();
        for (int col = 0; col < gridSize; ++col)
        {
            List<Tile> shuffledCol = new List<Tile>();
            foreach (Tile tile in tiles)
            {
                if (tile.Column == col)
                    shuffledCol.Add(tile);

                // fire tile explode on shuffle, once: on the first column's pass
                if (col == 0 && tile.SpecialEffect != null && tile.SpecialEffect.Type == TileType.Fire)
                {
                    tile.SpecialEffect.Apply();
                }
            }
            // Sorting by Row puts the tile with the smallest row index at position 0 of the column
            // list.
            List<Tile> sortedCol = shuffledCol.OrderBy(c => c.Row).ToList();
            gridTiles.Add(sortedCol);
        }

        yield return new WaitForSeconds(0.5f);

        IsInteractable = true;

        // Power-ups come back on and the shuffle is finished. If no word can be spelled,
        // ShuffleIfNoOptions asks PowerUpManager for another shuffle.
        GameManager.Instance.PowerUpManager.SetPowerupState(true);
        GameManager.Instance.PowerUpManager.FinishShuffle();
        ShuffleIfNoOptions();
        CheckForTopicWord();
    }

    public void ShuffleIfNoOptions()
    {
        // The check runs on PowerUpManager.CanSpellWord; when it fails, Shuffle(true) is requested
        // there.
        if (!GameManager.Instance.PowerUpManager.CanSpellWord())
        {
            GameManager.Instance.PowerUpManager.Shuffle(true);
        }
    }

    //-----------------------------------------------------------------------------------
    public void SwapTiles(Tile tile1, Tile tile2)
    {
        StartCoroutine(CR_SwapTiles(tile1, tile2));
    }

    private IEnumerator CR_SwapTiles(Tile tile1, Tile tile2)
    {
        IsInteractable = false;

        for (int i = 0; i < tiles.Count; ++i)
        {
            // Every tile is reset to offset 0, and then the two swapped tiles get distinct offsets
            // of their own so the pair stands apart from the rest while moving.
            tiles[i].UpdateSortingLayer(false, 0);
        }

        tile1.UpdateSortingLayer(false, 0.2f);
        tile2.UpdateSortingLayer(false, 0.4f);

        // Both targets are read before either tile moves, because SwapTilePosition changes Row and
        // Column; read afterwards, tile2 would be sent back to its own cell.
        Cell newTile1Pos = new Cell { row = tile2.Row, column = tile2.Column };
        Cell newTile2Pos = new Cell { row = tile1.Row, column = tile1.Column };

        tile1.SwapTilePosition(newTile1Pos.column, newTile1Pos.row);
        tile2.SwapTilePosition(newTile2Pos.column, newTile2Pos.row);

        // Same column rebuild as in the shuffle, including the one-time Apply on Fire tiles.
        gridTiles.Clear();
        for (int col = 0; col < gridSize; ++col)
        {
            List<Tile> shuffledCol = new List<Tile>();
            foreach (Tile tile in tiles)
            {
                if (tile.Column == col)
                    shuffledCol.Add(tile);

                // fire tile explode on shuffle, once: on the first column's pass
                if (col == 0 && tile.SpecialEffect != null && tile.SpecialEffect.Type == TileType.Fire)
                {
                    tile.SpecialEffect.Apply();
                }
            }
            List<Tile> sortedCol = shuffledCol.OrderBy(c => c.Row).ToList();
            gridTiles.Add(sortedCol);
        }

        yield return new WaitForSeconds(0.5f);

        IsInteractable = true;

        // FinishSwap is called after 0.5 s, but sorting is only restored a second later, so the
        // pair keeps its raised offsets until then.
        GameManager.Instance.PowerUpManager.FinishSwap();

        yield return new WaitForSeconds(1.0f);

        UpdateTileSortingLayers(true);

        ShuffleIfNoOptions();
        CheckForTopicWord();
    }

    //-----------------------------------------------------------------------------------
    public void CollapseGrid(bool isStart, bool canSpawnSpecialTiles)
    {
        // Selection is cleared and power-ups are turned off until the board has settled.
        GameManager.Instance.Game.ClearSelectedTiles();
        GameManager.Instance.PowerUpManager.SetPowerupState(false);

        // Vanished tiles are reused: they are moved and refilled, never destroyed.
        List<Tile> vanishedTiles = tiles.Where(t => t.IsVanished).ToList();

        if (!isStart)
        {
            // all vanished tiles are being shot up above the screen
            vanishedTiles.ForEach((t) =>
            {
                // Subtracting gridSize moves each vanished tile into a matching row above the
                // board and keeps their order: on a 6-cell board, row 4 becomes -2.
                t.Row -= gridSize;
            });
            // Sorts by descending row, so the tile nearest the board (for example row -1) is reset
            // before those higher up.
            vanishedTiles.Sort((a, b) => -a.Row.CompareTo(b.Row));
            for (int i = 0; i < vanishedTiles.Count; i++)
            {
                vanishedTiles[i].ResetBeforeSettle();
            }
            
            List<Tile> settledTiles = new List<Tile>();
            // The scan covers every cell from gridSize - 1 down to -gridSize, which includes the
            // band above the board. settledTiles stops a tile from being settled twice if
            // SettleTileNew moves it into a cell the scan has not reached yet.
            for (int col = gridSize - 1; col >= -gridSize; col--)  // go from left to right
            { 
                for (int row = gridSize - 1; row >= -gridSize; row--)  // go from bottom to top
                {
                    Tile tile = GetTile(col, row);
                    if (tile != null && !settledTiles.Contains(tile))
                    {
                        settledTiles.Add(tile);
                        tile.SettleTileNew();
                    }
                }
            }
        }
        // Every vanished tile gets a new letter, at start as well, when the tiles were not moved.
        vanishedTiles.ForEach((t) =>
        {
            t.UpdateTileLetter();
        });

        // Special types are only rolled for refilled tiles.
        if (canSpawnSpecialTiles)
            SpawnSpecialTiles(vanishedTiles);
        vanishedTiles.ForEach((t) =>
        {
            t.Appear();
        });

        // FinishSettle runs on every tile, not just the refilled ones.
        AllTiles.ForEach((t) =>
        {
            t.FinishSettle();
        });

        // At game start the level's double and triple word tiles are placed, and no topic hint is
        // checked.
        if (isStart)
            AddInitialBonusTiles(vanishedTiles);

        UpdateTileSortingLayers(true);

        GameManager.Instance.PowerUpManager.SetPowerupState(true);
        ShuffleIfNoOptions();
        if (!isStart)
            CheckForTopicWord();
    }

    //-----------------------------------------------------------------------------------
    public void CollapseGridNew(bool isStart, bool canSpawnSpecialTiles)
    {
        GameManager.Instance.Game.ClearSelectedTiles();
        GameManager.Instance.PowerUpManager.SetPowerupState(false);

        // Same flow as CollapseGrid, but settling repeats until it stops.
        List<Tile> vanishedTiles = tiles.Where(t => t.IsVanished).ToList();

        if (!isStart)
        {
            // all vanished tiles are being shot up above the screen
            vanishedTiles.ForEach((t) =>
            {
                // Every vanished tile is put in row -1 at once, so several tiles share each cell
                // there; this is why the scan uses GetTiles.
                t.Row = -1;
            });
            
            bool repeat = true;
            // Keeps repeating while any SettleTile call reported true in the last round, or while
            // a vanished tile is still in row -1. Each round runs three passes, and each pass
            // gives SettleTile its number j (0, 1, 2).
            while (repeat || vanishedTiles.Any(t => t.Row == -1))
            {
                repeat = false;
                for (int j = 0; j < 3; ++j)
                {
                    List<Tile> settledTiles = new List<Tile>();
                    // Same scan range as CollapseGrid, since GridTileCount returns gridSize;
                    // settledTiles starts empty on each pass.
                    for (int col = gridSize - 1; col >= -GridTileCount; col--)  // go from left to right
                    {
                        for (int row = gridSize - 1; row >= -GridTileCount; row--)  // go from bottom to top
                        {
                            // This local list hides the tiles field inside the loop.
                            List<Tile> tiles = GetTiles(col, row);
                            foreach (Tile tile in tiles)
                            {
                                if (!settledTiles.Contains(tile))
                                {
                                    settledTiles.Add(tile);
                                    if (tile.SettleTile(j))
                                        repeat = true;
                                }
                            }
                        }
                    }
                }
            }
        }
        vanishedTiles.ForEach((t) =>
        {
            t.UpdateTileLetter();
        });

        if (canSpawnSpecialTiles)
            SpawnSpecialTiles(vanishedTiles);
        vanishedTiles.ForEach((t) =>
        {
            t.Appear();
        });

        AllTiles.ForEach((t) =>
        {
            t.FinishSettle();
        });

        if (isStart)
            AddInitialBonusTiles(vanishedTiles);

        UpdateTileSortingLayers(true);

        GameManager.Instance.PowerUpManager.SetPowerupState(true);
        ShuffleIfNoOptions();
        if (!isStart)
            CheckForTopicWord();
    }

    //-----------------------------------------------------------------------------------
    public void CollapseGridOLD(bool isStart, bool canSpawnSpecialTiles)
    {
        GameManager.Instance.Game.ClearSelectedTiles();
        GameManager.Instance.PowerUpManager.SetPowerupState(false);

        // Works on the gridTiles column lists rather than on tile coordinates, so those lists must
        // already be in row order.
        List<Tile> vanishedTiles = new List<Tile>();
        List<int> vanishedIDs = new List<int>();

        // Columns are handled in random order.
        List<int> cols = new List<int>();
        for (int col = 0; col < gridSize; ++col)
            cols.Add(col);
        cols.Shuffle();
        foreach (int col in cols)
        {
            List<Tile> tiles = gridTiles[col];

            List<Tile> tilesShuffled = new List<Tile>(gridSize);

            // Vanished tiles take rows 0, 1, … counting from the top, and the remaining tiles are
            // packed from row gridSize - 1 upward.
            int spawnRow = 0;
            int lowestRow = gridSize - 1;

            List<Tile> vanished = tiles.FindAll(t => t.IsVanished);

            vanishedTiles.AddRange(vanished);
            // Reversing puts vanished tiles in the order of the rows they are about to get,
            // because the loop below walks bottom to top.
            vanished.Reverse();

            // Example with 5 rows where rows 1 and 3 vanished: i=4 stays as 4, i=3 goes to row 0,
            // i=2 goes to 3, i=1 goes to row 1, i=0 goes to 2. The two vanished tiles end on top
            // and the survivors keep their order below.
            for (int i = tiles.Count - 1; i >= 0; i--)
            {
                if (tiles[i].IsVanished)
                {
                    tiles[i].Row = spawnRow;

                    Vector3 prevPos = tiles[i].transform.position;
                    // A vanished tile is placed above the first tile in the column list,
                    // (vanished.Count - spawnRow) * 4.8 units higher; with two vanished tiles the
                    // first goes 9.6 up and the second 4.8 up.
                    prevPos.y = tiles[0].transform.position.y + (vanished.Count - spawnRow) * 4.8f;   //Spawn above
                    tiles[i].transform.position = prevPos;
                    
                    spawnRow += 1;
                }
                else
                {
                    tiles[i].Row = lowestRow;
                    lowestRow -= 1;

                    // Inserting at the front keeps the survivors in top-to-bottom order.
                    tilesShuffled.Insert(0, tiles[i]);
                }

            }

            // The vanished tiles go in front, so the new column list is ordered by the new rows.
            tilesShuffled.InsertRange(0, vanished);

            // so tiles don't all spawn in the same rows/columns
            List<Tile> shuffledTiles = new List<Tile>(tilesShuffled);
            shuffledTiles.Shuffle();

            // The column list is replaced with the reordered one.
            gridTiles[col] = tilesShuffled;

            // add the letters of the vanished tiles to a list to be shuffled
            foreach (Tile tile in vanished)
            {
                vanishedIDs.Add(tile.TileID);
            }
        }

        if (canSpawnSpecialTiles)
            SpawnSpecialTiles(vanishedTiles);

        WordManager.ShuffleList(vanishedIDs);

        // Every vanished tile from every column appears once its special type has been set.
        for (int j = 0; j < vanishedTiles.Count; ++j)
        {
            vanishedTiles[j].Appear();
        }

        if (isStart)
            AddInitialBonusTiles(vanishedTiles);

        UpdateTileSortingLayers(true);

        GameManager.Instance.PowerUpManager.SetPowerupState(true);
        ShuffleIfNoOptions();
        if (!isStart)
            CheckForTopicWord();
    }

    //-----------------------------------------------------------------------------------
    public void ShowScoreOnTile(List<Tile> selectedTiles, int score)
    {
        // The score is placed on the last selected tile, so the list must not be empty: Last
        // throws on an empty sequence.
        Tile lastTile = selectedTiles.Last();

        // A pooled object is parented to the grid, placed and scaled here, and only then activated
        // and given the score.
        GameObject wordScoreObj = MonoSingleton<PoolingManager>.Instance.GetNextInactive(wordScorePrefab);
        WordScore wordScore = wordScoreObj.GetComponent<WordScore>();
        wordScore.gameObject.transform.SetParent(transform);

        // make it spawn on the last tile
        wordScore.gameObject.transform.position = lastTile.transform.position;
        wordScore.gameObject.transform.localScale = Vector3.one;

        wordScore.gameObject.SetActive(true);
        wordScore.Init(score, 1f);
    }

    //-----------------------------------------------------------------------------------
    //!! Only called at game start
    private void AddInitialBonusTiles(List<Tile> vanishedTiles)
    {
        // Picks distinct random tiles among the refilled ones, double word first, then triple
        // word. Requests beyond the tile count are dropped: 2 DW and 1 TW with only 2 tiles give
        // two DW tiles and no TW.
        int dwSpawnCount = GameManager.Instance.CurrentLevel.DWSpawnCount;
        int twSpawnCount = GameManager.Instance.CurrentLevel.TWSpawnCount;

        List<Tile> spawnAvailableTiles = new List<Tile>(vanishedTiles);
        for (int i = 0; i < dwSpawnCount; ++i)
        {
            if (spawnAvailableTiles.Count > 0)
            {
                // The integer Random.Range excludes its upper bound, so any index in the list can
                // be chosen.
                Tile t = spawnAvailableTiles[UnityEngine.Random.Range(0, spawnAvailableTiles.Count)];
                t.UpdateTileType(TileType.DoubleWord);
                spawnAvailableTiles.Remove(t);
            }
        }

        for (int j = 0; j < twSpawnCount; ++j)
        {
            if (spawnAvailableTiles.Count > 0)
            {
                Tile t = spawnAvailableTiles[UnityEngine.Random.Range(0, spawnAvailableTiles.Count)];
                t.UpdateTileType(TileType.TripleWord);
                spawnAvailableTiles.Remove(t);
            }
        }
    }

    //-----------------------------------------------------------------------------------
    public void AddLightningTile()
    {
        // Candidates are tiles that are neither vanished nor special; with no candidates nothing
        // happens.
        List<Tile> availableTiles = new List<Tile>();
        foreach (Tile t in tiles)
        {
            if (!t.IsVanished && t.SpecialEffect == null)
                availableTiles.Add(t);
        }

        if (availableTiles.Count > 0)
        {
            Tile newLightningTile = availableTiles[UnityEngine.Random.Range(0, availableTiles.Count)];
            StartCoroutine(CR_AddLightningTile(newLightningTile));
        }
    }

    //-----------------------------------------------------------------------------------
    //! This is used to make directional bomb tiles
    public void AddBombTile(List<Tile> selectedWord)
    {
        // The last letter of the word becomes the bomb.
        Tile lastTile = selectedWord.Last();
        lastTile.UpdateTileType(TileType.Bomb);

        // With the SmallBombs power active, using it sets the streak from BombPower.BombTileSize;
        // otherwise the streak equals the word length, so a 5-letter word gives 5. Both casts
        // expect UpdateTileType to have made SpecialEffect a BombTile.
        Power power = GameManager.Instance.Game.Power;
        if (power.PowerType == PowerType.SmallBombs)
        {
            power.UsePower();
            (lastTile.SpecialEffect as BombTile).UpdateStreakLength((power as BombPower).BombTileSize);
        }
        else
        {
            (lastTile.SpecialEffect as BombTile).UpdateStreakLength(selectedWord.Count);
        }
    }

    //-----------------------------------------------------------------------------------
    public void MoveLightningTile(Tile currentLightningTile)
    {
        // The current lightning tile has a special effect, so it is never its own target; with no
        // candidates it stays lightning.
        List<Tile> availableTiles = new List<Tile>();
        foreach (Tile t in tiles)
        {
            if (!t.IsVanished && t.SpecialEffect == null)
                availableTiles.Add(t);
        }

        if (availableTiles.Count > 0)
        {
            Tile newLightningTile = availableTiles[UnityEngine.Random.Range(0, availableTiles.Count)];
            StartCoroutine(CR_MoveLightningTile(currentLightningTile, newLightningTile));
        }
    }

    private IEnumerator CR_AddLightningTile(Tile lightningTile)
    {
        // create trail
        var trail = MonoSingleton<PoolingManager>.Instance.GetNextInactive(lightningTrailPrefab);
        trail.transform.SetParent(transform);
        trail.transform.position = topicWorldTrailSpawn.position;
        trail.transform.localScale = Vector3.one;
        trail.SetActive(true);

        // Both ends are fixed when the trail starts, so a tile that moves during the flight does
        // not move the target.
        Vector3 startPos = trail.transform.position;
        Vector3 endPos = lightningTile.gameObject.transform.position;
        float t = 0;
        while (t < 1.0f)
        {
            Vector3 newPos = Vector3.Lerp(startPos, endPos, buddyTrailCurve.Evaluate(t));
            trail.transform.position = newPos;
            yield return new WaitForEndOfFrame();

            // The curve is sampled before t is advanced, so the last frame can stop short of 1;
            // the assignment after the loop snaps the trail to the target.
            t += Time.deltaTime * buddyTrailSpeed;
        }
        
        // show boom trail over grid tile
        trail.transform.position = endPos;
        yield return new WaitForSeconds(0.2f);
        // The tile only turns Lightning 0.2 s after the trail arrives, and the pooled trail is
        // deactivated one second after that.
        trail.GetComponentInChildren<Animator>().SetTrigger("TrigTrailEnd");

        // update tile letter
        lightningTile.UpdateTileType(TileType.Lightning);

        // destory boom trail object
        yield return new WaitForSeconds(1.0f);
        trail.gameObject.SetActive(false);
    }

    private IEnumerator CR_MoveLightningTile(Tile startTile, Tile endTile)
    {
        // create trail
        var trail = MonoSingleton<PoolingManager>.Instance.GetNextInactive(lightningTrailPrefab);
        trail.transform.SetParent(transform);
        trail.transform.position = startTile.gameObject.transform.position;
        trail.transform.localScale = Vector3.one;
        trail.SetActive(true);

        Vector3 startPos = trail.transform.position;
        Vector3 endPos = endTile.gameObject.transform.position;

        // The old tile turns back to Normal as soon as the trail leaves, while the new one only
        // becomes Lightning after the trail arrives and 0.2 s pass.
        startTile.UpdateTileType(TileType.Normal);

        float t = 0;
        while (t < 1.0f)
        {
            Vector3 newPos = Vector3.Lerp(startPos, endPos, buddyTrailCurve.Evaluate(t));
            trail.transform.position = newPos;
            yield return new WaitForEndOfFrame();

            t += Time.deltaTime * buddyTrailSpeed;
        }

        // show boom trail over grid tile
        trail.transform.position = endPos;
        yield return new WaitForSeconds(0.2f);
        trail.GetComponentInChildren<Animator>().SetTrigger("TrigTrailEnd");

        // update tile letter
        endTile.UpdateTileType(TileType.Lightning);

        // destory boom trail object
        yield return new WaitForSeconds(1.0f);
        trail.gameObject.SetActive(false);
    }

    //-----------------------------------------------------------------------------------
    private void SpawnSpecialTiles(List<Tile> vanishedTiles)
    {
        // Normal has a fixed weight of 1. Double and triple word chances depend on how many tiles
        // vanished, bomb, fire and ice chances on level progress, and negative chances are clamped
        // to 0.
        Level level = GameManager.Instance.CurrentLevel;
        int numVanished = vanishedTiles.Count;
        float percentageComplete = GameManager.Instance.Game.Referee.PercentageLevelComplete();

        Dictionary<TileType, float> tileChances = new Dictionary<TileType, float>
        {
            { TileType.Normal, 1f },
            { TileType.DoubleWord, Mathf.Max(0, level.GetSpawnChance(TileType.DoubleWord, numVanished)) },
            { TileType.TripleWord, Mathf.Max(0, level.GetSpawnChance(TileType.TripleWord, numVanished)) },
            { TileType.Bomb, Mathf.Max(0, level.GetSpawnChance(TileType.Bomb, percentageComplete)) },
            { TileType.Fire, Mathf.Max(0, level.GetSpawnChance(TileType.Fire, percentageComplete)) },
            { TileType.Ice, Mathf.Max(0, level.GetSpawnChance(TileType.Ice, percentageComplete)) }
        };

        // Example: weights 1, 0.5, 0, 0.25, 0.25, 0 add up to 2.
        float totalChance = 0f;
        foreach(KeyValuePair<TileType, float> entry in tileChances)
        {
            totalChance += entry.Value;
        }

        List<TileType> spawnedTiles = new List<TileType>();
        foreach (Tile tile in vanishedTiles)
        {
            // A roll in [0, total) falls into the band of the entry whose running total first
            // passes it. In the example, with entries visited in the order listed, 0.7 gives
            // Normal, 1.2 DoubleWord and 1.6 Bomb.
            float randomValue = UnityEngine.Random.Range(0, totalChance);
            float runningTotal = 0f;

            TileType tileType = TileType.Normal;
            foreach (KeyValuePair<TileType, float> entry in tileChances)
            {
                if (randomValue < runningTotal + entry.Value)
                {
                    // Check if tile is in the bottom row
                    if (entry.Key == TileType.Fire && tile.Row != 0) {
                        break;
                    }
                    // Check if this type has already been spawned
                    if (spawnedTiles.Contains(entry.Key)) {
                        break;
                    }

                    tileType = entry.Key;
                    // Normal is recorded here too, which changes nothing because a blocked roll
                    // also ends as Normal.
                    spawnedTiles.Add(entry.Key);
                    break;
                }

                runningTotal += entry.Value;
            }

            // Every refilled tile gets its type set, Normal included.
            tile.UpdateTileType(tileType);
        }
    }

    //-----------------------------------------------------------------------------------
    public void CombineBuddyTiles(Vector3 eggPos, Vector3 nestPos)
    {
        // Starts the buddy merge animation between the two positions.
        StartCoroutine(CR_CombineBuddyTiles(eggPos, nestPos));
    }

    private IEnumerator CR_CombineBuddyTiles(Vector3 tile1StartPos, Vector3 tile2StartPos)
    {
            // instantiate eggs at the start positions
            GameObject egg1GO = MonoSingleton<PoolingManager>.Instance.GetNextInactive(buddyEggPrefab);
            egg1GO.transform.SetParent(transform);
            egg1GO.transform.position = tile1StartPos;
            egg1GO.transform.localScale = Vector3.one;
            egg1GO.SetActive(true);

            GameObject egg2GO = MonoSingleton<PoolingManager>.Instance.GetNextInactive(buddyEggPrefab);
            egg2GO.transform.SetParent(transform);
            egg2GO.transform.position = tile2StartPos;
            egg2GO.transform.localScale = Vector3.one;
            egg2GO.SetActive(true);

            // move eggs towards the midpoint
            Vector3 endPos = Vector3.Lerp(tile1StartPos, tile2StartPos, 0.5f);
            float t = 0;
            while (t < 1.0f)
            {
                Vector3 egg1TempPos = Vector3.Lerp(tile1StartPos, endPos, buddyTrailCurve.Evaluate(t));
                egg1GO.transform.position = egg1TempPos;

                Vector3 egg2TempPos = Vector3.Lerp(tile2StartPos, endPos, buddyTrailCurve.Evaluate(t));
                egg2GO.transform.position = egg2TempPos;
                yield return new WaitForEndOfFrame();

                t += Time.deltaTime * buddyTrailSpeed;
            }

            // destory lizzie eggs and show hatched buddy animation
            egg1GO.SetActive(false);
            egg2GO.SetActive(false);

            GameObject combinedGO = MonoSingleton<PoolingManager>.Instance.GetNextInactive(buddyCombinePrefab);
            combinedGO.transform.SetParent(transform);
            combinedGO.transform.position = endPos;
            combinedGO.transform.localScale = Vector3.one;
            combinedGO.SetActive(true);

            yield return new WaitForSeconds(1.0f);
            combinedGO.SetActive(false);
    }

    //-----------------------------------------------------------------------------------
    private void CheckForTopicWord()
    {
        // Does nothing unless the game is running and the referee allows a hint. Inside, the hint
        // is shown only outside Hangman mode, once topic words are unlocked (tutorial step
        // complete or level past the tutorial level), when the roll beats TopicWordHintChance and
        // the word is not empty; every other path hides it. A chance of 0.3 shows a hint on about
        // 30% of checks.
        if (GameManager.Instance.IsInGame && GameManager.Instance.Game.Referee.CanShowTopicHint())
        {
            if (GameManager.Instance.CurrentLevel.Mode != LevelMode.Hangman)
            {
                bool topicWordsUnlocked = TutorialManager.Instance.TopicWordsStep == TutorialTopicWords.Complete
                    || GameManager.Instance.CurrentLevel.LevelNumber > TutorialManager.Instance.TopicsWordsLevelID;
                if (topicWordsUnlocked && UnityEngine.Random.value < GameManager.Instance.Game.TopicWordHintChance)
                {
                    string topicWord = GameManager.Instance.PowerUpManager.GetTopicWord();
                    if (!string.IsNullOrEmpty(topicWord))
                    {
                        UIManager.Instance.InGameScreen.EnableTopicWordHint(topicWord);
                        return;
                    }
                }
            }

            UIManager.Instance.InGameScreen.DisableTopicWordHint();
        }
    }

    //-----------------------------------------------------------------------------------
    private void UpdateTileSortingLayers(bool setRow, int zPos = 0)
    {
        // Passes the same row flag and integer offset to every tile.
        foreach (Tile tile in tiles)
        {
            tile.UpdateSortingLayer(setRow, zPos);
        }
    }

    //-----------------------------------------------------------------------------------
    public void BuildShuffledIndexes(int size, bool[,] tileConfiguration)
    {
        // Resets the whole board and has to come before every other grid call.
        this.tileConfiguration = tileConfiguration;
        gridSize = size;

        // Shuffles then pause once per board width of tiles.
        tilesPerStagger = gridSize;

        foreach (Transform child in transform)
        {
            // Removes every child, old tiles and decorations alike; Unity's Destroy finishes at
            // the end of the frame, not right away.
            Destroy(child.gameObject);
        }

        tiles = new List<Tile>();
        gridTiles = new List<List<Tile>>();
        gridIndexes = new List<Cell>();
        // Column outer, row inner, so each column list is built in row order.
        for (int c = 0; c < gridSize; ++c)
        {
            List<Tile> col = new List<Tile>();

            for (int r = 0; r < gridSize; ++r)
            {
                if (!IsTileBlocked(c, r))
                {
                    Cell index = new Cell { column = c, row = r };
                    gridIndexes.Add(index);

                    // New tiles are left inactive here.
                    Tile tile = Instantiate(tilePrefab).GetComponent<Tile>();
                    tile.SetTilePosition(c, r, false);
                    tile.transform.SetParent(gameObject.transform, true);
                    tile.gameObject.SetActive(false);
                    tile.gameObject.transform.localScale = new Vector3((TileScale / 2.0f) * tileScale, (TileScale / 2.0f) * tileScale, (TileScale / 2.0f) * tileScale);
                    
                    tiles.Add(tile);
                    col.Add(tile);
                }
                else
                {
                    // create decoration
                    GameObject decoration = Instantiate(GetDecoration(), transform);

                    // Decorations are placed from the board's top-right cell centre: with width
                    // 10, 5 cells and the centre at the origin that is (5,5) - (1,1) = (4,4).
                    // Column c moves left and row r moves down, so column 1, row 2 sits at (2,0).
                    Vector3 gridCenter = transform.position;
                    Vector3 topRightCorner = gridCenter + new Vector3(GridSizeUnits / 2f, GridSizeUnits / 2f, 0);
                    topRightCorner -= new Vector3(TileScale / 2.0f, TileScale / 2.0f, 0); // center to start at the middle of the tile

                    Vector3 decorationPos = topRightCorner - new Vector3(TileScale * c, TileScale * r, -transform.position.z);
                    decoration.transform.position = decorationPos;

                    decoration.transform.localScale = new Vector3((TileScale / 2.0f) * tileScale, (TileScale / 2.0f) * tileScale, (TileScale / 2.0f) * tileScale);
                    decoration.SetActive(true);
                }
            }
            gridTiles.Add(col);
        }

        // shouldn't be necessary, but the actual tile indexes are never used again, only the modified tile reference positions
        WordManager.ShuffleList(gridIndexes);
    }

    private GameObject GetDecoration()
    {
        // The list needs at least one entry, since the fallback reads its last element.
        float totalWeight = weightedDecorations.Sum(d => d.weighting);

        // Random.value can return exactly 1, which gives a roll equal to the total that fits no
        // band; the fallback then returns the last prefab.
        float randomPoint = UnityEngine.Random.value * totalWeight;
        float distribution = 0.0f;

        for (int i = 0; i < weightedDecorations.Count; ++i)
        {
            float areaLower = distribution;                                 // min for this index
            float areaUpper = distribution + weightedDecorations[i].weighting;       // max for this index

            // Weights 3 and 1 give a total of 4; a roll of 2.5 picks the first prefab and 3.2 the
            // second.
            if ((randomPoint >= areaLower) && (randomPoint < areaUpper))        // is random number in this index weighting
                return weightedDecorations[i].decorationPrefab;

            distribution += weightedDecorations[i].weighting;
        }

        return weightedDecorations[weightedDecorations.Count - 1].decorationPrefab;
    }

    //-----------------------------------------------------------------------------------
    private bool[,] tileConfiguration;

    // is the tile a permanent grid hole
    private bool IsTileBlocked(int col, int row)
    {
        // outside the grid?
        if (col >= gridSize || row >= gridSize || col < 0 || row < 0)
        {
            return false;
        }

        // A true value in the layout marks a playable cell. The layout is read as [row, gridSize -
        // 1 - col], so on a 6-cell board column 1 reads layout column 4.
        return !tileConfiguration[row, gridSize - col - 1]; // grid is flipped in config file? upside down
    }

    //-----------------------------------------------------------------------------------
    // Only for settling properly really
    private struct Cell
    {
        /// <summary>
        /// A column and row pair; gridIndexes holds one per playable cell.
        /// </summary>
        public int row;
        public int column;
    }
    //-----------------------------------------------------------------------------------
}
