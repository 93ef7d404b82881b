/*
 * Owns the grid of a tile-matching board and every object placed on it: background tiles, pieces,
 * solid walls, breakable walls and leaves, each kept in its own MAX_ROWS by MAX_COLS array indexed
 * [row, column]. AssignLayout drives setup in a fixed order: old objects go back to their pools,
 * pools are reloaded if the level's sets changed, tiles are built and scaled to the screen,
 * controllers are prepared, candies and then extras are placed, and bottom cells are recorded.
 * Every object comes from SuperPool instances that Hajimete creates, so Hajimete must run before
 * the first layout. During play other controllers call the match search, collapse, steal and
 * electrical-wall routines and many cell queries. All targeting queries share one result list, and
 * each call overwrites it.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Grid coordinates are [row, column] with row 0 at the bottom: tiles start at y = row *
/// CELL_HEIGHT, "down" means row - 1, and falling pieces move toward lower rows. Each cell can hold
/// one tile, one piece, one solid wall, one breakable wall and one leaf, each layer in its own
/// array. The arrays are sized MAX_ROWS by MAX_COLS, but only the first layout.Rows by layout.Cols
/// cells are used.
/// </summary>
public class SessionBoard : MonoBehaviour
{
    // Max number of rows
    public static readonly int MAX_ROWS = 30;
    // Max number of columns
    public static readonly int MAX_COLS = 30;
    // Cell width
    public static readonly float CELL_WIDTH = 1f;
    // Cell height
    public static readonly float CELL_HEIGHT = 1f;
    // Max screen width
    private readonly float MAX_SCREEN_WIDTH = 15.5f;
    // Max screen height
    private readonly float MAX_SCREEN_HEIGHT = 8f;
    // Center of dashboard X
    public readonly float CENTER_OFFSET_X = -0.4f;
    // Center of dashboard Y
    public readonly float CENTER_OFFSET_Y = -0.3f;

    // Total number of regular candy types (basic candies). Do not include specials
    public static readonly int SHAPES_TYPE_COUNT = 5;

    // The sets of candy available
    public CandySet[] candySets;

    // The sets of background tiles available
    public BackgroundSet[] bkSets;

    // The sets of extra tiles available
    public ExtraSet[] extraSets;

    // The layout for the level
    public BoardLayout layout;

    public int Rows => layout.Rows;
    public int Columns => layout.Cols;

    // Places where the player can put its mouse
    public CellHover cellHover;

    // Controller to select two candies
    public CellSelector cellSelector;

    // Controller to exchange candies
    public Swapper swapper;

    // Controller to find matches and destroy them. Also special creation
    public BoardAnalyzer analyzer;

    // Controller to fill the empty space with gems
    public BoardFiller filler;

    // Controller to take out bonus goodies
    public CandyOut candyOut;

    // Controller to find possible matches on the board and display it. 
    public PotentialMatches potentialMatches;

    public PotentialMatchesHL potentialMatchesHL;

    // Controller to find neighbor matches on the board and display the neighbor matches
    public NeighborMatches neighborMatches;

    // Arrea of switched (and non-switched) shapes relative to last swap 
    public SwapArea swapArea;

    // Controller of power ups inside dashboard area (active power ups, every used goes away from there)
    public PowerUps powerUps;

    // Controller of power ups inside the board waiting to be collected
    public PowerUpsInBoard powerUpsInBoard;

    // Dashboard of power ups (current number of available PUs)
    public PowerDashboard powerUpsDashboard;

    // Decoration object of the sesssion board
    public DecoExt decoExt;

    // Callbacks to be invoked when some session event occurs
    public SessionCallbacks callbacks;

    public CandyStripe stripes;

    // Manager of goals to conquer in this level
    public SessionGoalManager goals;

    // Master object of the tutorial stuffs
    public Tutorial tutorial;

    /// <summary>
    /// Target of GetBossAsTarget and GetBattleShooterTarget. CountBattleTurn advances it once per
    /// call, without the match count that the player receives.
    /// </summary>
    public SessionBoss boss;

    /// <summary>
    /// Returned by GetPlayerAsTarget, and given the match count of each battle turn by
    /// CountBattleTurn.
    /// </summary>
    public SessionPlayer player;

    /// <summary>
    /// Each entry is built with the other controllers and is reachable by index through
    /// GetBattleAux. An entry counts battle turns only while IsActivated reports true.
    /// </summary>
    public BattleAux[] battleAuxs;

    // Handler of borders (top and bottom)
    public SessionCellBorders borders;

    // Handler of tube visual effect (top side only)
    public SessionTubeBorders tubeBorders;

    // Place for sound effects
    public SFX1 sfx1;

    // Level picker update
    public LevelPicker levelPicker;

    // General-hub of sound (SFX and BGM)
    public SessionsAudioManager sound;

    /// <summary>
    /// Only the first entry is used. It becomes the hover message of every battle shooter that
    /// FillExtras places, and only when it exists and is not null.
    /// </summary>
    public GameObject[] hints;

    /// <summary>
    /// lineHL draws the connecting line and elementHL marks the destination cell for
    /// HighlightWithLine. CancelHighlightWithLine switches both off together.
    /// </summary>
    public LineHL lineHL;
    public ElementHL elementHL;

    /// <summary>
    /// Both helpers are built last in AssignLayout, after pieces, extras and bottom cells exist.
    /// </summary>
    public ContextHelper contextHelper;

    public StarDisplay starDisplay;

    // Used to check for changing the set of candies available
    private int CurrentCandySet;

    // Used to check for changing the set of backgrounds available
    private int CurrentBackgroundSet;
    
    /// <summary>
    /// Like the candy and background set indexes, this is set to -1 by PoolsHajimete, which forces
    /// BuildLayout to load the extra pools on the first build.
    /// </summary>
    private int CurrentExtraSet;

    /// <summary>
    /// Cached from layout.columnChange in BuildLayout and read through IsColumnChangeAllowed. It
    /// gates the sideways slides in CollapseCandyOriginal.
    /// </summary>
    private bool ColumnChangeAllowed;
    
    // The pools referring to background tiles, grouped by their entry
    private Dictionary<BackgroundSet.Entry, GameObject> backgroundPools;

    // The pools referring to tiles (candy), grouped by their type
    private GameObject[] tilePools;
    
    /// <summary>
    /// One SuperPool per ShapeType value, created in PoolsHajimete. CreateExtra and
    /// CreateWallObject index it by ExtraSet.Entry, while CreateCannonBall and CreateBattleBullet
    /// index it by the ShapeType value directly.
    /// </summary>
    private GameObject[] extraPools;

    /// <summary>
    /// FillExtras gives this charge to absorbers, inverse absorbers, cannons, first-kind globe fish
    /// and battle shooters. The second and third globe fish kinds start at zero instead.
    /// </summary>
    public readonly float DEFAULT_START_CHARGE;

    // The index operator being overwritten in order to return the game object (candy) selected.
    public GameObject this[int row, int column]
    {
        // Reads the shapes layer with no layout range check. Indices outside 0..29 throw from the
        // array access, and an empty cell yields null.
        get
        {
            try
            {
                return shapes[row, column]; 
            }
            catch(Exception e) { throw e; }
        }
        // Stores the reference only. A piece already in the cell is not returned to its pool, and
        // the new piece's Row and Column are not updated, so callers such as
        // InstantiateAndPlaceNewCandy call Shape.Assign themselves.
        set
        {
            shapes[row, column] = value;
        }
    }

    /// <summary>
    /// Holds one tile per cell inside the layout, hidden cells included. Cells outside layout.Rows
    /// and layout.Cols stay null, which is what CreateExtra, CreateLeaf and the stripe loop in
    /// BuildLayout test for.
    /// </summary>
    private readonly GameObject[,] backgrounds = new GameObject[MAX_ROWS, MAX_COLS];
    /// <summary>
    /// Pieces are candies, extras and the star; a null entry is a free cell.
    /// </summary>
    private readonly GameObject[,] shapes = new GameObject[MAX_ROWS, MAX_COLS];
    /// <summary>
    /// A wall object is stored only on the cell whose Up or Right side it covers. CreateWall turns
    /// a Down request into Up on the cell below, and a Left request into Right on the cell to the
    /// left.
    /// </summary>
    private readonly GameObject[,] walls = new GameObject[MAX_ROWS, MAX_COLS];
    private readonly GameObject[,] wallsBreak = new GameObject[MAX_ROWS, MAX_COLS];
    /// <summary>
    /// A leaf covers a cell without replacing its piece. While the leaf is present, the covered
    /// piece is set fixed.
    /// </summary>
    private readonly GameObject[,] leaves = new GameObject[MAX_ROWS, MAX_COLS];

    /// <summary>
    /// Records which cells the layout or SetInvisible hid. Only CenterOnScreen's extreme searches
    /// read it; visibility queries read BackgroundTile.Visible instead.
    /// </summary>
    private readonly bool[,] hidden = new bool[MAX_ROWS, MAX_COLS];
    /// <summary>
    /// Set by SetLocked. CreateExtra, CreateLeaf and InstantiateAndPlaceNewCandy clear it. Locked
    /// pieces are neither matchable nor traversable.
    /// </summary>
    private readonly bool[,] locked = new bool[MAX_ROWS, MAX_COLS];

    private readonly Color COLOR_EDITOR_INVISIBLE_CELL = new Color(1f, 1f, 1f, 0.3f);

    /// <summary>
    /// For each column, holds the lowest cell that had a visible piece right after the first fill.
    /// InitializeBottomCells builds it once per layout.
    /// </summary>
    private readonly List<ValueTuple<int, int>> bottomCells = new List<ValueTuple<int, int>>();

    /// <summary>
    /// Electrical segments copied from the layout as (startRow, startCol, endRow, endCol). A
    /// segment whose start and end rows are equal is walked along the row; any other segment is
    /// walked along startCol.
    /// </summary>
    private readonly List<ValueTuple<int, int, int, int>> wallElectrical = new List<ValueTuple<int, int, int, int>>();
    /// <summary>
    /// The cells that are electrified now.
    /// </summary>
    private readonly List<ValueTuple<int, int>> cellsInWallElectrical = new List<ValueTuple<int, int>>();
    /// <summary>
    /// Holds the cells from the previous FindCellsInWallElectrical pass. After a pass, it holds
    /// only the cells that lost their electrical tile and need the default tile back.
    /// </summary>
    private readonly List<ValueTuple<int, int>> cellsInWallElectricalBuffer = new List<ValueTuple<int, int>>();

    // Nullify all shapes
    public void NullifyAll()
    {
        // Sweeps the full array bounds rather than the layout size, and only drops references.
        // Objects still in the scene become untracked unless ClearLayout has returned them to
        // their pools first.
        for (int i = 0; i < MAX_ROWS; i++)
        {
            for (int j = 0; j < MAX_COLS; j++)
            {
                backgrounds[i, j] = null;
                shapes[i, j] = null;
                walls[i, j] = null;
                wallsBreak[i, j] = null;
                leaves[i, j] = null;
                hidden[i, j] = false;
                locked[i, j] = false;
            }
        }
    }

    /// <summary>
    /// Scratch permutation of 0..SHAPES_TYPE_COUNT-1. FillCandies reorders it for every cell to
    /// choose the candidate candy types.
    /// </summary>
    private readonly int[] candyIndexes = new int[SHAPES_TYPE_COUNT];
    /// <summary>
    /// BeginRefill saves filler.IsNewCandyAllowed here, and EndRefill restores it.
    /// </summary>
    bool FillerOldAllowedValue = true;

    // Assign layout to the board and build the game logic on top of that
    public void AssignLayout(BoardLayout layout)
    {
        // The order of the steps below matters. ClearLayout returns the old objects before
        // BuildLayout may clear and reload the pools they came from.
        this.layout = layout;

        ClearLayout();
        BuildLayout();
        // Must run before Fill, because every piece copies the scaled position and scale of its
        // tile.
        CenterOnScreen();
        BuildControllers();
        
        // Request the creation of new candies, obstacles and initial background
        Fill();

        analyzer.RecreateBuffers();

        // Runs after Fill because it skips empty cells and records only cells that already hold a
        // piece.
        InitializeBottomCells();

        // The goal manager, tutorial, context helper and star display are built once pieces,
        // extras and bottom cells exist.
        goals.BuildLayout();

        tutorial.BuildLayout();

        contextHelper.BuildLayout();

        starDisplay.BuildLayout();
    }

    /// <summary>
    /// For each column, scans upward from row 0 and records the first cell that holds a piece and
    /// is visible; empty cells are skipped. A column with no such cell adds nothing. Example: a
    /// column with an empty hidden row 0 and a candy at row 1 records (1, j).
    /// </summary>
    private void InitializeBottomCells()
    {
        bottomCells.Clear();

        for (int j = 0; j < layout.Cols; j++)
        {
            for (int i = 0; i < layout.Rows; i++)
            {
                if (this[i, j] == null)
                {
                    continue;
                }

                if (IsVisibleCell(i, j))
                {
                    // Store this as bottom cell
                    bottomCells.Add((i, j));
                    // Stopping at the first hit means each column contributes at most one cell.
                    break;
                }
            }
        }
    }

    // Build controllers
    private void BuildControllers()
    {
        cellHover.BuildLayout();
        cellSelector.BuildLayout();
        swapper.gameObject.SetActive(true);
        swapper.BuildLayout();
        analyzer.BuildLayout();
        filler.BuildLayout();
        candyOut.BuildLayout();
        potentialMatches.BuildLayout();
        potentialMatchesHL.BuildLayout();
        neighborMatches.BuildLayout();
        swapArea.BuildLayout();
        powerUps.BuildLayout();
        powerUpsInBoard.BuildLayout();
        powerUpsDashboard.BuildLayout();
        decoExt.BuildLayout();
        callbacks.BuildLayout();
        stripes.BuildLayout();
        sound.BuildLayout();
        boss.BuildLayout();
        player.BuildLayout();
        foreach (BattleAux baux in battleAuxs)
        {
            baux.BuildLayout();
        }
        borders.BuildLayout();
        tubeBorders.BuildLayout();
        sfx1.BuildLayout();
        levelPicker.BuildLayout();
        lineHL.BuildLayout();
        elementHL.BuildLayout();

        // Forgets any line highlight from the previous layout, so HighlightWithLine does not treat
        // the first hovered cell as already highlighted.
        LastHLWithLineRow = LastHLWithLineCol = -1;
    }

    // Clear all the board
    public void ClearLayout()
    {
        // Return all objects to their respective super pools
        for (int i = 0; i < MAX_ROWS; i++)
        {
            for (int j = 0; j < MAX_COLS; j++)
            {
                // Every layer is swept over the full MAX_ROWS by MAX_COLS range, so objects left
                // by a larger previous board are returned too.
                if (backgrounds[i, j] != null)
                {
                    backgrounds[i, j].ReturnToSuperPool();
                }

                if (shapes[i, j] != null)
                {
                    shapes[i, j].ReturnToSuperPool();
                }

                if (walls[i, j] != null)
                {
                    walls[i, j].ReturnToSuperPool();
                }

                if (wallsBreak[i, j] != null)
                {
                    wallsBreak[i, j].ReturnToSuperPool();
                }
                if (leaves[i, j] != null)
                {
                    leaves[i, j].ReturnToSuperPool();
                }
            }
        }

        // References are nulled only after the objects have been returned. NullifyAll on its own
        // would leave them in the scene.
        NullifyAll();
    }

    // Initialize a game object background (encapsulated to useful routine)
    private void InitializeBackgroundObject(GameObject bkTile, int row, int col)
    {
        // Tag this object
        if (bkTile.GetComponent<ShapeReturnedToPool>() == null)
        {
            // The marker component is added once and stays on the pooled object across reuses.
            bkTile.AddComponent<ShapeReturnedToPool>();
        }

        // Sets the raw grid position at unit scale. CenterOnScreen or SetBackground later moves
        // and scales the tile.
        bkTile.transform.position = new Vector3(col * CELL_WIDTH, row * CELL_HEIGHT);
        bkTile.transform.SetParent(gameObject.transform);

        // Pooled tiles keep the state of their last use, so visibility, walls, wall breaks and the
        // star flag are reset here. SetBackground copies walls back onto a replacement tile
        // afterwards.
        bkTile.GetComponent<BackgroundTile>().Row = row;
        bkTile.GetComponent<BackgroundTile>().Column = col;
        bkTile.GetComponent<BackgroundTile>().Visible = true;
        bkTile.GetComponent<BackgroundTile>().Wall = WallType.None;
        bkTile.GetComponent<BackgroundTile>().WallBreak = WallType.None;
        bkTile.GetComponent<BackgroundTile>().Star = StarType.None;
        bkTile.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
        bkTile.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.BACKGROUND_TILE;
        bkTile.GetComponent<SpriteRenderer>().enabled = true;

        if (bkTile.GetComponent<AttachedParticles>() != null)
        {
            bkTile.GetComponent<AttachedParticles>().Hajimete(SortingOrders.BACKGROUND_TILE);
        }

        if (bkTile.GetComponent<AttachedRenderers>() != null)
        {
            // Attached renderers take descending orders starting at BACKGROUND_TILE, and the
            // tile's own renderer takes the next lower one. With two attached renderers, they get
            // BACKGROUND_TILE and BACKGROUND_TILE - 1, and the tile gets BACKGROUND_TILE - 2.
            int i = SortingOrders.BACKGROUND_TILE;

            foreach (SpriteRenderer shader in bkTile.GetComponent<AttachedRenderers>().renderers)
            {
                shader.sortingOrder = i;
                i--;
            }

            bkTile.GetComponent<SpriteRenderer>().sortingOrder = i;
        }

        if (bkTile.GetComponent<HideParticlesOnRemove>() != null)
        {
            // Linked objects are switched back on because a reused tile may come back with them
            // inactive.
            foreach (GameObject go in bkTile.GetComponent<HideParticlesOnRemove>().linked)
            {
                go.SetActive(true);
            }
        }
    }

    // Build the whole board for play, and not for editing
    public void BuildLayout()
    {
        // Builds only the tiles and tile-level data; pieces and extras come later in Fill. Pools
        // are reloaded only when a set index changes. Each later layout list swaps the tile of its
        // cells, so a cell named by two lists keeps the tile of the later list; for example, a
        // cell in Tintable and then Stripe ends with a stripe tile.
        int rows = layout.Rows;
        int cols = layout.Cols;

        ColumnChangeAllowed = layout.columnChange == BoardLayout.ColumnChange.ALLOWED;

        // If it is the first time building or the background set has changed..
        if (CurrentBackgroundSet == -1 || CurrentBackgroundSet != layout.BackgroundSet)
        {
            // Then update background pools for each entry
            foreach (KeyValuePair<BackgroundSet.Entry, GameObject> pair in backgroundPools)
            {
                // The pool is cleared before SetPrefab so tiles of the old set are not handed out
                // again. The dictionary key, cast to int, selects the matching prefab in the set's
                // tiles array.
                SuperPool pool = pair.Value.GetComponent<SuperPool>();
                pool.Clear();
                pool.SetPrefab(bkSets[layout.BackgroundSet].tiles[((int)pair.Key)]);
            }

            CurrentBackgroundSet = layout.BackgroundSet;
        }

        // If it is the first time building or the candy set has changed...
        if (CurrentCandySet == -1 || CurrentCandySet != layout.TileSet)
        {
            // Then update candy pools for each candy type
            for (int i = 0; i < SHAPES_TYPE_COUNT; i++)
            {
                // The five candy pools map to prefabs 0 to 4 of the chosen set, so the set needs
                // at least SHAPES_TYPE_COUNT prefabs.
                SuperPool pool =  tilePools[i].GetComponent<SuperPool>();
                pool.Clear();
                pool.SetPrefab(candySets[layout.TileSet].CandyPrefabs[i]);
            }

            CurrentCandySet = layout.TileSet;
        }

        if(CurrentExtraSet == -1 || CurrentExtraSet != layout.ExtraSet)
        {
            for(int i = 0; i < (int)ExtraSet.Entry.Size; ++i)
            {
                SuperPool pool = extraPools[i].GetComponent<SuperPool>();
                pool.Clear();
                pool.SetPrefab(extraSets[layout.ExtraSet].tiles[i]);
            }

            CurrentExtraSet = layout.ExtraSet;
        }

        // Backgrounds
        SuperPool tileBackgroundPool =  backgroundPools[BackgroundSet.Entry.TILE_BACKGROUND].GetComponent<SuperPool>();
        // Every cell of the layout, hidden or not, first receives a default tile. The special
        // tiles below replace it and return the default tile to its pool.
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
                GameObject bkTile = tileBackgroundPool.GetObject();
                    
                InitializeBackgroundObject(bkTile, i, j);

                backgrounds[i, j] = bkTile;
            }
        }

        if (layout.EggTarget != null)
        {
            SuperPool eggBackgroundPool = backgroundPools[BackgroundSet.Entry.EGG_TARGET].GetComponent<SuperPool>();
            foreach ((int i, int j) in layout.EggTarget)
            {
                // Listed cells must lie inside the layout. Only the stripe list tests for a
                // missing tile; these lists dereference the tile directly.
                backgrounds[i, j].ReturnToSuperPool();

                GameObject bkTile = eggBackgroundPool.GetObject();
                
                InitializeBackgroundObject(bkTile, i, j);

                backgrounds[i, j] = bkTile;
            }
        }

        if (layout.Tintable != null)
        {
            SuperPool tintableBackgroundPool = backgroundPools[BackgroundSet.Entry.TINTABLE].GetComponent<SuperPool>();
            foreach ((int i, int j) in layout.Tintable)
            {
                backgrounds[i, j].ReturnToSuperPool();

                GameObject bkTile = tintableBackgroundPool.GetObject();
                
                InitializeBackgroundObject(bkTile, i, j);

                backgrounds[i, j] = bkTile;
            }
        }

        // Hide specific cells
        if (layout.Hidden != null)
        {
            foreach ((int i, int j) in layout.Hidden)
            {
                // Hiding applies to whatever tile the cell has at this point. A later list that
                // replaces the tile runs InitializeBackgroundObject, which makes the tile visible
                // again while hidden[i, j] stays true.
                hidden[i, j] = true;
                backgrounds[i, j].GetComponent<BackgroundTile>().Visible = false;
                backgrounds[i, j].GetComponent<SpriteRenderer>().enabled = false;
            }
        }

        if (layout.ForbidFishPath != null)
        {
            SuperPool forbidFishPathBackgroundPool = backgroundPools[BackgroundSet.Entry.FORBID_FISHPATH_BACKGROUND].GetComponent<SuperPool>();
            foreach ((int i, int j) in layout.ForbidFishPath)
            {
                backgrounds[i, j].ReturnToSuperPool();

                GameObject bkTile = forbidFishPathBackgroundPool.GetObject();
                
                InitializeBackgroundObject(bkTile, i, j);

                backgrounds[i, j] = bkTile;
            }
        }

        // The segments are copied so the electrical pass can later run from the board alone.
        // FillExtras empties this list again when the layout has no segments.
        wallElectrical.Clear();
        foreach ((int startRow, int startCol, int endRow, int endCol) in layout.WallElectrical)
        {
            wallElectrical.Add((startRow, startCol, endRow, endCol));
        }

        if (layout.Stripe != null)
        {
            SuperPool stripeBackgroundPool = backgroundPools[BackgroundSet.Entry.STRIPE].GetComponent<SuperPool>();
            SuperPool stripeSourceBackgroundPool = backgroundPools[BackgroundSet.Entry.STRIPE_SOURCE].GetComponent<SuperPool>();
            foreach ((int i, int j) in layout.Stripe)
            {
                // Cells inside the arrays but outside this layout have null tiles after
                // ClearLayout, so such a cell is skipped with a warning instead of failing.
                if(backgrounds[i, j] == null)
                {
                    Debug.LogWarning($"There a stripe cell on an nonexistent cell: {i}, {j}. Perhaps you created the stripe on a larger board and are trying to reduce the size of the board, leaving the stripe cell out-of-bounds?");
                    continue;
                }

                backgrounds[i, j].ReturnToSuperPool();

                // Cells also listed in StripeSource get the source tile; the others get the plain
                // stripe tile.
                GameObject bkTile = !layout.StripeSource.Contains((i, j)) ?
                        stripeBackgroundPool.GetObject() :
                        stripeSourceBackgroundPool.GetObject();
                
                InitializeBackgroundObject(bkTile, i, j);

                backgrounds[i, j] = bkTile;
            }
        }

        if (layout.TeleportSource != null)
        {
            SuperPool teleportSourceBackgroundPool = backgroundPools[BackgroundSet.Entry.TELEPORT_SOURCE].GetComponent<SuperPool>();
            foreach ((int i, int j) in layout.TeleportSource)
            {
                backgrounds[i, j].ReturnToSuperPool();

                GameObject bkTile = teleportSourceBackgroundPool.GetObject();
                
                InitializeBackgroundObject(bkTile, i, j);

                backgrounds[i, j] = bkTile;
            }
        }

        if (layout.TeleportDestination != null)
        {
            SuperPool teleportDestinationBackgroundPool = backgroundPools[BackgroundSet.Entry.TELEPORT_DESTINATION].GetComponent<SuperPool>();
            foreach ((int i, int j) in layout.TeleportDestination)
            {
                backgrounds[i, j].ReturnToSuperPool();

                GameObject bkTile = teleportDestinationBackgroundPool.GetObject();
                
                InitializeBackgroundObject(bkTile, i, j);

                backgrounds[i, j] = bkTile;
            }
        }

        if (layout.TeleportLink != null)
        {
            foreach ((int i, int j, int pairI, int pairJ) in layout.TeleportLink)
            {
                // Only the partner cell is range-checked. The link stores the partner's tile
                // object itself, so a later list that replaced either tile would leave the link
                // pointing at a pooled tile.
                if(IsCellInRange(pairI, pairJ))
                {
                    backgrounds[i, j].GetComponent<GOLink>().link = backgrounds[pairI, pairJ];
                }
            }
        }

        if (layout.ButtonBasic != null)
        {
            SuperPool buttonBasicBackgroundPool = backgroundPools[BackgroundSet.Entry.BUTTON_BASIC].GetComponent<SuperPool>();
            foreach ((int i, int j, int index) in layout.ButtonBasic)
            {
                backgrounds[i, j].ReturnToSuperPool();

                GameObject bkTile = buttonBasicBackgroundPool.GetObject();
                
                InitializeBackgroundObject(bkTile, i, j);

                backgrounds[i, j] = bkTile;


                // The layout's integer becomes the button action. Pooled tiles keep their callback
                // list, so the list is cleared before the single button callback is added.
                bkTile.GetComponent<SessionButton>().action = (SessionButton.Action)index;
                bkTile.GetComponent<CallbackInvoker>().Callback.Clear();
                bkTile.GetComponent<CallbackInvoker>().Callback.Add(new SessionCallbacks.SessionCallbackType(callbacks.ButtonActionCallback));
            }
        }

        if (layout.ButtonDormant != null)
        {
            SuperPool buttonDormantBackgroundPool = backgroundPools[BackgroundSet.Entry.BUTTON_DORMANT].GetComponent<SuperPool>();
            foreach ((int i, int j, int index) in layout.ButtonDormant)
            {
                backgrounds[i, j].ReturnToSuperPool();

                GameObject bkTile = buttonDormantBackgroundPool.GetObject();
                
                InitializeBackgroundObject(bkTile, i, j);

                backgrounds[i, j] = bkTile;


                bkTile.GetComponent<SessionButton>().action = (SessionButton.Action)index;
                bkTile.GetComponent<CallbackInvoker>().Callback.Clear();
                bkTile.GetComponent<CallbackInvoker>().Callback.Add(new SessionCallbacks.SessionCallbackType(callbacks.ButtonDormantActionCallback));
                // GoAwake receives the sprite of the first tile prefab in the active background
                // set.
                bkTile.GetComponent<ButtonDormant>().GoAwake(GetBackgroundSet().tiles[0].GetComponent<SpriteRenderer>().sprite);
            }
        }

        if (layout.RoyalPath != null)
        {
            SuperPool royalPathBackgroundPool = backgroundPools[BackgroundSet.Entry.ROYAL_PATH].GetComponent<SuperPool>();
            foreach ((int i, int j) in layout.RoyalPath)
            {
                backgrounds[i, j].ReturnToSuperPool();

                GameObject bkTile = royalPathBackgroundPool.GetObject();
                
                InitializeBackgroundObject(bkTile, i, j);

                backgrounds[i, j] = bkTile;
            }
        }

        if (layout.RoyalAttractor != null)
        {
            SuperPool royalAttractorBackgroundPool = backgroundPools[BackgroundSet.Entry.ROYAL_ATTRACTOR].GetComponent<SuperPool>();
            foreach ((int i, int j) in layout.RoyalAttractor)
            {
                backgrounds[i, j].ReturnToSuperPool();

                GameObject bkTile = royalAttractorBackgroundPool.GetObject();
                
                InitializeBackgroundObject(bkTile, i, j);

                backgrounds[i, j] = bkTile;
            }
        }

        if (layout.RoyalTurnipTarget != null)
        {
            SuperPool royalTurnipTargetBackgroundPool = backgroundPools[BackgroundSet.Entry.ROYAL_TURNIP_TARGET].GetComponent<SuperPool>();
            foreach ((int i, int j) in layout.RoyalTurnipTarget)
            {
                backgrounds[i, j].ReturnToSuperPool();

                GameObject bkTile = royalTurnipTargetBackgroundPool.GetObject();
                
                InitializeBackgroundObject(bkTile, i, j);

                backgrounds[i, j] = bkTile;
            }
        }
    }

    /// <summary>
    /// A Normal star becomes a piece: the cell's current piece is returned to its pool, a fixed
    /// Star extra takes its place, and the tile's star flag is cleared so the star lives only in
    /// the piece. Any other star type only sets the tile's flag and leaves the piece alone.
    /// </summary>
    public void SetStar(int row, int col, StarType type, StarOpenSide.OpenSide openSide)
    {
        if (type == StarType.Normal)
        {
            GameObject shape = shapes[row, col];
            if (shape != null)
            {
                shape.ReturnToSuperPool();
                shapes[row, col] = null;
            }

            GameObject starObj = CreateExtra(row, col, ShapeType.Star);
            SetFixed(row, col, true);
            shapes[row, col] = starObj;
            GetBackground(row, col).GetComponent<BackgroundTile>().Star = StarType.None;
            starObj.GetComponent<StarOpenSide>().SetOpenSide(openSide);

            // The first attached renderer is raised one order above its old value, and the
            // particles take the old value, so the star image draws over its particles.
            int layer = starObj.GetComponent<AttachedRenderers>().renderers[0].GetComponent<Renderer>().sortingOrder;
            starObj.GetComponent<AttachedRenderers>().renderers[0].GetComponent<Renderer>().sortingOrder = layer + 1;
            starObj.GetComponent<StarAttachedParticles>().SetSortingOrder(layer);

            // Under a leaf, the star must stay fixed after the leaf goes, and its particles stay
            // off until RemoveLeaf switches them back on.
            if (IsLeaf(row, col))
            {
                leaves[row, col].GetComponent<Leaf>().RestoreFixedOfCoveredObject = true;
                starObj.GetComponent<StarAttachedParticles>().Deactivate();
            }
        }
        else
        {
            backgrounds[row, col].GetComponent<BackgroundTile>().Star = type;
        }
    }

    // Make a background with cover visible
    public void SetVisible(int row, int col)
    {
        // The flag and the old tile are updated first. SetDefaultBackground then swaps in a fresh
        // default tile, which InitializeBackgroundObject makes visible and white, returns the old
        // tile and carries its wall flags over.
        hidden[row, col] = false;
        backgrounds[row, col].GetComponent<BackgroundTile>().Visible = true;
        backgrounds[row, col].GetComponent<SpriteRenderer>().color = Color.white;
        SetDefaultBackground(row, col, true);

    }

    // Make a background with cover invisible
    public void SetInvisible(int row, int col)
    {
        // Only the renderer is switched off; the tile, its walls and any piece stay in place. The
        // tile's Visible flag makes IsVisibleCell, and every check built on it, treat the cell as
        // absent.
        hidden[row, col] = true;
        backgrounds[row, col].GetComponent<BackgroundTile>().Visible = false;
        backgrounds[row, col].GetComponent<SpriteRenderer>().enabled = false;
    }

    // Get current background set as reference (used in the editor)
    public BackgroundSet GetBackgroundSet()
    {
        // CurrentBackgroundSet is -1 until the first BuildLayout, so calling this earlier fails on
        // the array index.
        return bkSets[CurrentBackgroundSet];
    }

    public int GetBackgroundSetIndex()
    {
        return CurrentBackgroundSet;
    }

    // Get background from cell
    public GameObject GetBackground(int row, int col)
    {
        return backgrounds[row, col];
    }

    public void SetDefaultBackground(int row, int col, bool removeOldBackground)
    {
        // Restores the plain tile, as SetVisible and the electrical restore do when a cell loses
        // its special tile.
        SetBackground(row, col, BackgroundSet.Entry.TILE_BACKGROUND, removeOldBackground);
    }

    public void SetBackground(int row, int col, BackgroundSet.Entry backgroundEntry, bool removeOldBackground = true)
    {
        // Check how things were before
        GameObject oldBackground = backgrounds[row, col];

        // Wall flags are read before the swap because InitializeBackgroundObject resets them on
        // the new tile.
        WallType wall = oldBackground.GetComponent<BackgroundTile>().Wall;
        WallType wallBreak = oldBackground.GetComponent<BackgroundTile>().WallBreak;

        // Get the new background
        GameObject newBackground = backgroundPools[backgroundEntry].GetComponent<SuperPool>().GetObject();

        InitializeBackgroundObject(newBackground, row, col);

        // Set position and scale to match the old
        newBackground.transform.position = oldBackground.transform.position;
        // Position and scale are taken from the old tile because InitializeBackgroundObject placed
        // the new one at unscaled grid coordinates, outside the CenterOnScreen layout.
        newBackground.transform.localScale = oldBackground.transform.localScale;

        // Update in internal array
        backgrounds[row, col] = newBackground;

        // Destroy old background if needed
        if (removeOldBackground)
        {
            // With removeOldBackground false, the old tile stays in the scene but the board no
            // longer tracks it.
            oldBackground.ReturnToSuperPool();
        }

        // Copy walls
        if (wall != WallType.None)
        {
            // Only the flags are copied; the wall objects in walls and wallsBreak are untouched.
            // When a cell has both a solid and a breakable wall flag, only the solid one is
            // carried over.
            newBackground.GetComponent<BackgroundTile>().Wall = wall;
        }
        else if (wallBreak != WallType.None)
        {
            newBackground.GetComponent<BackgroundTile>().WallBreak = wallBreak;
        }
    }    

    // Get current cell scale
    public Vector3 GetCellScale()
    {
        // All tiles share one scale after CenterOnScreen. Cell [0, 0], which is built even when
        // hidden, therefore stands for every cell.
        return backgrounds[0, 0].transform.localScale;
    }

    // Utility function to get the offset for the center it on screen
    private void GetVisibleRowsAtExtremes(out int min, out int max)
    {
        // Scans rows from 0 upward. For each row with a cell that is not hidden, startRow takes
        // that row, while endRow keeps the first such row; the inner break only leaves the column
        // loop. Outputs are min = lowest such row and max = highest: with unhidden cells only in
        // rows 2 to 6, min is 2 and max is 6. With no unhidden cell, min stays int.MaxValue and
        // max stays -1.
        int rows = layout.Rows;
        int cols = layout.Cols;

        int startRow = -1;
        int endRow = int.MaxValue;

        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
                if (!hidden[i, j])
                {
                    startRow = i;
                    if (i < endRow)
                    {
                    }
                    else
                    {
                        break;
                    }
                    endRow = i;

                    break;
                }
            }
        }

        min = endRow;
        max = startRow;
    }

    private void GetVisibleColsAtExtremes(out int min, out int max)
    {
        // Same scan by columns: min is the first column with an unhidden cell and max is the last.
        // With unhidden cells in columns 1 to 7, min is 1 and max is 7.
        int rows = layout.Rows;
        int cols = layout.Cols;

        int endCol = -1;
        int startCol = int.MaxValue;

        for (int i = 0; i < cols; i++)
        {
            for (int j = 0; j < rows; j++)
            {
                if (!hidden[j, i])
                {
                    endCol = i;
                    if (i < startCol)
                    {
                    }
                    else
                    {
                        break;
                    }
                    startCol = i;

                    break;
                }
            }
        }

        min = startCol;
        max = endCol;
    }

    // Center every existing background cell to the middle of the screen
    public void CenterOnScreen()
    {
        // Board size comes from the extreme unhidden rows and columns, not from layout.Rows and
        // layout.Cols, so fully hidden border rows take no screen space.
        int rows = layout.Rows;
        int cols = layout.Cols;

        GetVisibleRowsAtExtremes(out int minBoardRow, out int maxBoardRow);
        GetVisibleColsAtExtremes(out int minBoardCol, out int maxBoardCol);

        // Calculate size of the entire board
        float boardWidth = (maxBoardCol - minBoardCol + 1) * CELL_WIDTH;
        float boardHeight = (maxBoardRow - minBoardRow + 1) * CELL_HEIGHT;

        // Calculate the CENTER of the entire board
        float centerOfBoardOnX = (boardWidth * 0.5f) + (minBoardCol * CELL_WIDTH);
        // Example: with unhidden rows and columns 0 to 8, width and height are 9 and both centers
        // are 4.5.
        float centerOfBoardOnY = (boardHeight * 0.5f) + (minBoardRow * CELL_HEIGHT);

        // Add offsets
        centerOfBoardOnX += layout.Offset_X * 0.01f;
        // Layout offsets are in hundredths of a cell. Offset_X = 50 moves the computed center half
        // a cell to the right, which shifts the whole board half a cell to the left.
        centerOfBoardOnY += layout.Offset_Y * 0.01f;

        // First, set a scale to match maximum screen invalid area
        float scaleX = 1;
        float scaleY = 1;

        // The board is larger than the screen...
        if (boardWidth > MAX_SCREEN_WIDTH)
        {
            scaleX = MAX_SCREEN_WIDTH / boardWidth;
        }

        // The board is larger than the screen...
        if (boardHeight > MAX_SCREEN_HEIGHT)
        {
            // In battle, two units of height are held back. A board 9 rows tall scales by 8 / 9 ≈
            // 0.889 normally, and by 6 / 9 ≈ 0.667 in battle.
            scaleY = !IsInBattle() ? MAX_SCREEN_HEIGHT / boardHeight : (MAX_SCREEN_HEIGHT - 2f) / boardHeight;
        }

        // One uniform scale keeps cells square, and the smaller factor wins so both dimensions
        // fit.
        float finalScale = Mathf.Min(scaleX, scaleY);

        // If we are in battle, shift the screen one down
        if(IsInBattle())
        {
            // Raising the center by one cell moves every tile down by one scaled cell.
            centerOfBoardOnY += 1;
        }


        // Now, for each existing background cell, scale, reposition the background, which will be centered on screen altogether
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
                // Cells without a tile are skipped. Hidden cells are still placed, so SetVisible
                // can later show them in position.
                if (backgrounds[i, j] == null) continue;

                // Example with scale 0.889 and center (4.5, 4.5): since the center offsets are
                // subtracted, cell [0, 0] ends at x = (0 - 4.5) * 0.889 + 0.4 = -3.6 and y = (0 -
                // 4.5) * 0.889 + 0.3 = -3.7.
                backgrounds[i, j].transform.localScale = new Vector3(finalScale, finalScale, finalScale);
                backgrounds[i, j].transform.position = new Vector3
                (
                ((j * CELL_WIDTH) - centerOfBoardOnX) * finalScale - CENTER_OFFSET_X,
                ((i * CELL_HEIGHT) - centerOfBoardOnY) * finalScale - CENTER_OFFSET_Y
                );
            }
        }
    }

    // Initial settings at game startup
    public void Hajimete()
    {
        // Must run once before the first AssignLayout. It creates the pools that BuildLayout
        // iterates and reloads, and leaves the set indexes at -1 so the first build loads every
        // pool.
        PoolsHajimete();
        NullifyAll();
    }

    /// <summary>
    /// Creates one child object holding a SuperPool for each background entry listed below, for
    /// each of the SHAPES_TYPE_COUNT candy types, and for each ShapeType value. The pools start
    /// without prefabs; BuildLayout gives them prefabs, which is why all three set indexes end at
    /// -1.
    /// </summary>
    private void PoolsHajimete()
    {
        // Build pools dynamically
        BackgroundSet.Entry[] entries = new BackgroundSet.Entry[] {
            BackgroundSet.Entry.TILE_BACKGROUND, 
            BackgroundSet.Entry.EGG_TARGET, BackgroundSet.Entry.TINTABLE, 
            BackgroundSet.Entry.SMELLY_BACKGROUND, 
            BackgroundSet.Entry.FORBID_FISHPATH_BACKGROUND,
            BackgroundSet.Entry.ELECTRICALPATH_BACKGROUND,
            BackgroundSet.Entry.LEAF,
            BackgroundSet.Entry.STRIPE,
            BackgroundSet.Entry.STRIPE_SOURCE,
            BackgroundSet.Entry.TELEPORT_SOURCE, BackgroundSet.Entry.TELEPORT_DESTINATION,
            BackgroundSet.Entry.BUTTON_BASIC,
            BackgroundSet.Entry.ROYAL_PATH,
            BackgroundSet.Entry.ROYAL_ATTRACTOR,
            BackgroundSet.Entry.ROYAL_TURNIP_TARGET,
            BackgroundSet.Entry.BUTTON_DORMANT,
            BackgroundSet.Entry.LOOP_PATH
        };


        // Only the entries listed above get pools. Looking up any other entry in backgroundPools
        // throws KeyNotFoundException.
        backgroundPools = new Dictionary<BackgroundSet.Entry, GameObject>();
        foreach (BackgroundSet.Entry entry in entries)
        {
            GameObject pool = new GameObject("backgroundPool" + entry.ToString());
            pool.transform.SetParent(gameObject.transform);
            pool.AddComponent<SuperPool>();
            backgroundPools.Add(entry, pool);
        }

        CurrentBackgroundSet = -1;

        // Tile pools
        tilePools = new GameObject[SHAPES_TYPE_COUNT];
        for (int i = 0; i < SHAPES_TYPE_COUNT; i++)
        {
            // Pools are named tilepool1 to tilepool5. GetCandyInstance selects a pool by array
            // index, not by name.
            tilePools[i] = new GameObject("tilepool" + (i+1));
            tilePools[i].AddComponent<SuperPool>();
            tilePools[i].transform.SetParent(gameObject.transform);
        }

        CurrentCandySet = -1;

        // Extra piece pools
        extraPools = new GameObject[(int)ShapeType.Size];
        for (int i = 0; i < (int)ShapeType.Size; i++)
        {
            extraPools[i] = new GameObject("extrapool" + (i+1));
            extraPools[i].transform.SetParent(gameObject.transform);
            extraPools[i].AddComponent<SuperPool>();
        }

        CurrentExtraSet = -1;
    }   

    // Fill board with cellsQ
    public void Fill()
    {
        // Candies go in first and FillExtras places extras afterwards. CreateExtra returns any
        // candy it displaces to its pool, so an extra always wins its cell.
        FillCandies();
        FillExtras();
    }

    public void FillCandies()
    {
        // Fills every cell that CanReceiveCandyAtStart accepts, row by row from row 0 and left to
        // right. The two cells to the left and the two cells below are therefore already settled
        // when a cell is chosen, so only those directions are checked for a line of three.
        int rows = layout.Rows;
        int cols = layout.Cols;

        GameObject[] candyPrefabs = candySets[layout.TileSet].CandyPrefabs;
        
        // Fill each index from candyIndexes array with each index of candyPrefabs
        for (int i = 0; i < SHAPES_TYPE_COUNT; i++)
        {
            // Reset to 0..4 on every call, so each reordering starts from the full set of types.
            candyIndexes[i] = i;
        }
        
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
                if (!CanReceiveCandyAtStart(i, j))
                {
                    continue;
                }

                // Reshuffle shape type order
                Utilities.Reshuffle(candyIndexes);

                // idx is the next untried position in candyIndexes; the first candidate is
                // position 0.
                int idx = 1;
                
                GameObject newCandy = candyPrefabs[candyIndexes[0]];
                int newCandyIndex = candyIndexes[0];

                bool ttriCondition = true;
                bool htriCondition = true;

                // Both checks repeat until a pass changes nothing, because a type picked to break
                // a vertical line may complete a horizontal one. Example: order [3, 0, 4, 1, 2]
                // with two 3s on the left tries 0 next; if two 0s sit below, it tries 4, and the
                // outer loop then checks 4 horizontally again.
                while (ttriCondition || htriCondition)
                {
                    ttriCondition = false;
                    htriCondition = false;
                
                    while (true)
                    {
                        if (!(j >= 2))
                        {
                            break;
                        }

                        // The order of the && tests matters: both cells are confirmed occupied
                        // before IsFixed and GetComponent read their pieces. Fixed pieces and
                        // hidden cells never count toward a line.
                        if (!(IsVisibleCell(i, j - 1) && IsVisibleCell(i, j - 2) && !IsFreeCell(i, j - 1) &&
                             !IsFreeCell(i, j - 2) && !IsFixed(i, j - 1) && !IsFixed(i, j - 2) && this[i, j - 1].GetComponent<Shape>().IsSameType(newCandy.GetComponent<Shape>()) &&
                             this[i, j - 2].GetComponent<Shape>().IsSameType(newCandy.GetComponent<Shape>())))
                        {
                            // No horizontal tri-match, generate it
                            break;
                        }

                        // Once all five types have been tried, the last candidate is kept even if
                        // it still completes a line.
                        if (!(idx < SHAPES_TYPE_COUNT))
                        {
                            break;
                        }

                        newCandyIndex = candyIndexes[idx];
                        newCandy = candyPrefabs[candyIndexes[idx++]];
                    
                        ttriCondition = true;
                    }

                    while (true)
                    {
                        if (!(i >= 2))
                        {
                            break;
                        }

                        // Here the idx bound sits inside the negated condition, so once every type
                        // has been tried the vertical loop stops in the same way.
                        if (!(IsVisibleCell(i - 1, j) && IsVisibleCell(i - 2, j) && !IsFreeCell(i - 1, j) &&
                            !IsFreeCell(i - 2, j) && !IsFixed(i - 1, j) && !IsFixed(i - 2, j) && this[i - 1, j].GetComponent<Shape>().IsSameType(newCandy.GetComponent<Shape>()) &&
                            this[i - 2, j].GetComponent<Shape>().IsSameType(newCandy.GetComponent<Shape>()) && idx < SHAPES_TYPE_COUNT))
                        {
                            // No vertical tri-match, generate it
                            break;
                        }

                        newCandyIndex = candyIndexes[idx];
                        newCandy = candyPrefabs[candyIndexes[idx++]];
                    
                        htriCondition = true;
                    }
                }

                // newCandyIndex always names the same type as newCandy, because both are read from
                // the same candyIndexes position.
                InstantiateAndPlaceNewCandy(i, j, newCandyIndex);
            }
        }
    }

    /// <summary>
    /// Places an extra at the default EXTRA sorting order and returns it, or returns null when the
    /// cell has no tile.
    /// </summary>
    public GameObject CreateExtra(int row, int col, ShapeType shapeType)
    {
        return CreateExtra(row, col, shapeType, SortingOrders.EXTRA);
    }

    private GameObject CreateExtra(int row, int col, ShapeType shapeType, int sortingOrder)
    {
        // ExtraSet.GetExtraSetEntry maps the shape type to a pool entry. The shape type itself is
        // assigned to the object afterwards.
        ExtraSet.Entry extraSetEntry = ExtraSet.GetExtraSetEntry(shapeType);
        
        return CreateExtra(row, col, shapeType, extraSetEntry, sortingOrder);
    }

    private GameObject CreateExtra(int row, int col, ShapeType shapeType, ExtraSet.Entry extraType, int sortingOrder)
    {
        // A missing tile means the cell lies outside the current layout. The call logs a warning
        // and returns null without touching the pools.
        if (backgrounds[row, col] == null)
        {
            Debug.LogWarning("Extra object out of bounds: " + row + "," + col);
            return null;
        }

        GameObject extraObj = extraPools[(int)extraType].GetComponent<SuperPool>().GetObject();

        // Tag this object
        if (extraObj.GetComponent<ShapeReturnedToPool>() == null)
        {
            extraObj.AddComponent<ShapeReturnedToPool>();
        }

        // Any previous piece, candy or extra, goes back to its pool before the new one is stored,
        // so a cell never holds two piece objects.
        if (shapes[row, col] != null)
        {
            shapes[row, col].ReturnToSuperPool();
        }

        shapes[row, col] = extraObj;

        extraObj.transform.position = backgrounds[row, col].transform.position;
        extraObj.transform.SetParent(gameObject.transform);

        if (extraObj.GetComponent<SpriteRenderer>() != null)
        {
            extraObj.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
        }

        if (extraObj.GetComponent<AttachedParticles>() != null)
        {
            extraObj.GetComponent<AttachedParticles>().Hajimete(sortingOrder);
        }

        if (extraObj.GetComponent<AttachedRenderers>() != null)
        {
            // Attached renderers stack upward from sortingOrder + 1, so on the EXTRA base they
            // draw at EXTRA + 1, EXTRA + 2 and so on; tile renderers count downward instead.
            int i = sortingOrder + 1;
            foreach (SpriteRenderer shader in extraObj.GetComponent<AttachedRenderers>().renderers)
            {
                shader.sortingOrder = i;
                i++;
            }
        }

        extraObj.transform.localScale = backgrounds[row, col].transform.localScale;

        // Assign records row, column and type on the piece, and the new extra's cell starts
        // unlocked.
        extraObj.GetComponent<Shape>().Assign(row, col, shapeType);
        SetLocked(row, col, false);

        return extraObj;
    }

    /// <summary>
    /// Leaves come from the LEAF background pool and live in their own layer, so the piece
    /// underneath stays in shapes; an earlier leaf on the cell is returned first. FillExtras sets
    /// the covered cell fixed afterwards.
    /// </summary>
    private GameObject CreateLeaf(int row, int col)
    {
        if (backgrounds[row, col] == null)
        {
            Debug.LogWarning("Leaf object out of bounds: " + row + "," + col);
            return null;
        }

        GameObject obj = backgroundPools[BackgroundSet.Entry.LEAF].GetComponent<SuperPool>().GetObject();

        // Tag this object
        if (obj.GetComponent<ShapeReturnedToPool>() == null)
        {
            obj.AddComponent<ShapeReturnedToPool>();
        }

        if (leaves[row, col] != null)
        {
            leaves[row, col].ReturnToSuperPool();
        }

        leaves[row, col] = obj;

        obj.transform.position = backgrounds[row, col].transform.position;
        obj.transform.SetParent(gameObject.transform);

        if (obj.GetComponent<SpriteRenderer>() != null)
        {
            obj.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.LEAF;
        }

        obj.transform.localScale = backgrounds[row, col].transform.localScale;

        SetLocked(row, col, false);

        return obj;
    }

    /// <summary>
    /// Returns a cannon ball placed above the cell's tile, or null outside the layout. The ball is
    /// not stored in any board array, so the caller owns it.
    /// </summary>
    public GameObject CreateCannonBall(int row, int col)
    {
        if (backgrounds[row, col] == null)
        {
            Debug.LogWarning("Cannon ball object out of bounds: " + row + "," + col);
            return null;
        }

        // extraPools is indexed here by the ShapeType value itself.
        GameObject cannonBallObj = extraPools[(int)ShapeType.CannonBall].GetComponent<SuperPool>().GetObject();

        // Tag this object
        if (cannonBallObj.GetComponent<ShapeReturnedToPool>() == null)
        {
            cannonBallObj.AddComponent<ShapeReturnedToPool>();
        }

        // The lift is 0.65 of the current cell scale; at scale 0.889, the ball sits about 0.58
        // units above the tile's position.
        float offset = GetCellScale().y * 0.65f;
        cannonBallObj.transform.position = new Vector2(backgrounds[row, col].transform.position.x, backgrounds[row, col].transform.position.y + offset);
        cannonBallObj.transform.SetParent(gameObject.transform);

        if (cannonBallObj.GetComponent<SpriteRenderer>() != null)
        {
            cannonBallObj.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CANNON_BALL;
        }

        cannonBallObj.transform.localScale = backgrounds[row, col].transform.localScale;

        return cannonBallObj;
    }

    /// <summary>
    /// Works like CreateCannonBall, but the bullet is placed exactly on the tile with the battle
    /// bullet sorting order. The bullet is not recorded on the board.
    /// </summary>
    public GameObject CreateBattleBullet(int row, int col)
    {
        if (backgrounds[row, col] == null)
        {
            Debug.LogWarning("Battle bullet object out of bounds: " + row + "," + col);
            return null;
        }

        GameObject battleBulletObj = extraPools[(int) ShapeType.BattleBullet].GetComponent<SuperPool>().GetObject();

        // Tag this object
        if (battleBulletObj.GetComponent<ShapeReturnedToPool>() == null)
        {
            battleBulletObj.AddComponent<ShapeReturnedToPool>();
        }

        battleBulletObj.transform.position = backgrounds[row, col].transform.position;
        battleBulletObj.transform.SetParent(gameObject.transform);

        if (battleBulletObj.GetComponent<SpriteRenderer>() != null)
        {
            battleBulletObj.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.BATTLE_BULLET;
        }

        battleBulletObj.transform.localScale = backgrounds[row, col].transform.localScale;

        return battleBulletObj;
    }

    /// <summary>
    /// Reduces a wall request to the two sides stored per cell. Example: Down on [3, 2] becomes Up
    /// on [2, 2], and Left on [3, 2] becomes Right on [3, 1]. A Down request on row 0 or a Left
    /// request on column 0 has no neighbour and creates nothing. None returns the cell's wall
    /// object of the requested kind and clears its flag.
    /// </summary>
    private GameObject CreateWall(int row, int column, WallType wall, bool isWallBreak)
    {
        switch (wall)
        {
            case WallType.Up:
            case WallType.Right:
                return CreateWallObject(row, column, wall, isWallBreak);
            case WallType.Down:
                if (IsCellInRange(row - 1, column))
                {
                    return CreateWallObject(row - 1, column, WallType.Up, isWallBreak);
                }
                break;
            case WallType.Left:
                if (IsCellInRange(row, column - 1))
                {
                    return CreateWallObject(row, column - 1, WallType.Right, isWallBreak);
                }
                break;
            case WallType.None:

                if (IsCellInRange(row, column))
                {
                    if (!isWallBreak && walls[row, column] != null)
                    {
                        walls[row, column].ReturnToSuperPool();
                        walls[row, column] = null;
                        backgrounds[row, column].GetComponent<BackgroundTile>().Wall = WallType.None;
                    }
                    else if (isWallBreak && wallsBreak[row, column] != null)
                    {
                        wallsBreak[row, column].ReturnToSuperPool();
                        wallsBreak[row, column] = null;
                        backgrounds[row, column].GetComponent<BackgroundTile>().WallBreak = WallType.None;
                    }
                }

                break;
        }

        return null;
    }

    /// <summary>
    /// Each cell holds at most one solid and one breakable wall. A second wall of the same kind on
    /// a cell, for example Right after Up, replaces the first with a warning.
    /// </summary>
    private GameObject CreateWallObject(int row, int col, WallType wall, bool isWallBreak)
    {
        GameObject[,] wallsRef = isWallBreak ? wallsBreak : walls;

        if (wallsRef[row, col] != null)
        {
            Debug.LogWarning("Replacing wall at: " + row + "," + col);
            wallsRef[row, col].ReturnToSuperPool();
        }

        int refIndex = isWallBreak ? (int) ExtraSet.Entry.WALL_BREAK : (int) ExtraSet.Entry.WALL_SOLID;
        
        GameObject wallObj = extraPools[refIndex].GetComponent<SuperPool>().GetObject();

        // Tag this object
        if (wallObj.GetComponent<ShapeReturnedToPool>() == null)
        {
            wallObj.AddComponent<ShapeReturnedToPool>();
        }

        wallsRef[row, col] = wallObj;

        if (!isWallBreak)
        {
            backgrounds[row, col].GetComponent<BackgroundTile>().Wall = wall;
        }
        else
        {
            backgrounds[row, col].GetComponent<BackgroundTile>().WallBreak = wall;
        }

        wallObj.transform.position = backgrounds[row, col].transform.position;
        wallObj.transform.SetParent(gameObject.transform);
        wallObj.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.WALL;

        wallObj.transform.localScale = backgrounds[row, col].transform.localScale;

        // By default the wall sprite lies along the right edge. An Up wall is turned -90 degrees
        // about z and moved half a scaled cell up; a Right wall is moved half a scaled cell right,
        // which at scale 0.889 is about 0.44 units.
        if (wall == WallType.Up)
        {
            wallObj.transform.rotation = Quaternion.Euler(Vector3.forward * -90);
            wallObj.transform.position += new Vector3(0, CELL_HEIGHT * 0.5f * wallObj.transform.localScale.y, 0);
        }
        else
        {
            wallObj.transform.rotation = Quaternion.Euler(Vector3.zero);
            wallObj.transform.position += new Vector3(CELL_WIDTH * 0.5f * wallObj.transform.localScale.x, 0, 0);
        }

        return wallObj;
    }

    /// <summary>
    /// Places extras list by list in a fixed order, and every entry outside the layout is logged
    /// and skipped. A cell named by two lists ends with the later list's piece, since CreateExtra
    /// returns the earlier one. Padlocks act on the piece already in the cell, and leaves come last
    /// so they can record whether the piece they cover was fixed.
    /// </summary>
    private void FillExtras()
    {
        // Create crates
        foreach ((int row, int col) in layout.Crate)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            CreateExtra(row, col, ShapeType.Crate).GetComponent<PolygonCollider2D>().enabled = false;
            SetFixed(row, col, true);
        }

        // Create key loads
        foreach ((int row, int col) in layout.SimpleKey)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            CreateExtra(row, col, ShapeType.StrictKey);
        }

        foreach ((int row, int col) in layout.DynKey)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            CreateExtra(row, col, ShapeType.Key);
        }

        foreach ((int row, int col) in layout.SimpleKeyExt)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            CreateExtra(row, col, ShapeType.StrictKeyExt);
        }

        foreach ((int row, int col) in layout.Egg)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            CreateExtra(row, col, ShapeType.GoldenEgg);
        }

        // Create doors
        foreach ((int row, int col) in layout.Door)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            CreateExtra(row, col, ShapeType.Door);
            SetFixed(row, col, true);
        }

        // Create solid walls
        foreach ((int row, int col, WallType wall) in layout.Wall)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            // Both wall kinds go through CreateWall, which moves Down and Left sides onto the
            // neighbouring cell.
            CreateWall(row, col, wall, false);
        }

        // Create breakable walls
        foreach ((int row, int col, WallType wall) in layout.WallBreakable)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }
           
            CreateWall(row, col, wall, true);
        }

        // Create fishes
        foreach ((int row, int col) in layout.FreeSwapper)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            CreateExtra(row, col, ShapeType.FreeSwapper);
            SetFixed(row, col, true);
        }

        foreach ((int row, int col) in layout.FreeSwapperMR)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            CreateExtra(row, col, ShapeType.FreeSwapperMR);
            SetFixed(row, col, true);
        }

        foreach ((int row, int col) in layout.SmellyFish)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            CreateExtra(row, col, ShapeType.SmellyFish);
            SetFixed(row, col, true);
        }

        // Create avatar
        foreach ((int row, int col) in layout.Avatar)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            GameObject avatar = CreateExtra(row, col, ShapeType.Avatar);
            SetFixed(row, col, true);

            // Particle setup runs only for avatar prefabs that carry AvatarParticles.
            if(avatar.GetComponent<AvatarParticles>() != null)
            {
                avatar.GetComponent<AvatarParticles>().Hajimete();
            }
        }

        // Create royal avatar
        foreach ((int row, int col) in layout.RoyalAvatar)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            GameObject avatar = CreateExtra(row, col, ShapeType.RoyalAvatar);
            SetFixed(row, col, true);

            if(avatar.GetComponent<AvatarParticles>() != null)
            {
                avatar.GetComponent<AvatarParticles>().Hajimete();
            }
        }

        // Create royal goal
        foreach ((int row, int col) in layout.RoyalGoal)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            CreateExtra(row, col, ShapeType.RoyalGoal);
            SetFixed(row, col, true);
        }

        // Create Royal Turnip
        foreach ((int row, int col) in layout.RoyalTurnip)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            CreateExtra(row, col, ShapeType.RoyalTurnip);
            // A royal turnip is not fixed but cannot fall out of a stripe cell;
            // SetFallableFromStripe also refreshes its sprite.
            SetFallableFromStripe(row, col, false);
        }

        // Create Royal Jumper
        foreach ((int row, int col) in layout.RoyalJumper)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            CreateExtra(row, col, ShapeType.RoyalJumper);
            SetFixed(row, col, true);
        }

        // Create boss' bomb
        foreach ((int row, int col) in layout.BossBomb)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            GameObject match = CreateExtra(row, col, ShapeType.BossBomb);
            SetFixed(row, col, true);
            // Pooled bombs keep their callback list, so it is cleared before the charged callback
            // is added. The sorting group puts the bomb at the on-board power-up order.
            var neoCharger = match.GetComponent<BossBomb>();
                
            neoCharger.Activate();
            match.GetComponent<CallbackInvoker>().Callback.Clear();
            match.GetComponent<CallbackInvoker>().Callback.Add(new SessionCallbacks.SessionCallbackType(callbacks.BossBombChargedCallback));
            match.GetComponent<SortingGroup>().sortingOrder = SortingOrders.POWER_UP_ON_BOARD;
        }

        // Create absorber
        foreach ((int row, int col, int dir) in layout.Absorber)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            GameObject match = CreateExtra(row, col, ShapeType.Absorber);
            SetFixed(row, col, true);
            var neoCharger = match.GetComponent<NeoCharger>();
                
            neoCharger.Activate();
            // Chargers start at DEFAULT_START_CHARGE and report through callbackInvoker. The
            // invoker is cleared first because pooled objects keep earlier callbacks.
            neoCharger.SetCharge(DEFAULT_START_CHARGE);
            match.GetComponent<NeoCharger>().callbackInvoker.Callback.Clear();
            match.GetComponent<NeoCharger>().callbackInvoker.Callback.Add(new SessionCallbacks.SessionCallbackType(callbacks.AbsorberCallback));
            // The layout stores the direction as an int, which is cast to the component's
            // Direction.
            match.GetComponent<Absorber>().SetDirection((Absorber.Direction)dir);
        }

        // Create absorber inv
        foreach ((int row, int col, int dir) in layout.AbsorberInv)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            GameObject match = CreateExtra(row, col, ShapeType.AbsorberInv);
            SetFixed(row, col, true);
            var neoCharger = match.GetComponent<NeoCharger>();
                
            neoCharger.Activate();
            neoCharger.SetCharge(DEFAULT_START_CHARGE);
            match.GetComponent<NeoCharger>().callbackInvoker.Callback.Clear();
            match.GetComponent<NeoCharger>().callbackInvoker.Callback.Add(new SessionCallbacks.SessionCallbackType(callbacks.AbsorberInvCallback));
            match.GetComponent<AbsorberInverse>().SetDirection((AbsorberInverse.Direction) dir);
        }

        foreach ((int row, int col) in layout.Absorbable)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            CreateExtra(row, col, ShapeType.Absorbable);
            SetFixed(row, col, true);
        }

        // Create walls electrical
        if (layout.WallElectrical.Count > 0)
        {
            cellsInWallElectrical.Clear();
            cellsInWallElectricalBuffer.Clear();
            // Both cell lists are emptied first, so CreateElectricalWalls starts with an empty
            // previous set and has nothing to restore.
            CreateElectricalWalls();
        }
        else
        {
            // With no segments, every electrical list is emptied, including the copy of the
            // layout's segments.
            wallElectrical.Clear();
            cellsInWallElectrical.Clear();
            cellsInWallElectricalBuffer.Clear();
        }

        // Create padlock
        foreach ((int row, int col) in layout.Padlock)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            // A padlock is only a flag on the piece already in the cell, making it non-fallable,
            // so the cell needs a piece by this point.
            SetFallable(row, col, false);
        }

        // Create rock
        foreach ((int row, int col) in layout.Rock)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            CreateExtra(row, col, ShapeType.Rock);
            SetFixed(row, col, true);
        }

        foreach ((int row, int col) in layout.Cannon)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            GameObject match = CreateExtra(row, col, ShapeType.Cannon);
            SetFixed(row, col, true);
            var neoCharger = match.GetComponent<NeoCharger>();

            neoCharger.Activate();
            neoCharger.SetCharge(DEFAULT_START_CHARGE);
            match.GetComponent<NeoCharger>().callbackInvoker.Callback.Clear();
            match.GetComponent<NeoCharger>().callbackInvoker.Callback.Add(new SessionCallbacks.SessionCallbackType(callbacks.CannonCallback));
        }

        foreach ((int row, int col) in layout.GlobeFish)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            GameObject match = CreateExtra(row, col, ShapeType.GlobeFish);
            SetFixed(row, col, true);
            var neoCharger = match.GetComponent<NeoCharger>();

            neoCharger.Activate();
            neoCharger.SetCharge(DEFAULT_START_CHARGE);
            match.GetComponent<NeoCharger>().callbackInvoker.Callback.Clear();
            match.GetComponent<NeoCharger>().callbackInvoker.Callback.Add(new SessionCallbacks.SessionCallbackType(callbacks.GlobeFishCallback));
        }

        foreach ((int row, int col) in layout.GlobeFish2)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            GameObject match = CreateExtra(row, col, ShapeType.GlobeFish2);
            SetFixed(row, col, true);
            var neoCharger = match.GetComponent<NeoCharger>();

            neoCharger.Activate();
            // The second globe fish kind starts empty and also reports partial charge through
            // partialCallbackInvoker.
            neoCharger.SetCharge(0);
            match.GetComponent<NeoCharger>().callbackInvoker.Callback.Clear();
            match.GetComponent<NeoCharger>().callbackInvoker.Callback.Add(new SessionCallbacks.SessionCallbackType(callbacks.GlobeFishCallback));
            match.GetComponent<NeoCharger>().partialCallbackInvoker.Callback.Clear();
            match.GetComponent<NeoCharger>().partialCallbackInvoker.Callback.Add(new SessionCallbacks.SessionCallbackType(callbacks.GlobeFish2PartialCallback));
        }

        foreach ((int row, int col) in layout.GlobeFish3)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            GameObject match = CreateExtra(row, col, ShapeType.GlobeFish3);
            SetFixed(row, col, true);
            var neoCharger = match.GetComponent<NeoCharger>();

            neoCharger.Activate();
            // The third kind starts empty; both callback lists are cleared and none is added.
            neoCharger.SetCharge(0);
            match.GetComponent<NeoCharger>().callbackInvoker.Callback.Clear();
            match.GetComponent<NeoCharger>().partialCallbackInvoker.Callback.Clear();

            if(match.GetComponent<NeoCharger>().Icon != null)
            {
                // DOKill stops any DOTween tweens still running on the icon from the object's
                // previous use, and the icon's rotation and scale are then reset.
                match.GetComponent<NeoCharger>().Icon.transform.DOKill();
                match.GetComponent<NeoCharger>().Icon.transform.rotation = Quaternion.Euler(0, 0, 0);
                match.GetComponent<NeoCharger>().Icon.transform.localScale = Vector3.one;
            }
        }
        
        foreach ((int row, int col) in layout.GlobeFish4)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            CreateExtra(row, col, ShapeType.GlobeFish4);
            SetFixed(row, col, true);
        }
        
        foreach ((int row, int col) in layout.BattleShooter)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            GameObject match = CreateExtra(row, col, ShapeType.BattleShooter);
            SetFixed(row, col, true);
            var neoCharger = match.GetComponent<NeoCharger>();

            neoCharger.Activate();
            neoCharger.SetCharge(DEFAULT_START_CHARGE);

            match.GetComponent<NeoCharger>().callbackInvoker.Callback.Clear();
            match.GetComponent<NeoCharger>().callbackInvoker.Callback.Add(new SessionCallbacks.SessionCallbackType(callbacks.BattleShooterCallback));

            match.GetComponent<BattleShooter>().OnKilledCallback.Callback.Clear();
            match.GetComponent<BattleShooter>().OnKilledCallback.Callback.Add(new SessionCallbacks.SessionCallbackType(callbacks.BattleShooterKilledCallback));
            match.GetComponent<BattleShooter>().ActivateRandom();

            // hints[0] becomes the hover message only when the shooter has a HintHover and the
            // entry exists.
            if(match.GetComponent<HintHover>() != null && hints.Length > 0 && hints[0] != null)
            {
                match.GetComponent<HintHover>().HintMessage = hints[0];
            }
        }

        foreach ((int row, int col) in layout.Leaves)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bounds object: {row}, {col}");
                continue;
            }

            GameObject leaf = CreateLeaf(row, col);
            // The leaf remembers whether the covered piece was fixed before forcing it fixed, and
            // RemoveLeaf restores that value.
            leaf.GetComponent<Leaf>().RestoreFixedOfCoveredObject = IsFixed(row, col);
            SetFixed(row, col, true);
            leaf.GetComponent<Leaf>().Row = row;
            leaf.GetComponent<Leaf>().Column = col;
        }
    }

    public void ClearElectricalWalls()
    {
        // Forgets the electrified cells but keeps the segment list. The next
        // FindCellsInWallElectrical rebuilds from the same segments with nothing to restore.
        cellsInWallElectrical.Clear();
        cellsInWallElectricalBuffer.Clear();
    }

    public void BeginRefill()
    {
        // Must pair one-to-one with EndRefill. Each call overwrites the saved value, so two
        // BeginRefill calls in a row would save false and EndRefill would then leave new candies
        // disallowed. It also clears the swap selection and the current hover.
        potentialMatches.IsRefilling = true;
        FillerOldAllowedValue = filler.IsNewCandyAllowed;
        filler.IsNewCandyAllowed = false;
        swapper.CancelSelection();
        cellHover.UnloadCurrentHover();
    }

    public void EndRefill()
    {
        potentialMatches.IsRefilling = false;
        filler.IsNewCandyAllowed = FillerOldAllowedValue;
    }

    /// <summary>
    /// Level button actions (ButtonActions): reveal the listed cells, or every cell of a column.
    /// Cells outside the layout are skipped by RevealCell.
    /// </summary>
    public void ButtonActionRevealCells(List<(int, int)> cells)
    {
        foreach ((int row, int col) in cells)
        {
            callbacks.RevealCell(row, col);
        }
    }

    public void ButtonActionRevealColumn(int col)
    {
        for (int row = 0; row < layout.Rows; row++)
        {
            callbacks.RevealCell(row, col);
        }
    }

    private bool CanReceiveCandyAtStart(int row, int column)
    {
        // A cell starts with a candy when its tile is visible, it has no piece yet, it is not
        // electrified and the layout did not mark it EMPTY_START.
        return (IsVisibleCell(row, column) && IsFreeCell(row, column) && !IsForbidden(row, column)
            && !layout.HasProperty(row, column, BoardLayout.Property.EMPTY_START));
    }

    public bool IsCellInRange(int row, int column)
    {
        // Bounds come from the current layout, not the array size. [12, 0] is out of range on a
        // 9-row board even though the arrays reach row 29.
        return row >= 0 && column >= 0 && row < layout.Rows && column < layout.Cols;
    }

    public bool IsFreeCell(int row, int column)
    {
        // No range check is made. Indices within the arrays but outside the layout read null and
        // count as free, while negative indices throw.
        return this[row, column] == null;
    }


    public bool IsVisibleCell(int row, int column)
    {
        // Cells outside the layout throw instead of answering false, so callers range-check first,
        // as IsMatchableCell does.
        if(!IsCellInRange(row, column))
        {
            throw new Exception("Failed");
        }

        return backgrounds[row, column].GetComponent<BackgroundTile>().Visible;
    }

    public bool IsFixed(int row, int column)
    {
        // Needs a piece in the cell; callers such as IsTraspasable test IsFreeCell first.
        return shapes[row, column].GetComponent<Shape>().IsFixed;
    }

    public void SetFixed(int row, int column, bool isfixed)
    {
        // An empty cell is ignored, so fixing a cell before a piece exists has no effect.
        if(shapes[row, column] == null)
        {
            return;
        }

        shapes[row, column].GetComponent<Shape>().IsFixed = isfixed;
    }

    public bool IsFallable(int row, int column)
    {
        return shapes[row, column].GetComponent<Shape>().IsFallable;
    }
    
    public void SetFallable(int row, int column, bool fallable)
    {
        // Needs a piece. The sprite is refreshed so the change shows at once.
        shapes[row, column].GetComponent<Shape>().IsFallable = fallable;
        shapes[row, column].GetComponent<Shape>().UpdateSprite();
    }

    public bool IsFallableFromStripe(int row, int column)
    {
        return shapes[row, column].GetComponent<Shape>().IsFallableFromStripe;
    }

    public void SetFallableFromStripe(int row, int column, bool fallable)
    {
        shapes[row, column].GetComponent<Shape>().IsFallableFromStripe = fallable;
        shapes[row, column].GetComponent<Shape>().UpdateSprite();
    }

    public bool IsStripeNonFallable(int row, int column)
    {
        // True for a piece on a stripe or stripe-source tile that is barred from falling off it.
        return !IsFallableFromStripe(row, column) && IsStripe(row, column);
    }

    public bool IsSpecial(int row, int column)
    {
        // IsCrate and the key, door, egg and turnip checks throw outside the layout, while
        // IsChargable range-checks, so callers test the range first.
        return IsCrate(row, column) || IsChargable(row, column) || IsKey(row, column) || IsStrictKey(row, column) || IsDoor(row, column) || IsGoldenEgg(row, column) || IsRoyalTurnip(row, column);
    }

    public bool IsShapeType(int row, int column, ShapeType shapeType)
    {
        // Cells outside the layout throw; an empty cell simply answers false.
        if (!IsCellInRange(row, column))
        {
            throw new Exception("Failed");
        }
        return shapes[row, column] != null && shapes[row, column].GetComponent<Shape >().Type == shapeType;
    }

    public bool IsBackgroundType(int row, int column, BackgroundTileType bkType)
    {
        if (!IsCellInRange(row, column))
        {
            throw new Exception("Failed");
        }
        return backgrounds[row, column] != null && backgrounds[row, column].GetComponent<BackgroundTile>().Type == bkType;
    }

    public bool IsButton(int row, int column)
    {
        return IsBackgroundType(row, column, BackgroundTileType.Button);
    }

    public bool IsButtonDormant(int row, int column)
    {
        return IsBackgroundType(row, column, BackgroundTileType.ButtonDormant);
    }

    public bool IsCrate(int row, int column)
    {
        return IsShapeType(row, column, ShapeType.Crate);
    }

    public bool IsChargable(int row, int column)
    {
        // Any piece carrying a NeoCharger counts, such as the absorbers, cannons and battle
        // shooters FillExtras sets up. Cells outside the layout answer false.
        return IsCellInRange(row, column) && shapes[row, column] != null && shapes[row, column].GetComponent<NeoCharger>() != null;
    }

    public int GetChargablesCountInRow(int row)
    {
        return Enumerable.Range(0, Columns).Count(column => IsChargable(row, column));
    }

    public int GetChargablesCountInColumn(int column)
    {
        return Enumerable.Range(0, Rows).Count(row => IsChargable(row, column));
    }

    /// <summary>
    /// The board's chargers carry no kind, and SingleUse is the only kind there is, so every
    /// charger on the board counts.
    /// </summary>
    public int GetChargableCount(ChargerType type)
    {
        return Enumerable.Range(0, Rows).Sum(GetChargablesCountInRow);
    }

    public bool IsAnyKey(int row, int column)
    {
        return IsKey(row, column) || IsStrictKey(row, column) || IsStrictKeyExt(row, column);
    }

    public bool IsKey(int row, int column)
    {
        return IsShapeType(row, column, ShapeType.Key);
    }

    public bool IsStrictKey(int row, int column)
    {
        return IsShapeType(row, column, ShapeType.StrictKey);
    }

    public bool IsStrictKeyExt(int row, int column)
    {
        return IsShapeType(row, column, ShapeType.StrictKeyExt);
    }

    public bool IsDoor(int row, int column)
    {
        return IsShapeType(row, column, ShapeType.Door);
    }

    public bool IsGoldenEgg(int row, int column)
    {
        return IsShapeType(row, column, ShapeType.GoldenEgg);
    }

    public bool IsGoldenEggTarget(int row, int column)
    {
        if (!IsCellInRange(row, column))
        {
            throw new Exception("Failed");
        }

        return backgrounds[row, column].GetComponent<BackgroundTile>().Type == BackgroundTileType.GoldenEggTarget;
    }

    public bool IsTeleportSource(int row, int column)
    {
        if (!IsCellInRange(row, column))
        {
            throw new Exception("Failed");
        }

        return backgrounds[row, column].GetComponent<BackgroundTile>().Type == BackgroundTileType.TeleportSource;
    }

    public bool IsTeleportDestination(int row, int column)
    {
        if (!IsCellInRange(row, column))
        {
            throw new Exception("Failed");
        }
        
        return backgrounds[row, column].GetComponent<BackgroundTile>().Type == BackgroundTileType.TeleportDestination;
    }

    public (int, int) GetTeleportDestination(int row, int col)
    {
        // Reads the GOLink that BuildLayout's TeleportLink pass set, and answers (-1, -1) when the
        // tile has no partner. The tile must carry a GOLink component.
        GameObject go = backgrounds[row, col].GetComponent<GOLink>().link;

        if(go == null)
        {
            return (-1, -1);
        }

        return (go.GetComponent<BackgroundTile>().Row, go.GetComponent<BackgroundTile>().Column);
    }

    // Create a new candy instance for refill sake, if necessary. Or take another candy of the same type from the pool.
    public void InstantiateAndPlaceNewCandy(int row, int column, int newCandyIndex)
    {
        // The piece copies the position and scale that CenterOnScreen gave its tile. It takes its
        // type from the prefab at the same index in the current candy set, so pool and prefab must
        // agree. The cell is expected to be free, as CanReceiveCandyAtStart ensures during
        // FillCandies, and is stored and unlocked.
        GameObject newCandy = GetCandyInstance(newCandyIndex);
        newCandy.transform.SetParent(gameObject.transform);
        newCandy.transform.position = backgrounds[row, column].transform.position;
        newCandy.transform.localScale = backgrounds[row, column].transform.localScale;
        newCandy.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CANDY;
        GameObject reference = candySets[layout.TileSet].CandyPrefabs[newCandyIndex];
        newCandy.GetComponent<Shape>().Assign(row, column, reference.GetComponent<Shape>().Type);
        this[row, column] = newCandy;
        SetLocked(row, column, false);
    }

    public int GetRandomCandy()
    {
        // UnityEngine.Random.Range with int bounds excludes the upper bound, so a set of five
        // prefabs yields 0 to 4.
        return UnityEngine.Random.Range(0, candySets[layout.TileSet].CandyPrefabs.Length);
    }

    public GameObject GetCandyInstance(int newCandyIndex)
    {
        // The index selects one of tilePools 0 to SHAPES_TYPE_COUNT - 1. The object comes back
        // unplaced, and the caller positions it and records it on the board.
        GameObject newCandy = tilePools[newCandyIndex].GetComponent<SuperPool>().GetObject();

        // Tag this object
        if (newCandy.GetComponent<ShapeReturnedToPool>() == null)
        {
            newCandy.AddComponent<ShapeReturnedToPool>();
        }

        return newCandy;
    }

    public bool IsForbidden(int row, int col)
    {
        // A forbidden cell is one whose tile is an electrical path; pieces neither start there,
        // fall through it nor match on it. A missing tile answers false.
        return backgrounds[row, col] != null && backgrounds[row, col].GetComponent<BackgroundTile>().Type == BackgroundTileType.ElectricalPath;
    }

    public bool IsLeaf(int row, int col)
    {
        return leaves[row, col] != null;
    }

    public bool IsLocked(int row, int col)
    {
        return locked[row, col];
    }

    public void SetLocked(int row, int col, bool locked)
    {
        this.locked[row, col] = locked;
    }

    public bool IsStripe(int row, int col)
    {
        // First test - background is available
        GameObject tileBackground = GetBackground(row, col);
        BackgroundTileType backgroundTileType = tileBackground.GetComponent<BackgroundTile>().Type;

        // Both stripe and stripe-source tiles count.
        return tileBackground != null && (backgroundTileType == BackgroundTileType.Stripe || backgroundTileType == BackgroundTileType.StripeSource);
    }

    public bool HasWall(int row, int column, WallType wall)
    {
        // True when either a solid or a breakable wall lies on that side.
        return HasWallSolid(row, column, wall) || HasWallBreak(row, column, wall);
    }

    public bool HasWallSolid(int row, int column, WallType wall)
    {
        // Down and Left are answered from the neighbour's stored Up or Right flag: HasWallSolid(3,
        // 2, Down) is true when [2, 2] has an Up wall. Cells outside the layout, Down on row 0 and
        // Left on column 0 answer false.
        if (!IsCellInRange(row, column))
        {
            return false;
        }

        switch (wall)
        {
            case WallType.Up:
            case WallType.Right:
                return backgrounds[row, column].GetComponent<BackgroundTile>().Wall == wall;
            case WallType.Down:
                if (IsCellInRange(row - 1, column))
                {
                    return backgrounds[row - 1, column].GetComponent<BackgroundTile>().Wall == WallType.Up;
                }
                break;
            case WallType.Left:
                if (IsCellInRange(row, column - 1))
                {
                    return backgrounds[row, column - 1].GetComponent<BackgroundTile>().Wall == WallType.Right;
                }
                break;
        }
        return false;
    }

    public bool HasWallBreak(int row, int column, WallType wall)
    {
        // Uses the same side mapping as HasWallSolid but reads the WallBreak flag instead.
        if (!IsCellInRange(row, column))
        {
            return false;
        }

        switch (wall)
        {
            case WallType.Up:
            case WallType.Right:
                return backgrounds[row, column].GetComponent<BackgroundTile>().WallBreak == wall;
            case WallType.Down:
                if (IsCellInRange(row - 1, column))
                {
                    return backgrounds[row - 1, column].GetComponent<BackgroundTile>().WallBreak == WallType.Up;
                }
                break;
            case WallType.Left:
                if (IsCellInRange(row, column - 1))
                {
                    return backgrounds[row, column - 1].GetComponent<BackgroundTile>().WallBreak == WallType.Right;
                }
                break;
        }
        return false;
    }

    public bool HasWall(int row, int column)
    {
        // All four sides are checked, so walls stored on the cell below or to the left count too.
        if (!IsCellInRange(row, column))
        {
            return false;
        }
        return HasWall(row, column, WallType.Up) || HasWall(row, column, WallType.Right) || HasWall(row, column, WallType.Down) || HasWall(row, column, WallType.Left);
    }

    public bool HasWallBreak(int row, int column)
    {
        if (!IsCellInRange(row, column))
        {
            return false;
        }
        return HasWallBreak(row, column, WallType.Up) || HasWallBreak(row, column, WallType.Right) || HasWallBreak(row, column, WallType.Down) || HasWallBreak(row, column, WallType.Left);
    }

    public void RemoveWallBreak(int row, int col)
    {
        // Only the flag and the board's reference are cleared; the wall object itself is left to
        // the caller.
        backgrounds[row, col].GetComponent<BackgroundTile>().WallBreak = WallType.None;
        wallsBreak[row, col] = null;
    }

    public GameObject GetWallBreak(int row, int col)
    {
        if (!IsCellInRange(row, col))
        {
            return null;
        }

        return wallsBreak[row, col];
    }

    public void RemoveLeaf(int row, int col)
    {
        // Needs a leaf on the cell. The covered piece gets back the fixed state recorded when the
        // leaf was placed, and a star's particles are switched back on. The leaf object itself is
        // left to the caller.
        Leaf leaf = leaves[row, col].GetComponent<Leaf>();
        leaves[row, col] = null;
        SetFixed(row, col, leaf.RestoreFixedOfCoveredObject);

        if (shapes[row, col] != null && shapes[row, col].GetComponent<Shape>() != null && shapes[row,col].GetComponent<Shape>().Type == ShapeType.Star)
        {
            // leaf on star cell
            shapes[row, col].GetComponent<StarAttachedParticles>().Activate();
        }
    }

    public GameObject GetLeaf(int row, int col)
    {
        if (!IsCellInRange(row, col))
        {
            return null;
        }

        return leaves[row, col];
    }

    public void Swap(GameObject g1, GameObject g2)
    {
        // If either argument is null, the board is left unchanged.
        if (g1 == null || g2 == null) return;

        Shape c1 = g1.GetComponent<Shape>();
        Shape c2 = g2.GetComponent<Shape>();

        // Coordinates are read from the pieces before anything moves. The grid entries are then
        // exchanged, and SwapRowColumn exchanges the pieces' own coordinates, so grid and pieces
        // agree again.
        int sourceRow = c1.Row;
        int sourceCol = c1.Column;
        int destRow = c2.Row;
        int destCol = c2.Column;

        GameObject aux = shapes[sourceRow, sourceCol];
        shapes[sourceRow, sourceCol] = shapes[destRow, destCol];
        shapes[destRow, destCol] = aux;

        c1.SwapRowColumn(c2);
    }

    public bool IsFalling(int row, int column)
    {
        return shapes[row, column].GetComponent<Shape>().IsFalling;
    }

    /// <summary>
    /// The range test comes first so IsVisibleCell never throws, and the free-cell test comes
    /// before the checks that read the piece. Royal turnips, electrified cells and leaf-covered
    /// cells never match.
    /// </summary>
    public bool IsMatchableCell(int row, int column)
    {
        // A shape can be considered a match candidate if: it is not free, it is not falling, has not wall above, not fixed, not leaf and not locked
        return IsCellInRange(row, column) && IsVisibleCell(row, column) && !IsFreeCell(row, column) && !IsFalling(row, column)
                && !IsFixed(row, column) && !IsLocked(row, column) && !IsForbidden(row, column) && !IsLeaf(row, column) && !IsRoyalTurnip(row, column);
    }

    public MatchesInfo GetMatches(GameObject go)
    {
        // Default search for one piece. Special pieces such as crates, chargers, keys, doors, eggs
        // and turnips cannot extend a run.
        return GetMatches(go, (int row, int col) => IsMatchableCell(row, col) && !IsSpecial(row, col));
    }

    public IEnumerable<GameObject> GetMatches(IEnumerable<GameObject> gos)
    {
        // The runs found for each piece are merged, and Distinct keeps a piece shared by two runs
        // only once.
        return GetMatches(gos, IsMatchableCell);
    }

    public IEnumerable<GameObject> GetMatches(IEnumerable<GameObject> gos, CellForMatchValidator cellForMatchValidator)
    {
        List<GameObject> matched = new List<GameObject>();
        foreach (GameObject c in gos)
        {
            matched.AddRange(GetMatches(c, cellForMatchValidator).MatchedCandy);
        }

        return matched.Distinct();
    }

    public MatchesInfo GetMatches(GameObject go, CellForMatchValidator cellForMatchValidator)
    {
        // A piece can belong to both a horizontal and a vertical run. Each direction is tested on
        // its own against Constants.MinimumMatches, so an L or T shape yields both runs.
        MatchesInfo matches = new MatchesInfo();

        // Look for horizontal matches
        IEnumerable<GameObject> horizontal = GetMatchesHorizontally(go, cellForMatchValidator);
        if (horizontal != null)
        {
            matches.AddCandies(horizontal);
        }

        // Now look for vertical matches
        IEnumerable<GameObject> vertical = GetMatchesVertically(go, cellForMatchValidator);
        if (vertical != null)
        {
            matches.AddCandies(vertical);
        }

        return matches;
    }

    /// <summary>
    /// The validator must reject empty cells, because the scans read the piece as soon as a cell
    /// passes.
    /// </summary>
    public delegate bool CellForMatchValidator(int row, int col);

    private IEnumerable<GameObject> GetMatchesHorizontally(GameObject go, CellForMatchValidator cellForMatchValidator)
    {
        // A null piece gives null, which GetMatches skips.
        if (go == null)
        {
            return null;
        }

        // The starting piece is counted without going through the validator; only its neighbours
        // are checked.
        List<GameObject> matched = new List<GameObject> {go};
        Shape shape = go.GetComponent<Shape>();

        // Walking left stops at the first neighbour that the validator rejects, that has another
        // type, or that has a Right wall, which is the wall between it and the cell it was reached
        // from. Example: starting at column 3 with type A, A at columns 2 and 1 and B at column 0,
        // the walk adds columns 2 and 1.
        if (shape.Column != 0)
        {
            // Look to the left
            for (int nextCoords = shape.Column - 1;  nextCoords >= 0; nextCoords--)
            {
                //  If this is in the board
                if (cellForMatchValidator(shape.Row, nextCoords) && !HasWall(shape.Row, nextCoords, WallType.Right) && shapes[shape.Row, nextCoords].GetComponent<Shape>().IsSameType(shape))
                {
                    matched.Add(shapes[shape.Row, nextCoords]);
                }
                else
                {
                    break;
                }
            }
        }

        // Walking right, HasWall maps a Left wall on the neighbour to a Right wall on the cell
        // just left, which is the wall between the two.
        if (shape.Column != layout.Cols - 1)
        {
            // Look to the right
            for (int nextCoords = shape.Column + 1; nextCoords < layout.Cols; nextCoords++)
            {
                //  If this is in the board
                if (cellForMatchValidator(shape.Row, nextCoords) && !HasWall(shape.Row, nextCoords, WallType.Left) && shapes[shape.Row, nextCoords].GetComponent<Shape>().IsSameType(shape))
                {
                    matched.Add(shapes[shape.Row, nextCoords]);
                }
                else
                {
                    break;
                }
            }
        }

        // A run shorter than Constants.MinimumMatches is dropped whole, starting piece included,
        // so an empty result means no match.
        if (matched.Count < Constants.MinimumMatches)
        {
            matched.Clear();
        }

        return matched.Distinct();
    }

    private IEnumerable<GameObject> GetMatchesVertically(GameObject go, CellForMatchValidator cellForMatchValidator)
    {
        if (go == null)
        {
            return null;
        }

        List<GameObject> matched = new List<GameObject> {go};
        Shape shape = go.GetComponent<Shape>();

        // Rows below have lower indexes. Going down, an Up wall on the neighbour blocks the step.
        // Going up, a Down wall on the neighbour, which is the current cell's Up wall, blocks it.
        if (shape.Row != 0)
        {
            // Look down
            for (int nextCoords = shape.Row - 1; nextCoords >= 0; nextCoords--)
            {
                //  If this is in the board
                if (cellForMatchValidator(nextCoords, shape.Column) && !HasWall(nextCoords, shape.Column, WallType.Up) && shapes[nextCoords, shape.Column].GetComponent<Shape>().IsSameType(shape))
                {
                    matched.Add(shapes[nextCoords, shape.Column]);
                }
                else
                {
                    break;
                }
            }
        }

        if (shape.Row != layout.Rows - 1)
        {
            // Look up
            for (int nextCoords = shape.Row + 1; nextCoords < layout.Rows; nextCoords++)
            {
                //  If this is in the board
                if (cellForMatchValidator(nextCoords, shape.Column) && !HasWall(nextCoords, shape.Column, WallType.Down) && shapes[nextCoords, shape.Column].GetComponent<Shape>().IsSameType(shape))
                {
                    matched.Add(shapes[nextCoords, shape.Column]);
                }
                else
                {
                    break;
                }
            }
        }

        if (matched.Count < Constants.MinimumMatches)
        {
            matched.Clear();
        }

        return matched.Distinct();
    }

    public void Remove(GameObject candy)
    {
        // Clears the cell only. The piece object stays alive and keeps its Row and Column.
        shapes[candy.GetComponent<Shape>().Row, candy.GetComponent<Shape>().Column] = null;
    }

    public void Collapse(IEnumerable<int> columns)
    {
        // For each listed column, looks from the bottom for a traversable empty cell, then walks
        // up from it, moving every piece found down with CollapseCandy. A cell that cannot be
        // entered from above ends the walk, and the bottom-up search resumes at that cell.
        // Example: with rows 0 and 1 empty and candies at rows 2 and 3, the candy from row 2 drops
        // to row 0 and the one from row 3 to row 1.
        int rows = layout.Rows;

        foreach (int col in columns)
        {
            for (int i = 0; i < rows - 1; i++)
            {
                if (IsTraspasable(i, col) && IsFreeCell(i, col))
                {
                    for (int j = i + 1; j < rows; j++)
                    {
                        if (!IsTraspasable(j, col, WallType.Down))
                        {
                            // Setting i to j - 1 lets the outer loop's increment restart the
                            // search at the blocking cell j, so pockets above it are handled in
                            // turn.
                            i = j - 1;
                            break;
                        }
                        else if (!IsFreeCell(j, col))
                        {
                            // A top block candy
                            GameObject t = shapes[j, col];
                            // Pieces move in ascending row order, so each one lands on those moved
                            // before it.
                            CollapseCandy(t);
                        }
                    }
                }
            }
        }
    }

    // Check if cell is somewhat verifiable
    public bool IsTraspasable(int row, int column, WallType wall)
    {
        // A traspasable cell is NOT: hidden, fixed (but holds SOME candy), locked (but has some candy), have a wall
        if (IsVisibleCell(row, column)
            && (IsFreeCell(row, column) || !IsFixed(row, column)) && (IsFreeCell(row, column) || IsFallable(row, column))
            && !HasWall(row, column, wall) &&
                                                        (IsFreeCell(row, column) || !IsLocked(row, column))
                                                        && !IsForbidden(row, column) && (IsFreeCell(row, column) || !IsStripeNonFallable(row, column)))
        {
            // Reached when the cell is visible, not electrified, has no wall on the given side,
            // and is either empty or holds a piece that is not fixed, is fallable, is not locked
            // and is not held by a stripe. Cells outside the layout throw from IsVisibleCell.
            return true;
        }
        return false;
    }

    // Check if cell is somewhat verifiable
    public bool IsTraspasable(int row, int column)
    {
        // A traspasable cell is NOT: hidden, fixed (but holds SOME candy), locked (but has some candy), have a wall
        if (IsVisibleCell(row, column) && (IsFreeCell(row, column) || IsFallable(row, column)) &&
            (IsFreeCell(row, column) || !IsFixed(row, column))
                                        && (IsFreeCell(row, column) || !IsLocked(row, column))
                                        && !IsForbidden(row, column) && (IsFreeCell(row, column) || !IsStripeNonFallable(row, column)))
        {
            // Same test without any wall side, used where only the cell's content matters.
            return true;
        }
        return false;
    }

    public bool IsColumnChangeAllowed()
    {
        return ColumnChangeAllowed;
    }

    public bool IsDescendingElement(GameObject candy)
    {
        // Covers keys, strict keys, golden eggs and royal turnips; the extended strict key is not
        // included.
        Shape s = candy.GetComponent<Shape>();
        return s.Type == ShapeType.StrictKey || s.Type == ShapeType.Key || s.Type == ShapeType.GoldenEgg || s.Type == ShapeType.RoyalTurnip;
    }

    public bool ColumnHasDescendingElement(int startingRow, int column)
    {
        // Scans upward from the row above startingRow and stops below the top row, since the bound
        // is Rows - 1; on 9 rows from startingRow 2, it checks rows 3 to 7. A blocking cell or a
        // Down wall ends the scan with false, and the first descending piece gives true.
        // StealCandy and the sideways moves in CollapseCandyOriginal avoid a column that answers
        // true.
        for (int row = startingRow + 1; row < layout.Rows - 1; row++)
        {
            if (!IsTraspasable(row, column))
            {
                return false;
            }
            else if (!IsTraspasable(row, column, WallType.Down))
            {
                return false;
            }
            else if (!IsFreeCell(row, column) && !IsForbidden(row, column) && IsDescendingElement(shapes[row, column]))
            {
                return true;
            }
        }
        return false;
    }

    // Collapse a single candy
    public void CollapseCandy(GameObject candy)
    {
        // Works out where one piece falls in its column, records the cells it passes in its
        // FallPath, then moves the piece on the board. Example: a candy at row 5, with rows 4 and
        // 3 free and an Up wall on row 2, gets the path [5, 4, 3] and ends at row 3.
        Shape s = candy.GetComponent<Shape>();

        // No fall if under affected area
        if (!IsCellInRange(s.Row - 1, s.Column) || (!IsFreeCell(s.Row - 1, s.Column) && IsVisibleCell(s.Row - 1, s.Column)
                                                 && !IsForbidden(s.Row - 1, s.Column)))
        {
            // Nothing moves when the piece is on row 0, or when the cell below holds a visible
            // piece on a non-electrified tile; the path is cleared.
            s.FallPath?.Clear();
            return;
        }

        // Store drop path
        ShapeFallPath dropPath = s.FallPath;
        dropPath.Clear();

        int column = s.Column;
        dropPath.Add(s.Row, s.Column);

        // Search for empty spaces until a wall (depends)
        for (int i = s.Row - 1; i >= 0; i--)
        {
            // Keys and strict keys fall only through traversable, empty cells with no Up wall.
            if (s.Type == ShapeType.Key || s.Type == ShapeType.StrictKey)
            {
                // KEYs only, keys CANNOT go beyond the bottom borders
                if (!IsTraspasable(i, column) || !IsFreeCell(i, column) || !IsTraspasable(i, column, WallType.Up))
                {
                    break;
                }
                else
                {
                    // Direct fall
                    dropPath.Add(i, column);
                }
            }
            else if (s.Type == ShapeType.RoyalTurnip)
            {
                // A royal turnip stops one cell short of a turnip target tile, and does not move
                // at all while it starts on a stripe or stripe-source tile.
                int startRow = candy.GetComponent<Shape>().Row;
                int startCol = candy.GetComponent<Shape>().Column;
                if (IsTraspasable(i, column) && IsFreeCell(i, column) && IsTraspasable(i, column, WallType.Up) && IsBackgroundType(i, column, BackgroundTileType.RoyalTurnipTarget))
                {
                    // Stop right before the target
                    break;
                }
                else if (!IsTraspasable(i, column) || !IsFreeCell(i, column) || !IsTraspasable(i, column, WallType.Up) || IsBackgroundType(startRow, startCol, BackgroundTileType.Stripe) || IsBackgroundType(startRow, startCol, BackgroundTileType.StripeSource))
                {
                    break;
                }
                else
                {
                    // Direct fall
                    dropPath.Add(i, column);
                }
            }
            else if (IsTraspasable(i, column, WallType.Up) && IsFreeCell(i, column) && !IsForbidden(i, column))
            {
                // Direct fall
                dropPath.Add(i, column);
            }
            else
            {
                break;
            }
        }

        // Reposition
        int dropRow = dropPath[dropPath.Count - 1].Item1;
        // The last cell of the path becomes the piece's cell. If nothing was added, that is the
        // start cell and the piece is reassigned in place.
        int dropColumn = dropPath[dropPath.Count - 1].Item2;

        // The old cell is cleared before the new one is set, so a fall of zero cells leaves the
        // piece where it was.
        shapes[s.Row, s.Column] = null;
        shapes[dropRow, dropColumn] = candy;

        s.Assign(dropRow, dropColumn);
    }

    // Collapse a single candy
    public void CollapseCandyOriginal(GameObject candy)
    {
        // Same fall as CollapseCandy, with one addition. When the layout allows column changes and
        // the piece is not a key or golden egg, a piece blocked by an Up wall or an occupied cell
        // may slide one column sideways on that row. A side is taken only when its cell is empty,
        // passes IsTraspasable for that side, and has no descending piece above it.
        Shape s = candy.GetComponent<Shape>();

        // No fall if under affected area
        if (!IsCellInRange(s.Row - 1, s.Column) || (!IsFreeCell(s.Row - 1, s.Column) && IsVisibleCell(s.Row - 1, s.Column)
                                                    && !IsForbidden(s.Row - 1, s.Column)))
        {
            s.FallPath?.Clear();
            return;
        }

        // Store drop path
        ShapeFallPath dropPath = s.FallPath;
        dropPath.Clear();

        int column = s.Column;
        dropPath.Add(s.Row, s.Column);

        // Search for empty spaces until a wall (depends)
        for (int i = s.Row - 1; i >= 0; i--)
        {
            // Keys here check only traversability and emptiness, not an Up wall.
            if (s.Type == ShapeType.Key || s.Type == ShapeType.StrictKey)
            {
                // KEYs only, keys CANNOT go beyond the bottom borders
                if (!IsTraspasable(i, column) || !IsFreeCell(i, column))
                {
                    break;
                }
                else
                {
                    // Direct fall
                    dropPath.Add(i, column);
                }
            }
            else if (!IsTraspasable(i, column, WallType.Up))
            {
                // There is a wall above
                // Check column changes
                if(!(IsColumnChangeAllowed() && !IsAnyKey(s.Row, s.Column) && !IsGoldenEgg(s.Row, s.Column)))
                {
                    break;
                }

                // Decide randomly, FIRST which vertice to check
                int firstCheck = UnityEngine.Random.value > 0.5f ? 1 : -1;

                // Random.value above 0.5 tries column + 1 first, otherwise column - 1; the other
                // side is the fallback.
                if ((IsCellInRange(i, column) && IsTraspasable(i, column, WallType.Up)) || (IsCellInRange(i, column + firstCheck) && IsTraspasable(i, column + firstCheck, WallType.Up)))
                {
                    if (IsCellInRange(i, column + firstCheck))
                    {
                        // Check a random horizontal direction
                        // First option: if we can go to the right (randomly chosen)
                        if (IsTraspasable(i, column + firstCheck, firstCheck == 1 ? WallType.Right : WallType.Left) && IsFreeCell(i, column + firstCheck) && !ColumnHasDescendingElement(i, column + firstCheck))
                        {
                            // Direct fall
                            dropPath.Add(i, column + firstCheck);
                            // After a slide, the scan continues down the new column.
                            column += firstCheck;
                            continue;
                        }
                    }
                }

                // Second option: if we can go to the left (randomly chosen)
                if ((IsCellInRange(i, column) && IsTraspasable(i, column, WallType.Up)) || (IsCellInRange(i, column - firstCheck) && IsTraspasable(i, column - firstCheck, WallType.Up)))
                {
                    if (IsCellInRange(i, column - firstCheck) && IsTraspasable(i, column - firstCheck, firstCheck == 1 ? WallType.Left : WallType.Right) && IsFreeCell(i, column - firstCheck) && !ColumnHasDescendingElement(i, column - firstCheck))
                    {
                        // Direct fall
                        dropPath.Add(i, column - firstCheck);
                        column -= firstCheck;
                        continue;
                    }
                }

                // If neither side works, the fall ends at the last cell in the path.
                break;
            }
            else if (IsFreeCell(i, column) && !IsForbidden(i, column))
            {
                // Direct fall
                dropPath.Add(i, column);
            }
            else
            {
                // There is a wall above
                // Check column changes
                if(!(IsColumnChangeAllowed() && !IsAnyKey(s.Row, s.Column) && !IsGoldenEgg(s.Row, s.Column)))
                {
                    break;
                }

                // Decide randomly, FIRST which vertice to check
                int firstCheck = UnityEngine.Random.value > 0.5f ? 1 : -1;
                
                if ((IsCellInRange(i, column) && IsTraspasable(i, column, WallType.Up)) || (IsCellInRange(i, column + firstCheck) && IsTraspasable(i, column + firstCheck, WallType.Up)))
                {
                    if (IsCellInRange(i, column + firstCheck))
                    {
                        // Check a random horizontal direction
                        // First option: if we can go to the right (randomly chosen)
                        if (IsTraspasable(i, column + firstCheck, firstCheck == 1 ? WallType.Right : WallType.Left) && IsFreeCell(i, column + firstCheck) && !ColumnHasDescendingElement(i, column + firstCheck))
                        {
                            // Direct fall
                            dropPath.Add(i, column + firstCheck);
                            column += firstCheck;
                            continue;
                        }
                    }
                }

                // Second option: if we can go to the left (randomly chosen)
                if ((IsCellInRange(i, column) && IsTraspasable(i, column, WallType.Up)) || (IsCellInRange(i, column - firstCheck) && IsTraspasable(i, column - firstCheck, WallType.Up)))
                {
                    if (IsCellInRange(i, column - firstCheck) && IsTraspasable(i, column - firstCheck, firstCheck == 1 ? WallType.Left : WallType.Right) && IsFreeCell(i, column - firstCheck) && !ColumnHasDescendingElement(i, column - firstCheck))
                    {
                        // Direct fall
                        dropPath.Add(i, column - firstCheck);
                        column -= firstCheck;
                        continue;
                    }
                }

                break;
            }
        }

        // Reposition
        int dropRow = dropPath[dropPath.Count - 1].Item1;
        int dropColumn = dropPath[dropPath.Count - 1].Item2;

        shapes[s.Row, s.Column] = null;
        shapes[dropRow, dropColumn] = candy;

        s.Assign(dropRow, dropColumn);
    }

    public bool IsBottomCell(int row, int column)
    {
        // Linear search of bottomCells, so only the cells recorded at setup count.
        foreach (var (bcRow, bcColumn) in bottomCells)
        {
            if (bcRow == row && bcColumn == column)
            {
                return true;
            }
        }

        return false;
    }

    public bool HasSomethingAbove(int row, int column)
    {
        // Counts pieces above that could fall: occupied, fallable, not fixed and not on an
        // electrified tile. The piece test runs before the blocking test, so the first blocking
        // cell's own piece still counts; a fallable candy with a Down wall right above gives true.
        int count = 0;
        for (int i = row + 1; i < layout.Rows; i++)
        {
            if (!IsFreeCell(i, column) && IsFallable(i, column) && !IsFixed(i, column) && !IsForbidden(i, column))
            {
                count++;
            }
            if (!IsTraspasable(i, column, WallType.Down))
            {
                break;
            }
        }
        return count > 0;
    }

    public (int, int) GetFirstFreeCellAbove(int row, int col)
    {
        // Walks up until a cell cannot be entered from above, and returns the first empty cell on
        // the way, or (-1, -1). The blocking test comes first, so an empty cell with a Down wall
        // is not returned.
        for (int i = row + 1; i < layout.Rows; i++)
        {
            if (!IsTraspasable(i, col, WallType.Down))
            {
                break;
            }
            if (IsFreeCell(i, col))
            {
                return (i, col);
            }
        }

        return (-1, -1);
    }

    public void FindCellsInWallElectrical()
    {
        // The previous set moves to the buffer, and each cell found again is removed from it.
        // Afterwards the buffer holds only the cells that stopped being electrified.
        cellsInWallElectricalBuffer.Clear();
        cellsInWallElectricalBuffer.AddRange(cellsInWallElectrical);

        cellsInWallElectrical.Clear();

        foreach ((int startRow, int startCol, int endRow, int endCol) in wallElectrical)
        {
            // Equal start and end rows mean a horizontal segment; anything else is walked along
            // startCol as a vertical one.
            if(startRow == endRow)
            {
                int refRow = startRow;

                int minCol = Mathf.Min(startCol, endCol);
                int maxCol = Mathf.Max(startCol, endCol);

                for(int col = minCol; col <= maxCol; col++)
                {
                    // Endpoints are always taken. An inner cell holding a non-regular piece, or an
                    // object without Shape, stops the walk. Example: segment [2, 1] to [2, 5] with
                    // a crate at [2, 3] electrifies only [2, 1] and [2, 2].
                    if(!(refRow == startRow && col == startCol) &&
                       !(refRow == endRow && col == endCol) && 
                       (shapes[refRow, col] != null && (shapes[refRow, col].GetComponent<Shape>() == null || !ShapeTypeUtilities.IsRegularShape(shapes[refRow, col].GetComponent<Shape>().Type))))
                    {
                        break;
                    }

                    cellsInWallElectrical.Add((refRow, col));
                    cellsInWallElectricalBuffer.Remove((refRow, col));
                }
            }
            else
            {
                int refCol = startCol;

                int minRow = Mathf.Min(startRow, endRow);
                int maxRow = Mathf.Max(startRow, endRow);

                for(int row = minRow; row <= maxRow; row++)
                {
                    if(!(row == startRow && refCol == startCol) &&
                       !(row == endRow && refCol == endCol) &&
                        (shapes[row, refCol] != null && (shapes[row, refCol].GetComponent<Shape>() == null || !ShapeTypeUtilities.IsRegularShape(shapes[row, refCol].GetComponent<Shape>().Type))))
                    {
                        break;
                    }

                    cellsInWallElectrical.Add((row, refCol));
                    cellsInWallElectricalBuffer.Remove((row, refCol));
                }
            }
        }
    }

    private void CreateElectricalWalls()
    {
        // Used during level setup. Electrified cells get the electrical tile, and their pieces go
        // straight back to the pool without passing through the analyzer. The restore loop finds
        // nothing here because FillExtras emptied the previous set first.
        FindCellsInWallElectrical();

        // Create new walls
        foreach ((int row, int col) in cellsInWallElectrical)
        {
            if (!IsCellInRange(row, col))
            {
                Debug.LogWarning($"Out-of-bound wall-electrical: {row}, {col}");
                continue;
            }
            
            // Create the appropriate background
            SetBackground(row, col, BackgroundSet.Entry.ELECTRICALPATH_BACKGROUND, true);

            // Clear shape as well
            if (shapes[row, col] != null)
            {
                shapes[row, col].ReturnToSuperPool();
            }
            shapes[row, col] = null;
        }

        // Restore old walls
        foreach ((int row, int col) in cellsInWallElectricalBuffer)
        {
            // Create the appropriate background
            SetDefaultBackground(row, col, true);
        }
    }

    public void UpdateElectricalWalls()
    {
        // Used during play after the board changes. Each electrified cell gets a fresh electrical
        // tile, even if it already had one, and any piece there is destroyed through
        // analyzer.DestroySingleCandy. Cells no longer electrified get the default tile back
        // before decoExt animates the result.
        FindCellsInWallElectrical();

        // Create new walls
        foreach ((int row, int col) in cellsInWallElectrical)
        {
            // Create the appropriate background
            SetBackground(row, col, BackgroundSet.Entry.ELECTRICALPATH_BACKGROUND, true);

            // Clear shape as well
            if (shapes[row, col] != null)
            {
                analyzer.DestroySingleCandy(shapes[row, col], false);
            }
        }

        // Restore old walls
        foreach ((int row, int col) in cellsInWallElectricalBuffer)
        {
            // Create the appropriate background
            SetDefaultBackground(row, col, true);
        }

        // Animate and stuff
        decoExt.UpdateElectricalWalls();
    }

    public int GetShapeCount(ShapeType shapeType)
    {
        // Counts over the layout only; empty cells and objects without Shape are skipped.
        int count = 0;

        for (int i = 0; i < layout.Rows; i++)
        {
            for (int j = 0; j < layout.Cols; j++)
            {
                if (shapes[i, j] == null || shapes[i, j].GetComponent<Shape>() == null || shapes[i, j].GetComponent<Shape>().Type != shapeType)
                {
                    continue;
                }

                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Shared result list for every query below, and each query clears it. A list returned by
    /// GetAllShapes or GetAllBackgrounds changes on the next query, so copy it if it must be kept.
    /// </summary>
    private readonly List<GameObject> validCellsWithCondition = new List<GameObject>();

    private void LoadValidCells(Func<(int, int), bool> filter)
    {
        // Scans row by row from row 0, left to right, adding shapes[i, j] for each cell the filter
        // accepts. An accepted empty cell adds null.
        validCellsWithCondition.Clear();

        for (int i = 0; i < layout.Rows; i++)
        {
            for (int j = 0; j < layout.Cols; j++)
            {
                if (!filter((i, j)))
                {
                    continue;
                }

                validCellsWithCondition.Add(shapes[i, j]);
            }
        }
    }

    private void LoadValidBackgrounds(Func<(int, int), bool> filter)
    {
        // Same scan, but adds the tile instead of the piece.
        validCellsWithCondition.Clear();

        for (int i = 0; i < layout.Rows; i++)
        {
            for (int j = 0; j < layout.Cols; j++)
            {
                if (!filter((i, j)))
                {
                    continue;
                }

                validCellsWithCondition.Add(backgrounds[i, j]);
            }
        }
    }

    public GameObject GetRandomRock()
    {
        // The query keeps the first item of the shuffled list, or returns null when no visible
        // rock exists.
        LoadValidCells(e => !IsFreeCell(e.Item1, e.Item2) && IsVisibleCell(e.Item1, e.Item2) && IsShapeType(e.Item1, e.Item2, ShapeType.Rock));
        foreach (GameObject g in from e in validCellsWithCondition.Shuffle() where true select e)
            return g;
        

        return null;
    }

    public GameObject GetRandomGlobeFishTarget()
    {
        // Candidates are visible, unlocked cells that are empty or hold a matchable piece outside
        // the last swap's matches. An empty cell enters the list as null.
        LoadValidCells(e => IsVisibleCell(e.Item1, e.Item2)
                     && !IsLocked(e.Item1, e.Item2)
                        && (IsFreeCell(e.Item1, e.Item2)
                     || (IsMatchableCell(e.Item1, e.Item2) && !swapper.IsShapeInLastSwapMatches(shapes[e.Item1, e.Item2])))
                     );
        foreach (GameObject g in validCellsWithCondition.Shuffle()) return g;

        return null;
    }

    public GameObject GetRandomGlobeFish3Target(List<(int, int)> forbidden)
    {
        LoadValidCells(e => IsVisibleCell(e.Item1, e.Item2) 
                     && !IsLocked(e.Item1, e.Item2) && (IsFreeCell(e.Item1, e.Item2)  
                     || (IsMatchableCell(e.Item1, e.Item2) && !swapper.IsShapeInLastSwapMatches(shapes[e.Item1, e.Item2]))));
        foreach (GameObject g in validCellsWithCondition.Shuffle())
        {
            if (g == null)
            {
                continue;
            }

            int row = g.GetComponent<Shape>().Row;
            int col = g.GetComponent<Shape>().Column;

            // A piece qualifies only away from the edges, where row >= 3 and Rows - row > 3, which
            // on 9 rows means rows 3 to 5. It must also be regular, not on a loop-path tile, not
            // under a leaf, not in forbidden, with no invisible or outside neighbour, and not
            // trapped according to the analyzer.
            if(!forbidden.Contains((row, col)) && layout.Rows - row > 3 && row >= 3 && ShapeTypeUtilities.IsRegularShape(g.GetComponent<Shape>().Type) && !IsBackgroundType(row, col, BackgroundTileType.LoopPath)
            && !IsLeaf(row, col) 
            && !neighborMatches.InvisibleOrOOBInNeighbors(row, col)
            && !analyzer.IsTrapped((row, col)))
            {
                Debug.Log($"Move fish to {row}, {col}");
                return g;
            }
        }

        return null;
    }

    public bool IsAdjacentToBackground(int row, int col, BackgroundTileType bk)
    {
        // Checks the four orthogonal neighbours that lie inside the layout; diagonals do not
        // count.
        if(IsCellInRange(row, col - 1) && IsBackgroundType(row, col - 1, bk))
        {
            return true;
        }

        if(IsCellInRange(row, col + 1) && IsBackgroundType(row, col + 1, bk))
        {
            return true;
        }

        if(IsCellInRange(row - 1, col) && IsBackgroundType(row - 1, col, bk))
        {
            return true;
        }

        if(IsCellInRange(row + 1, col) && IsBackgroundType(row + 1, col, bk))
        {
            return true;
        }

        return false;
    }
    
    public bool IsAdjacentToShape(int row, int col, ShapeType shape)
    {
        if(IsCellInRange(row, col - 1) && IsShapeType(row, col - 1, shape))
        {
            return true;
        }

        if(IsCellInRange(row, col + 1) && IsShapeType(row, col + 1, shape))
        {
            return true;
        }

        if(IsCellInRange(row - 1, col) && IsShapeType(row - 1, col, shape))
        {
            return true;
        }

        if(IsCellInRange(row + 1, col) && IsShapeType(row + 1, col, shape))
        {
            return true;
        }

        return false;
    }
    
    public GameObject GetRandomRegularShapeTarget()
    {
        // Excludes fish-path tiles and their neighbours, stars, and cells next to avatars, smelly
        // fish or boss bombs. The remaining cells must be empty or hold a matchable regular piece
        // outside the last swap's matches.
        LoadValidCells(e => IsVisibleCell(e.Item1, e.Item2)
                     && !IsLocked(e.Item1, e.Item2) && !IsBackgroundType(e.Item1, e.Item2, BackgroundTileType.FishPath)
                     && !IsStar(e.Item1, e.Item2)
                     && !IsAdjacentToBackground(e.Item1, e.Item2, BackgroundTileType.FishPath)
                     && !IsAdjacentToShape(e.Item1, e.Item2, ShapeType.Avatar)
                     && (IsFreeCell(e.Item1, e.Item2)
                         || (IsMatchableCell(e.Item1, e.Item2) && ShapeTypeUtilities.IsRegularShape(shapes[e.Item1, e.Item2].GetComponent<Shape>().Type) && !swapper.IsShapeInLastSwapMatches(shapes[e.Item1, e.Item2])))
                         && !IsAdjacentToShape(e.Item1, e.Item2, ShapeType.Avatar)
                         && !IsAdjacentToShape(e.Item1, e.Item2, ShapeType.SmellyFish)
                         && !IsAdjacentToShape(e.Item1, e.Item2, ShapeType.BossBomb));
        foreach (GameObject g in validCellsWithCondition.Shuffle()) return g;
        return null;
    }

    public GameObject GetBattleShooterTarget(GameObject shooter)
    {
        // The shooter argument is not consulted; the boss is always the target.
        return GetBossAsTarget();
    }

    public GameObject GetBossAsTarget()
    {
        return boss.gameObject;
    }

    public GameObject GetBattleAux(int index)
    {
        return battleAuxs[index].gameObject;
    }

    public GameObject GetPlayerAsTarget()
    {
        return player.gameObject;
    }

    public GameObject GetAnyShape(ShapeType shapeType)
    {
        // Returns the first match in the bottom-to-top scan, so the lowest row wins, then the
        // leftmost column.
        LoadValidCells(e => !IsFreeCell(e.Item1, e.Item2) && IsVisibleCell(e.Item1, e.Item2)
                            && IsShapeType(e.Item1, e.Item2, shapeType));
        if (validCellsWithCondition.Count > 0)
        {
            return validCellsWithCondition[0];
        }
        return null;
    }

    public GameObject GetAnyShapeNearMiddle(ShapeType shapeType)
    {
        LoadValidCells(e => !IsFreeCell(e.Item1, e.Item2) && IsVisibleCell(e.Item1, e.Item2)
                            && IsShapeType(e.Item1, e.Item2, shapeType));
        if (validCellsWithCondition.Count > 0)
        {
            GameObject target = null;
            int dist = int.MaxValue;
            // The middle is (Rows / 2, Cols / 2) in integer division, and the strict < keeps the
            // earliest piece in scan order on ties. Example: on 9 rows and 8 columns the middle is
            // [4, 4], and a piece at [2, 5] is at distance 3.
            int controlRow = layout.Rows / 2;
            int controlCol = layout.Cols / 2;
            foreach (GameObject go in validCellsWithCondition)
            {
                int row = go.GetComponent<Shape>().Row;
                int col = go.GetComponent<Shape>().Column;
                int myDist = UtilitySessions.Manhattan((row, col), (controlRow, controlCol));
                if (myDist < dist)
                {
                    dist = myDist;
                    target = go;
                }
            }

            return target;
        }
        return null;
    }

    public GameObject GetAnyShapeInRow(ShapeType shapeType, int targetRow)
    {
        // Returns the leftmost matching piece in targetRow, or null.
        LoadValidCells(e => !IsFreeCell(e.Item1, e.Item2) && IsVisibleCell(e.Item1, e.Item2)
                            && IsShapeType(e.Item1, e.Item2, shapeType));
        if (validCellsWithCondition.Count > 0)
        {
            foreach (GameObject go in validCellsWithCondition)
            {
                if (go.GetComponent<Shape>().Row == targetRow)
                {
                    return go;
                }
            }
        }
        return null;
    }

    public GameObject GetAnyShapeInColumn(ShapeType shapeType, int targetColumn)
    {
        // Returns the lowest matching piece in targetColumn, or null.
        LoadValidCells(e => !IsFreeCell(e.Item1, e.Item2) && IsVisibleCell(e.Item1, e.Item2)
                            && IsShapeType(e.Item1, e.Item2, shapeType));
        if (validCellsWithCondition.Count > 0)
        {
            foreach (GameObject go in validCellsWithCondition)
            {
                if (go.GetComponent<Shape>().Column == targetColumn)
                {
                    return go;
                }
            }
        }
        return null;
    }

    public GameObject GetAnyShape2(ShapeType shapeType, List<GameObject> referenceObjects)
    {
        // Returns the first matching piece in scan order that is not already in referenceObjects.
        LoadValidCells(e => !IsFreeCell(e.Item1, e.Item2) && IsVisibleCell(e.Item1, e.Item2)
                            && IsShapeType(e.Item1, e.Item2, shapeType));
        if (validCellsWithCondition.Count > 0)
        {
            foreach (GameObject go in validCellsWithCondition)
            {
                if (!referenceObjects.Contains(go))
                {
                    return go;
                }
            }
        }
        return null;
    }

    public GameObject GetBackgroundNearMiddle(BackgroundTileType bkType)
    {
        // Same nearest-to-middle choice as GetAnyShapeNearMiddle, but over tiles and using each
        // tile's own Row and Column.
        LoadValidBackgrounds(e => IsVisibleCell(e.Item1, e.Item2) && IsBackgroundType(e.Item1, e.Item2, bkType));
        if (validCellsWithCondition.Count > 0)
        {
            GameObject target = null;
            int dist = int.MaxValue;
            int controlRow = layout.Rows / 2;
            int controlCol = layout.Cols / 2;
            foreach (GameObject go in validCellsWithCondition)
            {
                int row = go.GetComponent<BackgroundTile>().Row;
                int col = go.GetComponent<BackgroundTile>().Column;
                int myDist = UtilitySessions.Manhattan((row, col), (controlRow, controlCol));
                if (myDist < dist)
                {
                    dist = myDist;
                    target = go;
                }
            }

            return target;
        }
        return null;
    }

    public GameObject GetAnyRegularNonFallable()
    {
        // Finds a regular, matchable piece that cannot fall, such as a piece FillExtras padlocked.
        LoadValidCells(e => IsMatchableCell(e.Item1, e.Item2) && !IsFallable(e.Item1, e.Item2) && ShapeTypeUtilities.IsRegularShape(shapes[e.Item1, e.Item2].GetComponent<Shape>().Type));
        if (validCellsWithCondition.Count > 0)
        {
            return validCellsWithCondition[0];
        }
        return null;
    }

    public GameObject GetAnyStar()
    {
        // Counts both star pieces and tiles with a star flag. The list holds the piece at each
        // such cell, which is null for a flagged tile with no piece.
        LoadValidCells(e => IsVisibleCell(e.Item1, e.Item2) && IsStar(e.Item1, e.Item2));
        if (validCellsWithCondition.Count > 0)
        {
            return validCellsWithCondition[0];
        }
        return null;
    }
    
    public GameObject GetAnyLeaf()
    {
        // The list holds the piece under the leaf, not the leaf object kept in leaves.
        LoadValidCells(e => IsVisibleCell(e.Item1, e.Item2) && IsLeaf(e.Item1, e.Item2));
        if (validCellsWithCondition.Count > 0)
        {
            return validCellsWithCondition[0];
        }
        return null;
    }

    public GameObject GetAnyLeafNearMiddle()
    {
        LoadValidCells(e => IsVisibleCell(e.Item1, e.Item2) && IsLeaf(e.Item1, e.Item2));
        if (validCellsWithCondition.Count > 0)
        {
            GameObject target = null;
            int dist = int.MaxValue;
            int controlRow = layout.Rows / 2;
            int controlCol = layout.Cols / 2;
            foreach (GameObject go in validCellsWithCondition)
            {
                int row = go.GetComponent<Shape>().Row;
                int col = go.GetComponent<Shape>().Column;
                int myDist = UtilitySessions.Manhattan((row, col), (controlRow, controlCol));
                if (myDist < dist)
                {
                    dist = myDist;
                    target = go;
                }
            }

            return target;
        }
        return null;
    }

    public GameObject GetAnyPadlockNearMiddle()
    {
        // Picks visible cells whose piece is not fallable, which includes padlocked pieces.
        LoadValidCells(e => IsVisibleCell(e.Item1, e.Item2) && !IsFreeCell(e.Item1, e.Item2) && !IsFallable(e.Item1, e.Item2));
        if (validCellsWithCondition.Count > 0)
        {
            GameObject target = null;
            int dist = int.MaxValue;
            int controlRow = layout.Rows / 2;
            int controlCol = layout.Cols / 2;
            foreach (GameObject go in validCellsWithCondition)
            {
                int row = go.GetComponent<Shape>().Row;
                int col = go.GetComponent<Shape>().Column;
                int myDist = UtilitySessions.Manhattan((row, col), (controlRow, controlCol));
                if (myDist < dist)
                {
                    dist = myDist;
                    target = go;
                }
            }

            return target;
        }
        return null;
    }


    public GameObject GetAnyWallNearMiddle()
    {
        // Selects cells with a breakable wall on any side, including walls stored on the cell
        // below or to the left, and returns the piece in the nearest such cell.
        LoadValidCells(e => IsVisibleCell(e.Item1, e.Item2) && HasWallBreak(e.Item1, e.Item2));
        if (validCellsWithCondition.Count > 0)
        {
            GameObject target = null;
            int dist = int.MaxValue;
            int controlRow = layout.Rows / 2;
            int controlCol = layout.Cols / 2;
            foreach (GameObject go in validCellsWithCondition)
            {
                int row = go.GetComponent<Shape>().Row;
                int col = go.GetComponent<Shape>().Column;
                int myDist = UtilitySessions.Manhattan((row, col), (controlRow, controlCol));
                if (myDist < dist)
                {
                    dist = myDist;
                    target = go;
                }
            }

            return target;
        }
        return null;
    }

    public GameObject GetAnyBackground(BackgroundTileType bkType)
    {
        LoadValidBackgrounds(e => IsVisibleCell(e.Item1, e.Item2) && IsBackgroundType(e.Item1, e.Item2, bkType));
        if (validCellsWithCondition.Count > 0)
        {
            return validCellsWithCondition[0];
        }
        return null;
    }

    public GameObject GetAnyBackground(BackgroundTileType bkType, int index)
    {
        LoadValidBackgrounds(e => IsVisibleCell(e.Item1, e.Item2) && IsBackgroundType(e.Item1, e.Item2, bkType));
        if (validCellsWithCondition.Count > 0)
        {
            // index must be below the number of matching tiles, which follow the bottom-to-top
            // scan order.
            return validCellsWithCondition[index];
        }
        return null;
    }

    public GameObject GetAnyBackgroundLast(BackgroundTileType bkType)
    {
        LoadValidBackgrounds(e => IsVisibleCell(e.Item1, e.Item2) && IsBackgroundType(e.Item1, e.Item2, bkType));
        if (validCellsWithCondition.Count > 0)
        {
            // The last tile in scan order, meaning the highest row and then the rightmost column.
            return validCellsWithCondition.Last();
        }
        return null;
    }

    public List<GameObject> GetAllShapes(ShapeType shapeType)
    {
        LoadValidCells(e => !IsFreeCell(e.Item1, e.Item2) && IsVisibleCell(e.Item1, e.Item2)
                            && IsShapeType(e.Item1, e.Item2, shapeType));
        // Returns the shared list itself, not a copy.
        return validCellsWithCondition;
    }

    public List<GameObject> GetAllBackgrounds(BackgroundTileType bkType)
    {
        LoadValidBackgrounds(e => IsVisibleCell(e.Item1, e.Item2) && IsBackgroundType(e.Item1, e.Item2, bkType));
        return validCellsWithCondition;
    }

    public bool StealCandy(int row, int col)
    {
        // Fills [row, col] by pulling a piece diagonally down from row + 1 in a neighbouring
        // column, trying a random side first. Example: for [2, 3] with a first try of +1, it
        // checks [3, 4] and then [3, 2].
        if (!IsCellInRange(row, col))
        {
            return false;
        }

        int firstTry = UnityEngine.Random.value > 0.5f ? 1 : -1;
        int stealCol = -1;

        // The donor must be matchable, not a key, egg or turnip, pass IsTraspasable for the side
        // it leaves, and have no descending piece above it in its column. Also, the cell above the
        // target or the donor must pass IsTraspasable for the Down side.
        if (IsMatchableCell(row + 1, col + firstTry) && !IsGoldenEgg(row + 1, col + firstTry) && !IsAnyKey(row + 1, col + firstTry) && !IsRoyalTurnip(row + 1, col + firstTry) &&
            IsTraspasable(row + 1, col + firstTry, firstTry == 1 ? WallType.Right : WallType.Left)
            && (IsTraspasable(row + 1, col, WallType.Down) || IsTraspasable(row + 1, col + firstTry, WallType.Down))
            && !(ColumnHasDescendingElement(row, col + firstTry)))
        {
            // The target is appended to the donor's FallPath; earlier entries are not replaced.
            shapes[row + 1, col + firstTry].GetComponent<Shape>().FallPath.Add(row, col);
            stealCol = col + firstTry;
        }
        else if (IsMatchableCell(row + 1, col - firstTry) && !IsGoldenEgg(row + 1, col - firstTry) && !IsAnyKey(row + 1, col - firstTry) && !IsRoyalTurnip(row + 1, col - firstTry) && IsTraspasable(row + 1, col - firstTry, firstTry == 1 ? WallType.Left : WallType.Right)
            && (IsTraspasable(row + 1, col, WallType.Down) || IsTraspasable(row + 1, col - firstTry, WallType.Down))
            && !(ColumnHasDescendingElement(row, col - firstTry)))
        {
            shapes[row + 1, col - firstTry].GetComponent<Shape>().FallPath.Add(row, col);
            stealCol = col - firstTry;
        }

        // Only one piece moves per call, and true reports that a steal happened.
        if (stealCol > -1)
        {
            GameObject go = shapes[row + 1, stealCol];
            shapes[row + 1, stealCol] = null;
            shapes[row, col] = go;

            go.GetComponent<Shape>().Assign(row, col);

            return true;
        }

        return false;
    }

    public bool IsVerticallyRefillableCell(int startingRow, int column)
    {
        // Walks up from the row above startingRow. A hidden or electrified cell, a Down wall, or a
        // fixed, non-fallable or stripe-held piece answers false. The first regular or descending
        // piece answers true, and reaching the top through empty cells also answers true. Example:
        // with rows 4 and 5 empty above row 3 and a candy at row 6, the answer is true.
        for (int i = startingRow + 1; i < layout.Rows; i++)
        {
            if (!IsVisibleCell(i, column) || IsForbidden(i, column) || HasWall(i, column, WallType.Down))
            {
                return false;
            }

            if (!IsFreeCell(i, column) && IsFixed(i, column))
            {
                return false;
            }

            if (!IsFreeCell(i, column) && !IsFallable(i, column))
            {
                return false;
            }

            if (!IsFreeCell(i, column) && IsStripe(i, column) && !IsFallableFromStripe(i, column))
            {
                return false;
            }

            if (!IsFreeCell(i, column) && ShapeTypeUtilities.IsRegularShape(shapes[i, column].GetComponent<Shape>().Type))
            {
                return true;
            }

            if (!IsFreeCell(i, column) && IsDescendingElement(shapes[i, column]))
            {
                return true;
            }
        }

        return true;
    }

    public IEnumerable<GameObject> GetEntireRow(GameObject go)
    {
        List<GameObject> l = new List<GameObject>();
        int row = go.GetComponent<Shape>().Row;

        // Collects the pieces in the row that are matchable and traversable and are not chargers,
        // keys, eggs or turnips; everything else in the row is left out.
        for (int i = 0; i < layout.Cols; i++)
        {
            if (!IsFreeCell(row, i) && IsMatchableCell(row, i)
                && IsTraspasable(row, i) && !IsChargable(row, i)
                && !IsAnyKey(row, i) && !IsGoldenEgg(row, i) && !IsRoyalTurnip(row, i))
            {
                l.Add(shapes[row, i]);
            }
        }

        return l;
    }

    public IEnumerable<GameObject> GetEntireColumn(GameObject go)
    {
        List<GameObject> l = new List<GameObject>();
        int col = go.GetComponent<Shape>().Column;

        // Column version of GetEntireRow. It lists its checks directly instead of calling
        // IsMatchableCell, so a falling piece is still collected here.
        for (int i = 0; i < layout.Rows; i++)
        {
            if (!IsFreeCell(i, col) && !IsForbidden(i, col) && !IsLeaf(i, col)
                && IsTraspasable(i, col) && !IsChargable(i, col)
                && !IsAnyKey(i, col) && !IsGoldenEgg(i, col) && !IsRoyalTurnip(i, col))
            {
                l.Add(shapes[i, col]);
            }
        }

        return l;
    }

    public IEnumerable<GameObject> GetEntireRowWithChargers(GameObject go)
    {
        List<GameObject> l = new List<GameObject>();
        int row = go.GetComponent<Shape>().Row;

        // Per cell, a leaf is taken instead of whatever it covers. Otherwise a crate, a rock or
        // any non-fallable piece is taken, otherwise a tinted tile. Only when none of these
        // applies is a charger or a plain qualifying piece added, so each cell adds at most one
        // object.
        for (int i = 0; i < layout.Cols; i++)
        {
            if(IsCellInRange(row, i))
            {
                if(IsLeaf(row, i))
                {
                    l.Add(leaves[row, i]);
                    continue;
                }
                else if(IsCrate(row, i) || IsShapeType(row, i, ShapeType.Rock) || (!IsFreeCell(row, i) && !IsFallable(row, i)))
                {
                    l.Add(shapes[row, i]);
                    continue;
                }
                else if(IsBackgroundType(row, i, BackgroundTileType.Tinted))
                {
                    l.Add(backgrounds[row, i]);
                    continue;
                }
            }

            if (!IsFreeCell(row, i))
            {
                if (IsChargable(row, i))
                {
                    l.Add(shapes[row, i]);
                }
                else if(IsMatchableCell(row, i) && IsTraspasable(row, i)
                    && !IsAnyKey(row, i) && !IsGoldenEgg(row, i) && !IsRoyalTurnip(row, i))
                {
                    l.Add(shapes[row, i]);
                }
            }
        }

        return l;
    }

    public IEnumerable<GameObject> GetEntireColumnWithChargers(GameObject go)
    {
        List<GameObject> l = new List<GameObject>();
        int col = go.GetComponent<Shape>().Column;

        // Same per-cell priority as GetEntireRowWithChargers, applied along the column.
        for (int i = 0; i < layout.Rows; i++)
        {
            if (IsCellInRange(i, col))
            {
                if(IsLeaf(i, col))
                {
                    l.Add(leaves[i, col]);
                    continue;
                }
                else if(IsCrate(i, col) || IsShapeType(i, col, ShapeType.Rock) || (!IsFreeCell(i, col) && !IsFallable(i, col)))
                {
                    l.Add(shapes[i, col]);
                    continue;
                }
                else if(IsBackgroundType(i, col, BackgroundTileType.Tinted))
                {
                    l.Add(backgrounds[i, col]);
                    continue;
                }
            }

            if (!IsFreeCell(i, col))
            {
                if (IsChargable(i, col))
                {
                    l.Add(shapes[i, col]);
                }
                else if(!IsForbidden(i, col) && !IsLeaf(i, col) && IsTraspasable(i, col)
                    && !IsAnyKey(i, col) && !IsGoldenEgg(i, col) && !IsRoyalTurnip(i, col))
                {
                    l.Add(shapes[i, col]);
                }
            }
        }

        return l;
    }

    public bool IsValidForPowerUpDestruction(int row, int column)
    {
        // IsMatchableCell range-checks first, so positions outside the board simply answer false.
        return IsMatchableCell(row, column) && IsTraspasable(row, column) && !IsFreeCell(row, column)
                                            && !IsChargable(row, column) && !IsAnyKey(row, column) && !IsGoldenEgg(row, column)
                                            && !IsRoyalTurnip(row, column);
    }

    /// <summary>
    /// Scratch buffer for the 3x3 queries, rewritten on each call.
    /// </summary>
    private readonly ValueTuple<int,int>[] area3x3 = new ValueTuple<int, int>[9];

    public IEnumerable<GameObject> GetSquare3x3(GameObject candy)
    {
        List<GameObject> res = new List<GameObject>();

        // Get bottom left
        int row = candy.GetComponent<Shape>().Row;
        int col = candy.GetComponent<Shape>().Column;

        // Offsets run from the row above down to the row below, each row left to right, and cells
        // beyond the board are dropped by the validity test. Example: a candy at [0, 0] can yield
        // only [1, 0], [1, 1], [0, 0] and [0, 1].
        area3x3[0] = (row + 1, col - 1);
        area3x3[1] = (row + 1, col);
        area3x3[2] = (row + 1, col + 1);
        area3x3[3] = (row, col - 1);
        area3x3[4] = (row, col);
        area3x3[5] = (row, col + 1);
        area3x3[6] = (row - 1, col - 1);
        area3x3[7] = (row - 1, col);
        area3x3[8] = (row - 1, col + 1);

        foreach ((int bomb_row, int bomb_col) in area3x3)
        {
            if (IsValidForPowerUpDestruction(bomb_row, bomb_col))
            {
                res.Add(shapes[bomb_row, bomb_col]);
            }
        }

        return res;
    }

    public IEnumerable<GameObject> GetSquare3x3WithChargers(GameObject candy)
    {
        List<GameObject> res = new List<GameObject>();

        // Get bottom left
        int row = candy.GetComponent<Shape>().Row;
        int col = candy.GetComponent<Shape>().Column;

        area3x3[0] = (row + 1, col - 1);
        area3x3[1] = (row + 1, col);
        area3x3[2] = (row + 1, col + 1);
        area3x3[3] = (row, col - 1);
        area3x3[4] = (row, col);
        area3x3[5] = (row, col + 1);
        area3x3[6] = (row - 1, col - 1);
        area3x3[7] = (row - 1, col);
        area3x3[8] = (row - 1, col + 1);

        foreach ((int bomb_row, int bomb_col) in area3x3)
        {
            // Uses the same priorities as the row and column charger queries. A cell outside the
            // board falls through to the last test, which answers false for it.
            if (IsCellInRange(bomb_row, bomb_col))
            {
                if(IsLeaf(bomb_row, bomb_col))
                {
                    res.Add(leaves[bomb_row, bomb_col]);
                    continue;
                }
                else if(IsCrate(bomb_row, bomb_col) || IsShapeType(bomb_row, bomb_col, ShapeType.Rock) || (!IsFreeCell(bomb_row, bomb_col) && !IsFallable(bomb_row, bomb_col)))
                {
                    res.Add(shapes[bomb_row, bomb_col]);
                    continue;
                }
                else if(IsBackgroundType(bomb_row, bomb_col, BackgroundTileType.Tinted))
                {
                    res.Add(backgrounds[bomb_row, bomb_col]);
                    continue;
                }
            }
            
            if (IsValidForPowerUpDestruction(bomb_row, bomb_col) || IsChargable(bomb_row, bomb_col))
            {
                res.Add(shapes[bomb_row, bomb_col]);
            }
        }
        
        return res;
    }

    public bool IsPowerUp(GameObject go)
    {
        return go != null && (go.GetComponent<PowerUpBasicShape>() != null || go.GetComponent<PowerUpBasicBattle>() != null);
    }

    public bool IsPowerUp(int row, int col)
    {
        return IsPowerUp(shapes[row, col]);
    }

    public bool IsPowerUpAllowed()
    {
        return layout.allowedPowerUps == BoardLayout.AllowedPowerUps.ALL;
    }

    public bool IsBattleShooter(GameObject go)
    {
        return go != null && (go.GetComponent<BattleShooter>() != null || go.GetComponent<BattleShooter>() != null);
    }

    public bool IsBattleShooter(int row, int col)
    {
        return IsBattleShooter(shapes[row, col]);
    }

    public bool IsRoyalPath(int row, int column)
    {
        if (!IsCellInRange(row, column))
        {
            throw new Exception("Failed");
        }

        return backgrounds[row, column].GetComponent<BackgroundTile>().Type == BackgroundTileType.RoyalPath;
    }

    public bool IsRoyalAttractor(int row, int column)
    {
        if (!IsCellInRange(row, column))
        {
            throw new Exception("Failed");
        }

        return backgrounds[row, column].GetComponent<BackgroundTile>().Type == BackgroundTileType.RoyalAttractor;
    }

    public bool IsRoyalTurnip(int row, int column)
    {
        return IsShapeType(row, column, ShapeType.RoyalTurnip);
    }

    public bool IsRoyalTurnipTarget(int row, int column)
    {
        if (!IsCellInRange(row, column))
        {
            throw new Exception("Failed");
        }

        return backgrounds[row, column].GetComponent<BackgroundTile>().Type == BackgroundTileType.RoyalTurnipTarget;
    }

    public bool IsAvatar(int row, int column)
    {
        return IsShapeType(row, column, ShapeType.Avatar);
    }

    public ValueTuple<int,int> GetBotLeftCell()
    {
        // The row-major scan from row 0 returns the first visible cell, which is the leftmost cell
        // of the lowest visible row, or (-1, -1) if none is visible.
        for (int i = 0; i < layout.Rows; i++)
        {
            for (int j = 0; j < layout.Cols; j++)
            {
                if (IsVisibleCell(i, j))
                {
                    return (i, j);
                }
            }
        }

        return (-1, -1);
    }

    public ValueTuple<int, int> FindSameColumnBottomCell(float x)
    {
        // Picks the bottom cell whose tile x is nearest to x; on ties the earlier column is kept,
        // and with no bottom cells the result is (-1, -1). Example: with tiles at x = -3.6 and
        // -2.7, x = -3.0 chooses the second tile.
        float minDist = int.MaxValue;
        int row = -1, col = -1;

        foreach((int r, int c) in bottomCells)
        {
            GameObject cell = GetBackground(r, c);

            float dist = Mathf.Abs(x - cell.transform.position.x);

            if(dist < minDist)
            {
                minDist = dist;
                row = r;
                col = c;
            }
        }

        return (row, col);
    }

    public void CountBattleTurn(int matchesCount)
    {
        // The boss counts the turn without the match count, while the player and each activated
        // auxiliary also receive matchesCount.
        boss.CountTurn();
        player.CountTurn(matchesCount);
        foreach(BattleAux baux in battleAuxs)
        {
            if(baux.IsActivated())
            {
                baux.CountTurn(matchesCount);
            }
        }
    }

    /// <summary>
    /// Cell of the current line highlight, or -1 when there is none.
    /// </summary>
    int LastHLWithLineRow = -1, LastHLWithLineCol = -1;

    public void HighlightWithLine(int row, int col)
    {
        // Calling again for the same cell does nothing, and another cell cancels the old highlight
        // first. The cell is recorded even when nothing is drawn, so repeated calls for it stay
        // silent until CancelHighlightWithLine.
        if(row == LastHLWithLineRow && col == LastHLWithLineCol)
        {
            return;
        }
        else if(LastHLWithLineRow > -1)
        {
            CancelHighlightWithLine();
        }

        LastHLWithLineRow = row; LastHLWithLineCol = col;

        if(IsShapeType(row, col, ShapeType.Absorber))
        {
            int destRow, destCol;
            // The line goes to the absorbable the absorber would reach, or to the last cell it
            // reaches when there is none. The destination marker appears only in the first case.
            GameObject absorbable = shapes[row, col].GetComponent<Absorber>().FindAbsorbable(this);

            if(absorbable != null)
            {
                destRow = absorbable.GetComponent<Shape>().Row;
                destCol = absorbable.GetComponent<Shape>().Column;
            }
            else
            {
                (destRow, destCol) = shapes[row, col].GetComponent<Absorber>().FindLastCellReached(this);
            }

            if(destRow > -1)
            {
                lineHL.HL(row, col, destRow, destCol, LineHL.LineHLMovement.Absorb, absorbable != null);
                if(absorbable != null)
                {
                    elementHL.Activate(destRow, destCol);
                }  
            }
        }
        else if(IsShapeType(row, col, ShapeType.AbsorberInv))
        {
            int destRow, destCol;
            GameObject absorbable = shapes[row, col].GetComponent<AbsorberInverse>().FindAbsorbable(this);

            if(absorbable != null)
            {
                destRow = absorbable.GetComponent<Shape>().Row;
                destCol = absorbable.GetComponent<Shape>().Column;
            }
            else
            {
                (destRow, destCol) = shapes[row, col].GetComponent<AbsorberInverse>().FindLastCellReached(this);
            }

            if(destRow > -1)
            {
                lineHL.HL(row, col, destRow, destCol, LineHL.LineHLMovement.Repel, absorbable != null);
                if(absorbable != null)
                {
                    elementHL.Activate(destRow, destCol);
                }  
            }
        }
        else if(IsBackgroundType(row, col, BackgroundTileType.TeleportSource))
        {
            int destRow, destCol;
            // A teleport source points at its linked destination through GOLink.
            GameObject target = GetBackground(row, col).GetComponent<GOLink>().link;

            if(target != null)
            {
                destRow = target.GetComponent<BackgroundTile>().Row;
                destCol = target.GetComponent<BackgroundTile>().Column;
            }
            else
            {
                destRow = destCol = -1;
            }

            if(destRow > -1)
            {
                lineHL.HL(row, col, destRow, destCol, LineHL.LineHLMovement.Repel, true);
                elementHL.Activate(destRow, destCol);

            }
        }
        else if(IsBackgroundType(row, col, BackgroundTileType.TeleportDestination))
        {
            int destRow, destCol;
            GameObject target = GetBackground(row, col), val = null;
                
            // A destination has no back link, so the sources are searched for one that links to
            // this tile. GetAllBackgrounds refills the shared list.
            foreach(GameObject bk in GetAllBackgrounds(BackgroundTileType.TeleportSource))
            {
                if(bk.GetComponent<GOLink>().link == target)
                {
                    val = bk;
                    break;
                }
            }

            if(val != null)
            {
                destRow = val.GetComponent<BackgroundTile>().Row;
                destCol = val.GetComponent<BackgroundTile>().Column;
            }
            else
            {
                destRow = destCol = -1;
            }

            if(destRow > -1)
            {
                lineHL.HL(row, col, destRow, destCol, LineHL.LineHLMovement.Absorb, true);
                elementHL.Activate(destRow, destCol);
            }
        }
        else if(IsShapeType(row, col, ShapeType.RoyalJumper))
        {
            (int destRow, int destCol) = analyzer.FindNextRoyalAttractor(shapes[row, col]);

            // The analyzer supplies the next attractor, and -1 means there is none.
            if(destRow > -1)
            {
                lineHL.HL(row, col, destRow, destCol, LineHL.LineHLMovement.Repel, true);
                elementHL.Activate(destRow, destCol);
            }
        }
        else if(IsBackgroundType(row, col, BackgroundTileType.RoyalAttractor))
        {
            int destRow = -1, destCol = -1;
            int minDist = int.MaxValue;

            // An attractor points at the royal jumper with the smallest Manhattan distance,
            // keeping the earliest in scan order on ties.
            foreach(GameObject go in GetAllShapes(ShapeType.RoyalJumper))
            {
                int goRow = go.GetComponent<Shape>().Row;
                int goCol = go.GetComponent<Shape>().Column;
                int dist = UtilitySessions.Manhattan((row, col), (goRow, goCol));
                if(dist < minDist)
                {
                    minDist = dist;
                    destRow = goRow;
                    destCol = goCol;
                }
            }

            if(destRow > -1)
            {
                lineHL.HL(row, col, destRow, destCol, LineHL.LineHLMovement.Absorb, true);
                elementHL.Activate(destRow, destCol);
            }
        }
    }

    public void CancelHighlightWithLine()
    {
        LastHLWithLineRow = LastHLWithLineCol = -1;
        lineHL.Deactivate();
        elementHL.Deactivate();
    }

    public bool IsHighlightWithLine()
    {
        // Only the row is tested, because both coordinates are always reset together.
        return LastHLWithLineRow > -1;
    }
    
    public bool IsStar(int row, int column)
    {
        // A star is either a Star piece or a tile with its Star flag set; SetStar creates one form
        // or the other, never both.
        if (shapes[row, column] != null  && shapes[row, column].GetComponent<Shape>() != null &&
            shapes[row, column].GetComponent<Shape>().Type == ShapeType.Star)
        {
            return true;
        }
        GameObject background = GetBackground(row, column);
        
        return background != null && background.GetComponent<BackgroundTile>().Star != StarType.None;
    }

    public StarType GetStarType(int row, int column)
    {
        // Star pieces report Normal. Otherwise the tile's flag is returned, or None when the tile
        // is missing.
        if (shapes[row, column] != null  && shapes[row, column].GetComponent<Shape>() != null &&
            shapes[row, column].GetComponent<Shape>().Type == ShapeType.Star)
        {
            return StarType.Normal;
        }
        GameObject background = GetBackground(row, column);

        if (background == null)
        {
            return StarType.None; 
        }
        return background.GetComponent<BackgroundTile>().Star;
    }

    public void SerializeBasic()
    {
        // JsonUtility.ToJson writes the serializable fields of tiles [0, 0] and [0, 1], so the
        // layout needs at least two columns.
        Debug.Log(JsonUtility.ToJson(backgrounds[0,0].GetComponent<BackgroundTile>()));
        Debug.Log(JsonUtility.ToJson(backgrounds[0,1].GetComponent<BackgroundTile>()));
        Debug.Log(backgrounds[0, 1].GetComponent<BackgroundTile>().Column);
    }

    public bool IsInBattle()
    {
        // Any layout with a boss counts as a battle, which changes the scaling and the vertical
        // shift in CenterOnScreen.
        return layout.boss != SessionBoss.Type.NONE;
    }
}
