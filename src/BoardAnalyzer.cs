/*
 * Runs the board's per-frame cycle. Each Update conveys keys, eggs and turnips, finds and scores
 * matches, and picks the columns to collapse. It then destroys the swapped and cascaded pieces,
 * which also spreads fish and loop paths, charges dormant buttons and ticks bomb limits. After
 * that it queues power-ups, starts avatar walks and, only while no avatar tween is alive, pushes
 * stripes, teleports and queued callbacks. Last come collapse, fall animation, unlocking, candy
 * stealing, refill and the loss check. BuildLayout and then RecreateBuffers must run before
 * Update, because the special-piece lists are gathered once by a board scan and later kept in step
 * by tween callbacks and the Register/Unregister methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using DG.Tweening;

/// <summary>
/// Keeps per-level lists of special pieces and cells so the frame loop walks those lists instead of
/// rescanning the grid. Every list is emptied and refilled by RecreateBuffers.
/// </summary>
public class BoardAnalyzer : MonoBehaviour
{
    /// <summary>
    /// Signature of the actions queued through AddCallback and of the delayed action that
    /// HitFishAndAction runs after its half-second wait.
    /// </summary>
    public delegate void PendingCallbackType ();

    public SessionBoard    board;
    public PathFinder      pathFinder;
    public PathFinderExt   pathFinderExt;
    public PathFinderLoop  pathFinderLoop;
    public SwapHintManager      swapKeyHint;
    public SwapHintManagerGlass swapEggHint;
    public Oracle          oracle;
    public MissingGoalHL   missingGoalHL;

    /// <summary>
    /// Used as the ease of every fall tween built in MoveAndAnimatePath, so it shapes how all
    /// falling pieces land.
    /// </summary>
    [HeaderAttribute ( "Animation Curve for Falling Shapes" )]
    public AnimationCurve bounce;

    /// <summary>
    /// Coins earned in the current level. The coins label always shows startCoins plus this value,
    /// and BuildLayout resets it to zero.
    /// </summary>
    public int             coins { get; set; }
    /// <summary>
    /// Number of matched pieces this level. AwardCoins adds the frame's match count on normal
    /// levels and Update adds it directly on academy levels, so it grows by that count in either
    /// case.
    /// </summary>
    public int             candyCount { get; set; }

    /// <summary>
    /// One flag per possible column, sized by SessionBoard.MAX_COLS, so the layout's column count
    /// must never exceed that constant. MarkForCollapse clears and rebuilds it every frame.
    /// </summary>
    private readonly bool[]                           collapseColsMap = new bool [ SessionBoard.MAX_COLS];
    /// <summary>
    /// Ascending indices of the flagged columns, handed to board.Collapse each frame.
    /// </summary>
    private          List < int >                     collapseCols    = new List < int > ();

    /// <summary>
    /// Scratch list of pieces on matchable cells, refilled at the start of every SearchForMatches.
    /// </summary>
    private readonly List < GameObject >              potentialCandies = new List < GameObject >();
    /// <summary>
    /// Every member of every long-enough match, gathered per candidate. Each member of a run
    /// reports the same run, so duplicates are normal and are removed with Distinct.
    /// </summary>
    private readonly List < GameObject >              totalMatches     = new List < GameObject >();

    /// <summary>
    /// Level lists filled by RecreateBuffers. Entries are dropped as pieces are consumed, and the
    /// loops that remove while iterating walk backwards by index.
    /// </summary>
    private readonly List < GameObject >              bufferEggs               = new List < GameObject > ();
    private readonly List < GameObject >              bufferKeys               = new List < GameObject > ();
    private readonly List < GameObject >              bufferMRSwappers         = new List < GameObject > ();
    private readonly List < GameObject >              bufferAvatar             = new List < GameObject > ();
    private readonly List < GameObject >              bufferSmellyFish         = new List < GameObject > ();
    /// <summary>
    /// Cells currently showing fish-path background, aged by UpdateFishPath and pruned once they
    /// revert.
    /// </summary>
    private readonly List < ( int , int ) >           bufferFishPath           = new List < ( int , int ) > ();
    private readonly List < ( int , int ) >           bufferTeleportSources    = new List < ( int , int ) > ();
    private readonly List < GameObject >              bufferRoyalAvatar        = new List < GameObject > ();
    /// <summary>
    /// Holds both RoyalGoal and RoyalJumper shapes, matching the targets accepted by IsRoyalTarget.
    /// </summary>
    private readonly List < GameObject >              bufferRoyalGoal          = new List < GameObject > ();
    private readonly List < ( int , int ) >           bufferRoyalPath          = new List < ( int , int ) > ();
    private readonly List < ( int , int ) >           bufferRoyalAttractor     = new List < ( int , int ) > ();
    private readonly List < GameObject >              bufferRoyalTurnip        = new List < GameObject > ();
    private readonly List < ( int , int ) >           bufferButtonDormant      = new List < ( int , int ) > ();
    private readonly List < ( int , int ) >           bufferLoopPath           = new List < ( int , int ) > ();
    /// <summary>
    /// Holds both GlobeFish3 and GlobeFish4 shapes. The loop-path trap logic treats the two alike.
    /// </summary>
    private readonly List < GameObject >              bufferGlobeFish3         = new List < GameObject > ();
    /// <summary>
    /// BossBomb pieces whose limit drops after each manual match. RegisterAfterMoveUpdatable also
    /// puts each one in bufferSmellyFish, which makes it a target for the avatar's walk.
    /// </summary>
    private readonly List < GameObject >              bufferAfterMoveUpdatables = new List < GameObject > ();
    /// <summary>
    /// Cells with a countdown that is lowered once per manual match; a cell is revealed when its
    /// counter drops below zero.
    /// </summary>
    private readonly List < UpdatableCell >           bufferCellUpdatables     = new List < UpdatableCell > ();
    /// <summary>
    /// Stars placed this level as (row, col, type). Only stars the profile does not already own are
    /// added, and entries are not removed when a star is captured.
    /// </summary>
    private readonly List < ( int , int , int ) >     bufferStars              = new List < ( int , int , int ) > ();
    /// <summary>
    /// Cells of stars captured this level. GotStar and EvaluateOtherStars check it first, so no
    /// star is counted twice.
    /// </summary>
    private readonly List < ( int , int ) >           bufferGotStars           = new List < ( int , int ) > ();

    /// <summary>
    /// Used only by EvaluateFishPathNonShortestPath to turn the pathfinder's reverse stack around.
    /// </summary>
    private readonly Stack < ( int , int ) >          stackPath = new Stack < ( int , int ) > ();

    /// <summary>
    /// Counter given to a new or refreshed fish-path tile. UpdateFishPath lowers it once per call
    /// and reverts the tile when it reads zero or less. A new tile set to 20 reads 20 on the call
    /// that created it and reverts on the 21st call.
    /// </summary>
    private readonly int                              START_FISH_PATH_COUNTER = 20;

    /// <summary>
    /// Same rule for loop-path tiles. A tile set to 15 reverts on the 16th UpdateLoopPath call,
    /// counting the call that formed it.
    /// </summary>
    private readonly int                              START_LOOP_PATH_COUNTER                = 15;
    /// <summary>
    /// Starting counter for RegisterCellUpdatable. It drops once per manual-match frame, and the
    /// cell is revealed when it goes below zero, so on the 6th such frame.
    /// </summary>
    private readonly int                              CELL_UPDATABLE_START_COUNTER           = 5;
   // remove one counter of BossBomb after every exchange
    private readonly int                              AFTER_MOVE_BOSS_BOMB_DELTA              = -1;

    /// <summary>
    /// Actions run in insertion order, then cleared, only on frames with no avatar or royal-avatar
    /// tween alive.
    /// </summary>
    private List < PendingCallbackType >              pendingCallbacks = new List < PendingCallbackType > ();

    /// <summary>
    /// Cells that receive a power-up this frame. SearchForMatches fills the list and
    /// AddPowerUpCandies consumes it after the matched pieces are removed.
    /// </summary>
    private List < ( int , int ) >                    powerUpCandies   = new List < ( int , int ) > ();
    /// <summary>
    /// Shared empty result for frames without a match, so no new list is created each frame. It
    /// must never be added to.
    /// </summary>
    private readonly IEnumerable < GameObject >       EMPTY            = new List < GameObject > ();
    /// <summary>
    /// Destination cells already chosen by other globe fish in one EvaluateLoopPath pass, so two
    /// fish never get the same random target.
    /// </summary>
    private List < ( int , int ) >                    cellsReservedByOtherFish = new List < ( int , int ) > ();
    /// <summary>
    /// Fish handled in one EvaluateLoopPath pass. They are removed after the loop, because the loop
    /// indexes bufferGlobeFish3 directly.
    /// </summary>
    private List < GameObject >                       globefishToRemove = new List < GameObject > ();

    /// <summary>
    /// Pieces at the cells of the last swap's matches this frame. They tell player-made matches
    /// apart from cascades for sounds, goals, battle turns and per-move counters.
    /// </summary>
    private List < GameObject >                       manualMatches    = new List < GameObject > ();

    /// <summary>
    /// Profile coin total at the last sync. It is zero when no profile is active and is refreshed
    /// by UpdateCoins.
    /// </summary>
    private int                                       startCoins;

#region CACHED
    /// <summary>
    /// Grid size, re-read at the start of every Update and set in BuildLayout before
    /// RecreateBuffers scans the grid.
    /// </summary>
    private int                rows;
    private int                cols;
    private (int,int)          botCell;
    /// <summary>
    /// True while some type 3 star is still waiting. EvaluateOtherStars acts only when it is set
    /// and clears it afterwards.
    /// </summary>
    private bool               evaluateStarsAtEnd;
    /// <summary>
    /// Reused one-item list for handing a single crate cell to RemoveCrate.
    /// </summary>
    private readonly List < ( int , int ) >           _buffer_removeCrates = new List < ( int , int ) > ();
#endregion CACHED


    /// <summary>
    /// Non-null while the avatar walk tween exists. OnComplete and OnKill both reset it to null,
    /// and its presence pauses stripes, teleports, callbacks and the move-out defeat.
    /// </summary>
    private Sequence           avatarMoveSequence;
    /// <summary>
    /// Reused position vector that each step of the walk writes before appending its DOMove.
    /// </summary>
    private Vector3            avatarNextPos;

    private Sequence           royalAvatarMoveSequence;
    private Vector3            royalAvatarNextPos;
    /// <summary>
    /// Non-null while the royal avatar's jump to an attractor exists. It is cleared on complete and
    /// on kill.
    /// </summary>
    private Sequence           royalAvatarJumpSequence;

    /// <summary>
    /// Set by RecreateBuffers when the level starts with any GlobeFish3 or GlobeFish4.
    /// CheckGameModeCondition uses it to hold back the move-out defeat once all such fish are gone.
    /// </summary>
    private bool               hittingFish2;
    /// <summary>
    /// A one-time grace period before the move-out defeat, given when the avatar stands at a tube
    /// opening with royal goals left. The timer adds up deltaTime until it reaches half a second.
    /// </summary>
    private bool               postGameWait;
    private float              postGameTimer;

    public void BuildLayout ()
    {
        // Grid size must be cached here, because RecreateBuffers and the per-frame loops read rows
        // and cols.
        rows = board.layout.Rows;
        cols = board.layout.Cols;

        for ( int col = 0 ; col < collapseColsMap.Length ; col++ )
        {
            collapseColsMap [ col ] = false;
        }

        coins = 0;
        // Without an active profile the label starts from zero coins.
        startCoins = ( SessionPlayerProfile.active == null ) ? 0 : SessionPlayerProfile.active.coins;

        candyCount = 0;

        missingGoalHL.CancelHighlight();
    }

    public void RecreateBuffers ()
    {
        // Every list is emptied before the scan. The BossBomb branch below goes through
        // RegisterAfterMoveUpdatable, which checks for duplicates, so old entries must be gone
        // first.
        bufferEggs.Clear ();
        bufferKeys.Clear ();
        bufferMRSwappers.Clear ();

        bufferAvatar.Clear ();
        bufferSmellyFish.Clear ();
        bufferFishPath.Clear ();

        bufferTeleportSources.Clear ();

        bufferRoyalAvatar.Clear ();
        bufferRoyalGoal.Clear ();
        bufferRoyalPath.Clear ();
        bufferRoyalAttractor.Clear ();
        bufferRoyalTurnip.Clear();

        bufferButtonDormant.Clear ();

        bufferLoopPath.Clear ();
        bufferGlobeFish3.Clear();

        bufferAfterMoveUpdatables.Clear ();

        bufferCellUpdatables.Clear ();

        // Scans column by column from row 0, and each list keeps that order. Code elsewhere only
        // ever uses bufferAvatar[0], the first avatar found this way.
        for ( int col = 0, colsCount = cols ; col < colsCount ; col++ )
        {
            for ( int row = 0, rowsCount = rows ; row < rowsCount ; row++ )
            {
                if ( board.IsAnyKey ( row , col ) )
                {
                    bufferKeys.Add ( board [ row , col ] );
                }

                if ( board.IsGoldenEgg ( row , col ) )
                {
                    bufferEggs.Add ( board [ row , col ] );
                }
                if ( board.IsShapeType ( row , col , ShapeType.FreeSwapperMR ) )
                {
                    bufferMRSwappers.Add ( board [ row , col ] );
                }

                if ( board.IsShapeType ( row , col , ShapeType.Avatar ) )
                {
                    bufferAvatar.Add ( board [ row , col ] );
                }

                if ( board.IsShapeType ( row , col , ShapeType.SmellyFish ) )
                {
                    bufferSmellyFish.Add ( board [ row , col ] );
                }

                if ( board.IsTeleportSource ( row , col ) )
                {
                    bufferTeleportSources.Add ( ( row , col ) );
                }

                if ( board.IsShapeType ( row , col , ShapeType.RoyalAvatar ) )
                {
                    bufferRoyalAvatar.Add ( board [ row , col ] );
                }

                if ( board.IsShapeType ( row , col , ShapeType.RoyalGoal ) )
                {
                    bufferRoyalGoal.Add ( board [ row , col ] );
                }

                if ( board.IsRoyalPath ( row , col ) )
                {
                    bufferRoyalPath.Add ( ( row , col ) );
                }

                if ( board.IsRoyalAttractor ( row , col ) )
                {
                    bufferRoyalAttractor.Add ( ( row , col ) );
                }

                if( board.IsRoyalTurnip(row,col))
                {
                    bufferRoyalTurnip.Add(board[row,col]);
                }

                if ( board.IsShapeType ( row , col , ShapeType.RoyalJumper ) )
                {
                    bufferRoyalGoal.Add ( board [ row , col ] );
                }

                if ( board.IsButtonDormant ( row , col ) )
                {
                    bufferButtonDormant.Add ( ( row , col ) );
                }

                if ( board.IsShapeType ( row , col , ShapeType.GlobeFish3 ) )
                {
                    bufferGlobeFish3.Add ( board[row,col] );
                }
                
                if ( board.IsShapeType ( row , col , ShapeType.GlobeFish4 ) )
                {
                    bufferGlobeFish3.Add ( board[row,col] );
                }
                
               // Bombs join both the after-move list and the smelly-fish list, so the avatar walks
               // to them as it does to fish.
               if ( board.IsShapeType ( row , col , ShapeType.BossBomb ) )
                {
                    RegisterAfterMoveUpdatable( board[row,col] );
                }
            }
        }

        // The key and egg hint objects are switched on only when the level has such pieces, and
        // they are deactivated before being hidden.
        if ( bufferKeys.Count > 0 )
        {
            swapKeyHint.gameObject.SetActive( true );
            swapKeyHint.Activate();
        }
        else
        {
            swapKeyHint.Deactivate();
            swapKeyHint.gameObject.SetActive( false );
        }

        if ( bufferEggs.Count > 0 )
        {
            swapEggHint.gameObject.SetActive ( true );
            swapEggHint.Activate();
        }
        else
        {
            swapEggHint.Deactivate();
            swapEggHint.gameObject.SetActive( false );
        }

        botCell = board.GetBotLeftCell();

        // Stars are placed after the scan. SetupStars also clears bufferStars and bufferGotStars
        // for the new level.
        SetupStars ();

        hittingFish2 = (bufferGlobeFish3.Count > 0);

        ResetPostGameWait ();
    }

    public void ResetPostGameWait ()
    {
        // Clears the one-time grace period that CheckGameModeCondition grants before a move-out
        // defeat.
        postGameWait  = false;
        postGameTimer = 0f;
    }

    // Routine: every tick
    public void Update ()
    {
        // Re-read every frame so all loops below use the layout's current size.
        rows = board.layout.Rows;
        cols = board.layout.Cols;

        // it gets complicated: some key actually stop
        // behind the conveyor, so don't really count
        // as extra
        RemoveExtraObjects ( );

        // Yields every matched piece this frame, or the shared empty list when fewer than
        // MinimumMatches distinct pieces are matched.
        IEnumerable < GameObject > candies = SearchForMatches ( );

        if ( !oracle.IsAcademyLevel () )
        {
            // We want coins even in view only matches
            AwardCoins ( candies );
        }
        else
        {
            // Record the number of candies that be absorbed for batch analysis (Academy version)
            candyCount += candies.Count();
        }

        // Must run before RemoveMatches: it reads each matched piece's Column while the pieces are
        // still on the board.
        MarkForCollapse ( candies );

        RemoveMatches ( candies );

        // Runs after RemoveMatches, so each power-up is written into a cell its match has just
        // emptied.
        AddPowerUpCandies ();

        // Avater movement.
        MoveAvatar ();

        // royalAvatar movement
        MoveRoyalAvatar();

        // Stripes, teleports and queued callbacks wait until no avatar walk or royal move or jump
        // is in progress.
        if ( avatarMoveSequence == null && royalAvatarMoveSequence == null && royalAvatarJumpSequence == null )
        {
            ProcessStripes ();

            ProcessTeleports ();

            ProcessPendingCallbacks ();
        }

        // Order matters. Collapse records each shape's fall path, MoveAndAnimatePath turns those
        // paths into tweens, UpdateFalling unlocks cells whose tweens have finished, and only then
        // do stealing and the filler fill gaps.
        Collapse ();

        MoveAndAnimatePath ();

        UpdateFalling ();

        if ( board.IsColumnChangeAllowed () )
        {
            StealCandy ();
        }

        board.filler.Fill ();

        CheckGameModeCondition ();
    }

    // Find all the matches on board
    private IEnumerable < GameObject > SearchForMatches ( )
    {
        // Every matchable cell is tested, including cells whose matches cannot be cleared yet.
        // Each match is then found once per member and merged below.
        totalMatches.Clear ();

        potentialCandies.Clear ();
        for ( int col = 0, colsCount = cols ; col < colsCount ; col++ )
        {
            for ( int row = 0, rowsCount = rows ; row < rowsCount ; row++ )
            {
                GameObject candy = board [ row , col ];

                if ( board.IsMatchableCell ( row , col ) )
                {
                    potentialCandies.Add ( candy );
                }
            }
        }

        powerUpCandies.Clear ();
        foreach ( GameObject c in potentialCandies )
        {
            // We need to get info about matched candies even if the match
            // can't be eliminated yet due to falling items

            IEnumerable < GameObject > matches = board.GetMatches ( c ).MatchedCandy;

            int matchedCandyCount = matches.Count ();

            // Detect if we need to create power up without checking falling items
            // the problem with this decision is that we might have created a match
            // with items that are yet to fall, and they won't exist in the board when
            // the JustCreatedMatch function is executed. So we need to do this
            // while processing all the matches without any restriction related to
            // falling items or m views
            if ( matchedCandyCount >= Constants.MinimumMatchesForBonus &&
                 !powerUpCandies.Contains ( ( c.GetComponent < Shape > ().Row , c.GetComponent < Shape > ().Column ) ) &&
                 ( oracle.options.options.generatePowerUps || IsInBattle () ) )
            {
                int row = c.GetComponent < Shape > ().Row;
                int col = c.GetComponent < Shape > ().Column;

                int [] pos = board.swapper.GetLastSwapped ();
                // Operator precedence makes this (pos[0],pos[1]) == cell or (pos[2],pos[3]) ==
                // cell. For a swap of (3,4) with (3,5), a bonus match through (3,5) queues the
                // power-up at (3,5), and the recorded swap is then cleared.
                if ( pos [ 0 ] == row && pos [ 1 ] == col || pos [ 2 ] == row && pos [ 3 ] == col )
                {
                    powerUpCandies.Add ( ( row , col ) );
                    board.swapper.ClearLastSwapped ();
                }
            }

            // Add matches that are long enough and do not involve a falling candy
            if ( matchedCandyCount >= Constants.MinimumMatches )
            {
                totalMatches.AddRange ( matches );
            }
        }

        // Check if there is a match
        IEnumerable < GameObject > candiesToDisapear = totalMatches.Distinct ();
        // Counts distinct pieces. Two 3-runs crossing at one cell add six entries but only five
        // distinct pieces, which passes a threshold of three.
        if ( candiesToDisapear.Count () >= Constants.MinimumMatches )
        {
            // Return candies that are really matched
            return candiesToDisapear;
        }

        return EMPTY;
    }

    // When match interact with key (Detach key from board and create collect key animation)
    private void RemoveExtraObjects ()
    {
        // Walks backwards so RemoveAt(i) does not shift keys that have not been visited yet.
        // Inactive keys and keys on unmatchable cells are skipped.
        for ( int i = bufferKeys.Count - 1 ; i >= 0 ; i-- )
        {
            GameObject key = bufferKeys [ i ];
            if ( !key.activeSelf )
            {
                continue;
            }
            int row = key.GetComponent < Shape > ().Row;
            int col = key.GetComponent < Shape > ().Column;

            if ( !board.IsMatchableCell ( row , col ) )
            {
                continue;
            }

            // key should be conveyed in the door cell
            if ( board.neighborMatches.ShapeInNeighbors ( row , col , ShapeType.Door ) )
            {
                // A key next to a door is taken out together with that door and is no longer
                // tracked.
                board.candyOut.RemoveObject ( row , col );

                GameObject door = board.neighborMatches.GetNeighborShape ( row , col , ShapeType.Door );
                if ( door != null )
                {
                    board.candyOut.RemoveDoor ( door.GetComponent < Shape > ().Row , door.GetComponent < Shape > ().Column );
                }

                bufferKeys.RemoveAt ( i );
            }
            // tube extender acts as a key that explodes if destroyed
            // if happens in long match (6 cells) see solution from the key below
            else if ( board.IsKey ( row , col ) || board.IsStrictKeyExt ( row , col ) )
            {
                // A key on the bottom cell with something above it is lifted off the board, hidden
                // and handed to the filler for its column as a pending object. It stays in the key
                // list.
                if ( board.IsBottomCell ( row , col ) && board.HasSomethingAbove ( row , col ) )
                {
                    board.Remove ( key );
                    key.SetActive ( false );

                    board.filler.SetPendingObject ( col , key );
                }
            }
        }

        // special golden eggs
        for ( int i = bufferEggs.Count - 1 ; i >= 0 ; i-- )
        {
            GameObject egg = bufferEggs [ i ];
            if ( !egg.activeSelf )
            {
                continue;
            }
            int row = egg.GetComponent < Shape > ().Row;
            int col = egg.GetComponent < Shape > ().Column;

            if ( !board.IsMatchableCell ( row , col ) )
            {
                continue;
            }

            // egg should be conveyed in the door cell
            // if match interact with the cells under the triangle, the triangle
            // will conveyer to the door, so the goal is completed
            if ( board.IsGoldenEgg ( row , col ) && board.IsGoldenEggTarget ( row , col ) )
            {
                // An egg that reaches a target cell is removed with its sound and dropped from the
                // list. Eggs elsewhere are left alone.
                board.candyOut.RemoveObject ( row , col );
                board.sound.PlaySoundMisc( SessionsAudioManager.MiscType.GOLDEN_EGG );

                bufferEggs.RemoveAt ( i );
            }
        }

        // turnips
        for (int i = bufferRoyalTurnip.Count - 1 ; i >= 0 ; i-- )
        {
            GameObject turnip = bufferRoyalTurnip [ i ];
            if ( !turnip.activeSelf )
            {
                continue;
            }

            int row = turnip.GetComponent<Shape>().Row;
            int col = turnip.GetComponent<Shape>().Column;

            if ( !board.IsRoyalTurnip(row,col) )
            {
                continue;
            }

            // A turnip on a target cell loses the target background at once. Only after the
            // removal animation does its callback delete the turnip, lay royal-path background,
            // rebuild the tube borders and drop the turnip from the list.
            if( board.IsRoyalTurnipTarget(row,col))
            {
                board.candyOut.RemoveBackgroundObject(row,col);
                GameObject turnipToRemove = bufferRoyalTurnip[i];
                int theRow = row, theCol = col;
                board.candyOut.ShowTurnipRemotion(row,col, ()=>{
                    board.candyOut.RemoveObject(theRow,theCol);
                    board.SetBackground(theRow,theCol,BackgroundSet.Entry.ROYAL_PATH);
                    bufferRoyalTurnip.Remove(turnipToRemove);
                    board.tubeBorders.BuildLayout();
                });
            }
            else if(board.neighborMatches.BackgroundInNeighbors(row,col,BackgroundTileType.RoyalTurnipTarget))
            {
                // A turnip beside a target is removed at once. The neighbouring target turns into
                // royal path when the animation ends, and if no neighbour object is returned the
                // turnip is simply dropped from the list.
                board.candyOut.RemoveObject(row,col);

                GameObject t = board.neighborMatches.GetNeighborBackgrounds(row,col,BackgroundTileType.RoyalTurnipTarget);

                if(t!=null)
                {
                    int removeRow = t.GetComponent<BackgroundTile>().Row;
                    int removeCol = t.GetComponent<BackgroundTile>().Column;

                    board.candyOut.RemoveBackgroundObject(removeRow,removeCol);
                    
                    GameObject turnipToRemove = bufferRoyalTurnip[i];
                    board.candyOut.ShowTurnipRemotion(removeRow,removeCol, ()=>{
                        board.SetBackground(removeRow,removeCol,BackgroundSet.Entry.ROYAL_PATH);
                        board.tubeBorders.BuildLayout();
                        bufferRoyalTurnip.Remove(turnipToRemove);
                    });
                }
                else
                {
                    bufferRoyalTurnip.RemoveAt(i);
                }
            }
        }

        // free MR swappers
        foreach ( GameObject mr in bufferMRSwappers )
        {
            if ( !mr.activeSelf )
            {
                continue;
            }
            ConditionalActivator ca = mr.GetComponent < ConditionalActivator > ();
            if ( ca == null )
            {
                Debug.LogWarning ( "Swapper MR without ConditionalActivator" );
                continue;
            }
            int row = mr.GetComponent < Shape > ().Row;
            int col = mr.GetComponent < Shape > ().Column;
            // Activating follows whether the swap area has a match for a swap at this swapper's
            // cell, and it is written only when that state changes.
            bool anyMatch = board.swapArea.HasMatchForSwap ( row , col );
            if ( anyMatch && !ca.Activating )
            {
                ca.Activating = true;
            }
            else if ( !anyMatch && ca.Activating )
            {
                ca.Activating = false;
            }
        }
    }

    // inludes wallbreaks, crates, buttons, buttons dormant, tinted (score meter), stars
    private void EvaluateBackground ( int row , int col )
    {
        // Called for each manually destroyed cell. Tinted tiles are removed, Button tiles are
        // pushed and removed, and ButtonDormant tiles are pushed only while awake and stay on the
        // board.
        if ( board.GetBackground ( row , col ).GetComponent <BackgroundTile>().Type == BackgroundTileType.Tinted )
        {
            board.candyOut.RemoveBackgroundObject ( row , col );
        }
        else if ( board.GetBackground ( row , col ).GetComponent <BackgroundTile>().Type == BackgroundTileType.Button )
        {
            board.sfx1.Play ( SFX1.Types.BUTTON_PUSH , board.GetBackground ( row , col ) );
            board.sound.PlaySoundMisc ( SessionsAudioManager.MiscType.BUTTON_PUSH );

            board.GetBackground ( row , col ).GetComponent < SessionButton > ().Push ();
            board.candyOut.RemoveBackgroundObject ( row , col );
        }
        // charge buttons dormant
        else if ( board.GetBackground ( row , col ).GetComponent <BackgroundTile>().Type == BackgroundTileType.ButtonDormant )
        {
            GameObject db = board.GetBackground ( row , col );
            if ( !db.GetComponent < ButtonDormant > ().IsSleeping () )
            {
                board.sfx1.Play ( SFX1.Types.BUTTON_PUSH , board.GetBackground ( row , col ) );
                board.sound.PlaySoundMisc ( SessionsAudioManager.MiscType.BUTTON_PUSH );
                db.GetComponent < SessionButton > ().Push ();
            }
        }

        //Star Icon setup and move to caputured
        if ( board.neighborMatches.BackgroundStarInNeighbors ( row , col ) )
        {
            // Every neighbouring star tile is set to None whatever its type, so it cannot be taken
            // again. Only Secret stars are recorded through GotStar.
            List < ( int , int ) > list = board.neighborMatches.GetNeighborsStarBackground ( row , col );
            if ( list != null )
            {
                foreach ( ( int , int ) item in list )
                {
                    int row1 = item.Item1;
                    int col1 = item.Item2;

                    StarType variant = board.GetBackground ( row1 , col1 ).GetComponent <BackgroundTile>().Star;

                    if ( variant == StarType.Secret )
                    {
                        GotStar ( row1 , col1 , variant );
                    }

                    board.GetBackground ( row1 , col1 ).GetComponent <BackgroundTile>().Star = StarType.None;
                }
            }
        }
    }

    public void GotStar ( int row , int col , StarType type )
    {
        // Capturing a star is idempotent per cell. A second call for the same cell changes nothing
        // and does not refresh the star count.
        if ( bufferGotStars.Contains ( ( row , col ) ) )
        {
            return;
        }
        board.candyOut.RemoveStar ( row , col , type );
        bufferGotStars.Add ( ( row , col ) );

        board.starDisplay.UpdateStarCount ();
    }

    // wall breaks (worked only from neighbors)
    // must be implemented as background
    private void EvaluateWallsBreak ( int row , int col )
    {
        // A Down wall is removed through row - 1 and a Left wall through col - 1, while Up and
        // Right walls go through this cell. RemoveWallBreak is therefore always addressed by the
        // cell with the smaller row or column index.
        if ( board.HasWallBreak ( row , col , WallType.Down ) )
        {
            board.candyOut.RemoveWallBreak ( row - 1 , col );
        }
        if ( board.HasWallBreak ( row , col , WallType.Up ) )
        {
            board.candyOut.RemoveWallBreak ( row , col );
        }
        if ( board.HasWallBreak ( row , col , WallType.Right ) )
        {
            board.candyOut.RemoveWallBreak ( row , col );
        }
        if ( board.HasWallBreak ( row , col , WallType.Left ) )
        {
            board.candyOut.RemoveWallBreak ( row , col - 1 );
        }
    }

    // create collapseColsMap on collapseCols for each match
    // if no match, create it for every column
    private void MarkForCollapse( IEnumerable < GameObject > candies )
    {
        // Flags columns that hold a matched piece and columns with any free, visible, unlocked,
        // unforbidden cell. A match in column 2 plus an empty cell in column 5 gives collapseCols
        // [2, 5].
        for (int i = 0 ; i < collapseColsMap.Length ; i++ )
        {
            collapseColsMap [ i ] = false;
        }

        foreach ( GameObject candy in candies )
        {
            int col = candy.GetComponent < Shape > ().Column;
            collapseColsMap [ col ] = true;
        }

        for (int col = 0 ; col < cols ; col++ )
        {
            if ( collapseColsMap [ col ] == false )
            {
                for (int row = 0 ; row < rows; row++ )
                {
                    if ( board.IsFreeCell ( row , col ) && board.IsVisibleCell ( row , col ) && !board.IsLocked ( row , col ) && !board.IsForbidden ( row , col ) )
                    {
                        collapseColsMap [ col ] = true;
                        break;
                    }
                }
            }
        }

        collapseCols.Clear ();
        for ( int col = 0, colsCount = cols; col < colsCount; col++ )
        {
            if ( collapseColsMap [ col ] )
            {
                collapseCols.Add ( col );
            }
        }
    }
    
    // Match swap sequence makes the fish path
    private void FormFishPath( (int,int)[] swapMatches)
    {
        // swapMatches may end early with a row of -1, which stops each pass. Passes repeat while
        // any cell converted, so the path spreads one cell per pass from a fish, bomb, avatar or
        // existing path.
        bool hasWork = true;
        int count2 = swapMatches.Length;

        while( hasWork)
        {
            hasWork = false;

            // Example: swap cells A, B, C in a line where only C touches the fish. Pass one
            // converts C, pass two converts B through C, pass three converts A, and pass four
            // converts nothing and ends the loop.
            for ( int i = 0 ; i < count2; i++ )
            {
                (int,int) cell = swapMatches[i];
                int row = cell.Item1;
                int col = cell.Item2;

                if(row==-1)
                {
                    break;
                }

                GameObject tile = board.GetBackground(row,col);
                bool canBeFishPath = tile!=null && tile.GetComponent<BackgroundTile>().Type == BackgroundTileType.Basic && tile.GetComponent<BackgroundTile>().Star == StarType.None;

                if( board [row , col] == null)
                {
                    continue;
                }

                bool isPartOfPath = board.neighborMatches.BackgroundInNeighbors(row,col,BackgroundTileType.FishPath)
                                    || board.neighborMatches.ShapeInNeighbors(board [ row , col ],ShapeType.SmellyFish)
                                    || board.neighborMatches.ShapeInNeighbors(board [ row , col ],ShapeType.BossBomb)
                                    || board.neighborMatches.ShapeInNeighbors(board [ row , col ],ShapeType.Avatar);

                // Cells that cannot become path, because they are not Basic or hold a star, only
                // get their counter reset to the full value when they already are fish path and
                // touch the chain.
                if(!canBeFishPath)
                {
                    if(isPartOfPath)
                    {
                        if(tile.GetComponent<BackgroundTile>().Type == BackgroundTileType.FishPath)
                        {
                            // refresh the fish path (still on board)
                            tile.GetComponent<FishPath>().Counter = START_FISH_PATH_COUNTER;
                        }
                    }
                    continue;
                }

                if(isPartOfPath)
                {
                    hasWork = true;

                    board.SetBackground(row,col,BackgroundSet.Entry.SMELLY_BACKGROUND);
                    board.GetBackground(row,col).GetComponent<FishPath>().Counter = START_FISH_PATH_COUNTER;

                    bufferFishPath.Add((row,col));

                    // check the neighbors of this new path tile too
                    // otherwise we will miss it in the next match
                }
            }
        }
    }

    // Fish path: some cells left by the hook, that fade after 3 moves
    private void UpdateFishPath()
    {
        // Decrements first and compares the value read before the decrement. A tile read at 0 is
        // written to -1 and reverted to a plain tile. The RemoveAll then drops every cell whose
        // background is no longer fish path.
        foreach ((int,int) tup in bufferFishPath)
        {
            int row = tup.Item1;
            int col = tup.Item2;
            if(board.GetBackground( row,  col).GetComponent<FishPath>()==null)
            {
                continue; 
            }

            int fishPathCounter = board.GetBackground( row,  col).GetComponent<FishPath>().Counter;

            board.GetBackground( row,  col).GetComponent<FishPath>().Counter = fishPathCounter-1;

            if(fishPathCounter<=0)
            {
                board.SetBackground(row,col,BackgroundSet.Entry.TILE_BACKGROUND);                
            }
        }
        bufferFishPath.RemoveAll(x=>board.GetBackground(x.Item1,x.Item2).GetComponent<BackgroundTile>().Type != BackgroundTileType.FishPath);
    }

    // Evaluate the path to next smelly fish
    public void EvaluateFishPath()
    {
        ( int , int ) avatarPos = ( bufferAvatar[0].GetComponent<Shape>().Row, bufferAvatar[0].GetComponent<Shape>().Column );
        // The first loop only checks that some fish or bomb is reachable from the avatar. Without
        // one the avatar stays put and no tween is created.
        bool canReachFish = false;

        ( int , int ) targetFish = (-1,-1);

        foreach(GameObject fish in bufferSmellyFish)
        {
            targetFish = (fish.GetComponent<Shape>().Row, fish.GetComponent<Shape>().Column);
            canReachFish = pathFinder.HasPath( avatarPos, targetFish );
            if(canReachFish)
            {
                break;
            }
        }

        if(!canReachFish)
        {
            return;
        }

        (int,int) oldAvatarPos = avatarPos;
        int row = oldAvatarPos.Item1;
        int col = oldAvatarPos.Item2;

        int endRow = -1;
        int endCol = -1;
        
        GameObject avatar = board[row,col];
        avatar.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.AVATAR_MOVE;
        avatar.GetComponent<TrailRenderer>().sortingOrder = SortingOrders.AVATAR_MOVE - 1;

        int count = int.MaxValue;

        GameObject targetObject = null;

        // Asks the pathfinder for the path to each target. An empty stack counts as unreachable,
        // and the shortest path wins, with the earlier target in the list winning ties.
        foreach(GameObject fish in bufferSmellyFish)
        {
            ( int , int ) sfPos = ( fish.GetComponent<Shape>().Row, fish.GetComponent<Shape>().Column );
            Stack < (int,int) > stackPath2 = pathFinder.GetPathStack(sfPos);

            Debug.Log( "length of path to "+sfPos.Item1+","+sfPos.Item2+": "+stackPath2.Count);

            if(stackPath2.Count == 0)
            {
                Debug.Log("no path to "+sfPos.Item1+","+sfPos.Item2);
                continue;
            }
            
            if(stackPath2.Count < count)
            {
                count = stackPath2.Count;

                targetObject = fish;
            }
        }

        targetFish = (targetObject.GetComponent<Shape>().Row, targetObject.GetComponent<Shape>().Column);
        Stack < (int,int) > stackPath = pathFinder.GetPathStack(targetFish);

        avatarMoveSequence = DOTween.Sequence();

        // Each cell step takes 0.1 s, so a 6-cell path walks in 0.6 s. endRow and endCol end up on
        // the last cell of the path.
        float duration = 0.1f;
        foreach ( ( int , int ) item in stackPath )
        {
            int row1 = item.Item1;
            int col1 = item.Item2;

            GameObject target = board.GetBackground(row1,col1);
            avatarNextPos.Set(target.transform.position.x, target.transform.position.y, 0f);

            avatarMoveSequence.Append(avatar.transform.DOMove(avatarNextPos,duration));

            endRow = row1;
            endCol = col1;
        }

        avatarMoveSequence.OnComplete(()=>{
            board.Remove ( avatar );

            // Read before the target is replaced: the avatar heals in battle only when it reaches
            // a fish rather than a bomb.
            bool isBomb = board.IsShapeType (  endRow ,  endCol , ShapeType.BossBomb);
            bufferSmellyFish.Remove(board [ endRow , endCol ]);

            if(IsInBattle() && !isBomb)
            {
                board.player.Heal ( SessionPlayerProfile.PlayerProfile.DEFAULT_BATTLE_ENERGY_RECOVERY );
            }

            board.sfx1.Play ( SFX1.Types.GOT_SOMETHING , avatar );
            board.sound.PlaySoundMisc ( SessionsAudioManager.MiscType.GOT_SOMETHING );
            board.sound.StopSteps();

            if(avatar.GetComponent<AttachedParticles>()!=null)
            {
                avatar.GetComponent<AttachedParticles>().systems[0].gameObject.SetActive(true);
                avatar.GetComponent<AttachedParticles>().systems[0].Play();
            }
            board.sound.PlaySoundMeow();

            if(board.IsShapeType ( endRow , endCol , ShapeType.SmellyFish ) )
            {
                board.candyOut.RemoveObject ( endRow , endCol );

                if( !IsInBattle() )
                {
                    missingGoalHL.HighlightAll();
                }
            }
            else
            {
                UnregisterAfterMoveUpdatable( board [ endRow , endCol ]);
                // Bomb damage is battle_attack times 400 with a profile, so an attack of 3 throws
                // 1200, and 500 without a profile. The bomb is unregistered first so it leaves
                // both lists.
                int bg = ( SessionPlayerProfile.active != null ) ? SessionPlayerProfile.active.battle_attack * 400 : 500;
                board.candyOut.ThrowBombAtBoss ( board [ endRow , endCol ] , board.GetBossAsTarget () , bg );
                board.candyOut.RemoveBossBomb ( board [ endRow , endCol ] );
            }

            // The avatar takes over the target cell, and its sorting order is lowered again from
            // the move layer.
            board[endRow,endCol] = avatar;
            avatar.GetComponent<Shape>().Assign(endRow,endCol);
            avatar.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.EXTRA;


            

            if(avatar.GetComponent<AvatarParticles>()!=null)
            {
                avatar.GetComponent<AvatarParticles>().particles.GetComponent<Renderer>().sortingOrder = SortingOrders.EXTRA;
                avatar.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.EXTRA+1;
                
                avatar.GetComponent<AttachedParticles>().systems[0].GetComponent<Renderer>().sortingOrder = SortingOrders.EXTRA+2;
            }

            avatarMoveSequence = null;
            return;
        });

        // Killing the tween also clears the field, so the frame gating and the defeat check do not
        // wait forever.
        avatarMoveSequence.OnKill(()=>{
            avatarMoveSequence = null; 
            return;
        });

        avatarMoveSequence.Play();

        board.sound.BeginSteps();
    }

    // for debugging purposes
    public void EvaluateFishPathBFSDebug()
    {
        ( int , int ) avatarPos = ( bufferAvatar[0].GetComponent<Shape>().Row, bufferAvatar[0].GetComponent<Shape>().Column );
        ( int , int ) fishPos = ( bufferSmellyFish[0].GetComponent<Shape>().Row, bufferSmellyFish[0].GetComponent<Shape>().Column );

        // Logs the path from the avatar to the first fish in the list, or "No path".
        if( pathFinder.HasPath( avatarPos, fishPos ) )
        {
            Stack < (int,int) > stack = pathFinder.GetPathStack(( bufferSmellyFish[0].GetComponent<Shape>().Row, bufferSmellyFish[0].GetComponent<Shape>().Column ));

            string res = "";
            foreach((int,int) p in stack)
            {
                int r = p.Item1;
                int c = p.Item2;
                res += $"({r},{c})";
            }
            Debug.Log ( "Path: "+res );
        }
        else
        {
            Debug.Log ( "No path" );
        }
    }
    // for debugging purposes
    public void EvaluateFishPathNonShortestPath()
    {
        // Walks the path from the pathfinder's own last search, without choosing a target. It
        // updates the same avatar state and fields as EvaluateFishPath but has no battle, bomb or
        // sound handling.
        if(!pathFinder.HasPath())
        {
            return;
        }

        stackPath.Clear();
        // Pushing each enumerated item reverses the order. Peek then yields the last cell the
        // reverse stack enumerated, which the code uses as the avatar's cell, and walking
        // stackPath visits the cells in the opposite order.
        Stack < (int,int) > stack = pathFinder.GetPathReverseStack();
        foreach ( ( int , int ) item in stack )
        {
            int row = item.Item1;
            int col = item.Item2;

            stackPath.Push((row,col));
        }

        ( int ,int ) oldAvatarPos = stackPath.Peek();
        int row2 = oldAvatarPos.Item1;
        int col2 = oldAvatarPos.Item2;

        int endRow = -1;
        int endCol = -1;
        
        GameObject avatar = board[row2,col2];
        avatar.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.AVATAR_MOVE;
        avatar.GetComponent<TrailRenderer>().sortingOrder = SortingOrders.AVATAR_MOVE - 1;

        avatarMoveSequence = DOTween.Sequence();

        float duration = 0.1f;
        foreach ( ( int , int ) item in stackPath )
        {
            int row1 = item.Item1;
            int col1 = item.Item2;

            GameObject target = board.GetBackground(row1,col1);
            avatarNextPos.Set(target.transform.position.x, target.transform.position.y, 0f);

            avatarMoveSequence.Append(avatar.transform.DOMove(avatarNextPos,duration));

            endRow = row1;
            endCol = col1;
        }

        avatarMoveSequence.OnComplete(()=>{
            board.Remove ( avatar );

            bufferSmellyFish.Remove(board [ endRow , endCol ]);
            board.candyOut.RemoveObject ( endRow , endCol );
            board[endRow,endCol] = avatar;

            avatar.GetComponent<Shape>().Assign(endRow,endCol);
            avatar.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.EXTRA;
            avatarMoveSequence = null;
            return;
        });

        avatarMoveSequence.OnKill(()=>{
            avatarMoveSequence = null; 
            return;
        });

        avatarMoveSequence.Play();
    }
    // for debugging purposes
    public void EvaluateFishPathDebug()
    {
        // Logs the path from the pathfinder's own last search, or "No path".
        if( pathFinder.HasPath() )
        {
            Stack < (int,int) > stack = pathFinder.GetPathReverseStack();

            string res = "";
            foreach((int,int) p in stack)
            {
                int r = p.Item1;
                int c = p.Item2;
                res += $"({r},{c})";
            }
            Debug.Log ( "Path: "+res );
        }
        else
        {
            Debug.Log ( "No path" );
        }
    }

    /// <summary>
    /// Search predicates for pathFinderExt. The start must hold an Avatar shape, and the target a
    /// RoyalGoal or RoyalJumper.
    /// </summary>
    private static bool IsRoyalSource( (SessionBoard board, int row, int col) p)
    {
        GameObject o = p.board[p.row,p.col];
        return (o != null && o.GetComponent<Shape>() != null && o.GetComponent<Shape>().Type == ShapeType.Avatar);
    }

    private static bool IsRoyalTarget( (SessionBoard board, int row, int col) p)
    {
        GameObject o = p.board[p.row,p.col];
        return (o != null && o.GetComponent<Shape>() != null && (o.GetComponent<Shape>().Type == ShapeType.RoyalGoal || o.GetComponent<Shape>().Type == ShapeType.RoyalJumper));
    }

    /// <summary>
    /// A cell can be walked only when its background is royal path and it holds a regular shape or
    /// a power-up, so empty royal-path cells block the route.
    /// </summary>
    private static bool IsRoyalPath ((SessionBoard board, int row, int col) p)
    {
        GameObject o = p.board.GetBackground(p.row,p.col);
        return (o != null && o.GetComponent<BackgroundTile>() != null && o.GetComponent<BackgroundTile>().Type == BackgroundTileType.RoyalPath 
        && p.board[p.row,p.col]!=null && p.board[p.row,p.col].GetComponent<Shape>()!=null && (ShapeTypeUtilities.IsRegularShape(p.board[p.row,p.col].GetComponent<Shape>().Type) 
        || p.board.IsPowerUp(p.row,p.col)));
    }

    // Evaluate path to the next royal goal
    public void EvaluateRoyalPath()
    {
        ( int , int ) avatarPos = ( bufferAvatar[0].GetComponent<Shape>().Row, bufferAvatar[0].GetComponent<Shape>().Column );
        // Same selection as EvaluateFishPath but through pathFinderExt with the royal predicates.
        // It starts from the first entry of bufferAvatar and aims at royal goals and jumpers.
        bool canReachGoal = false;

        ( int , int ) targetGoal = (-1,-1);

        foreach(GameObject goal in bufferRoyalGoal)
        {
            targetGoal = ( goal.GetComponent<Shape>().Row, goal.GetComponent<Shape>().Column );

            canReachGoal = pathFinderExt.HasPath( avatarPos, targetGoal, IsRoyalSource, IsRoyalTarget, IsRoyalPath );
            if(canReachGoal)
            {
                break;
            }
        }

        if(!canReachGoal)
        {
            return;
        }

        ( int , int ) oldAvatarPos = avatarPos;
        int row = oldAvatarPos.Item1;
        int col = oldAvatarPos.Item2;

        int endRow = -1;
        int endCol = -1;
        
        GameObject royalAvatar = board[row,col];
        royalAvatar.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.AVATAR_MOVE;
        royalAvatar.GetComponent<TrailRenderer>().sortingOrder = SortingOrders.AVATAR_MOVE - 1;

        int count = int.MaxValue;

        GameObject targetObject = null;

        foreach(GameObject goal in bufferRoyalGoal)
        {
            ( int , int ) goalPos = ( goal.GetComponent<Shape>().Row, goal.GetComponent<Shape>().Column );
            Stack < (int,int) > stackPath = pathFinderExt.GetPathStack(goalPos);

            Debug.Log( "length of path to "+goalPos.Item1+","+goalPos.Item2+": "+stackPath.Count);

            if(stackPath.Count == 0)
            {
                Debug.Log("no path to "+goalPos.Item1+","+goalPos.Item2);
                continue;
            }
            
            // Shortest path wins, and on equal lengths the goal found first in bufferRoyalGoal is
            // kept.
            if(stackPath.Count < count)
            {
                count = stackPath.Count;

                targetObject = goal;
            }
        }

        targetGoal = (targetObject.GetComponent<Shape>().Row, targetObject.GetComponent<Shape>().Column);
        Stack < (int,int) > stackPath2 = pathFinderExt.GetPathStack(targetGoal);

        royalAvatarMoveSequence = DOTween.Sequence();

        float duration = 0.1f;
        foreach ( ( int , int ) item in stackPath2 )
        {
            int row1 = item.Item1;
            int col1 = item.Item2;

            GameObject target = board.GetBackground(row1,col1);
            royalAvatarNextPos.Set(target.transform.position.x, target.transform.position.y, 0f);

            royalAvatarMoveSequence.Append(royalAvatar.transform.DOMove(royalAvatarNextPos,duration));

            endRow = row1;
            endCol = col1;
        }

        royalAvatarMoveSequence.OnComplete(()=>{
            board.Remove ( royalAvatar );

            // Checked before the goal is removed. Reaching a jumper chains into a jump to the
            // nearest attractor, and reaching a plain goal plays the goal sound and highlights the
            // goals still missing.
            bool isJumper = board.IsShapeType (  endRow ,  endCol , ShapeType.RoyalJumper);
            bufferRoyalGoal.Remove(board [ endRow , endCol ]);

            Debug.Log($"Remove royal goal at {endRow}, {endCol}");

            board.sfx1.Play ( SFX1.Types.GOT_SOMETHING , royalAvatar );
            board.sound.StopSteps();

            if(royalAvatar.GetComponent<AttachedParticles>()!=null)
            {
                royalAvatar.GetComponent<AttachedParticles>().systems[0].gameObject.SetActive(true);
                royalAvatar.GetComponent<AttachedParticles>().systems[0].Play();
            }
            
            board.sound.PlaySoundMeow();

            board.candyOut.RemoveObject ( endRow , endCol );

            board[endRow,endCol] = royalAvatar;
            royalAvatar.GetComponent<Shape>().Assign(endRow,endCol);
            royalAvatar.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.EXTRA;

            if(royalAvatar.GetComponent<AvatarParticles>()!=null)
            {
                royalAvatar.GetComponent<AvatarParticles>().particles.GetComponent<Renderer>().sortingOrder = SortingOrders.EXTRA;

                royalAvatar.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.EXTRA+1;
                royalAvatar.GetComponent<AttachedParticles>().systems[0].GetComponent<Renderer>().sortingOrder = SortingOrders.EXTRA+2;
            }

            royalAvatarMoveSequence = null;

            if( isJumper )
            {
                JumpToNextAttractor(royalAvatar);
                return;
            }
            else
            {
                board.sound.PlaySoundMisc( SessionsAudioManager.MiscType.YEARN_BALL );
                missingGoalHL.HighlightAll();
            }

            return;
        });

        royalAvatarMoveSequence.OnKill(()=>{
            royalAvatarMoveSequence = null; 
            return;
        });

        royalAvatarMoveSequence.Play();

        board.sound.BeginSteps();
    }

    // Finds the closest attractor to the royal avatar
    public (int,int) FindNextRoyalAttractor( GameObject royalAvatar)
    {
        // Returns the attractor with the smallest Manhattan distance, keeping the first one on
        // ties, or (-1,-1) when none remain. From (2,2), attractors at (5,2) and (2,4) are 3 and 2
        // away, so (2,4) is chosen.
        int res_row = -1;
        int res_col = -1;

        int row = royalAvatar.GetComponent<Shape>().Row;
        int col = royalAvatar.GetComponent<Shape>().Column;

        int min = int.MaxValue;

        foreach(var p in bufferRoyalAttractor)
        {
            int r = p.Item1;
            int c = p.Item2;

            int dist = UtilitySessions.Manhattan((r,c),(row,col));

            if(dist<min)
            {
                min=dist;
                res_row = r;
                res_col = c;
            }
        }

        return (res_row,res_col);
    }

    // Jump royal avatar to attractor at desired Row, Col
    private void JumpToNextAttractor( GameObject royalAvatar )
    {
        // Does nothing when no attractor is left. Otherwise it plays a one-second jump of height 1
        // with two hops onto the attractor's cell.
        var pos = FindNextRoyalAttractor(royalAvatar);

        int row = pos.Item1;
        int col = pos.Item2;

        if(row<=-1)
        {
            return;
        }

        float duration = 1f;

        GameObject target = board.GetBackground(row,col);

        royalAvatarNextPos.Set(target.transform.position.x,target.transform.position.y,0);

        board.sound.PlaySoundMisc( SessionsAudioManager.MiscType.JUMPER );

        royalAvatarJumpSequence = DOTween.Sequence();
        royalAvatarJumpSequence.Append( royalAvatar.transform.DOJump ( royalAvatarNextPos, 1, 2, duration ) );
        // When the jump ends the attractor is used up, any piece on its cell is removed, and the
        // royal avatar occupies that cell.
        royalAvatarJumpSequence.OnComplete(()=>{
            board.Remove ( royalAvatar );

            bufferRoyalAttractor.Remove((row,col));

            if(royalAvatar.GetComponent<AttachedParticles>()!=null)
            {
                royalAvatar.GetComponent<AttachedParticles>().systems[0].gameObject.SetActive(true);
                royalAvatar.GetComponent<AttachedParticles>().systems[0].Play();
            }

            if(board[row,col]!=null)
            {
                board.candyOut.RemoveObject(row,col);
            }
            board[row,col] = royalAvatar;
            royalAvatar.GetComponent<Shape>().Assign(row,col);
            royalAvatar.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.EXTRA;

            if(royalAvatar.GetComponent<AvatarParticles>()!=null)
            {
                royalAvatar.GetComponent<AvatarParticles>().particles.GetComponent<Renderer>().sortingOrder = SortingOrders.EXTRA;

                royalAvatar.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.EXTRA+1;
                royalAvatar.GetComponent<AttachedParticles>().systems[0].GetComponent<Renderer>().sortingOrder = SortingOrders.EXTRA+2;
            }

            royalAvatarJumpSequence = null;
        });

        royalAvatarJumpSequence.OnKill(()=>{
            royalAvatarJumpSequence = null; 
            return;
        });

        royalAvatarJumpSequence.Play();
    }

    // routine from match swap, creates the loop path
    private void FormLoopPath( (int,int)[] swapMatches)
    {
        // Unlike the fish path, any Basic star-free cell of the swap becomes loop path without
        // needing a neighbour. The loop therefore ends after a second pass, which only resets the
        // counters of cells that are already loop path.
        bool hasWork = true;
        int count2 = swapMatches.Length;

        while( hasWork)
        {
            hasWork = false;

            for ( int i = 0 ; i < count2; i++ )
            {
                (int,int) cell = swapMatches[i];
                int row = cell.Item1;
                int col = cell.Item2;

                if(row==-1)
                {
                    break;
                }

                GameObject tile = board.GetBackground(row,col);
                bool canBeLoopPath = tile!=null && tile.GetComponent<BackgroundTile>().Type == BackgroundTileType.Basic && tile.GetComponent<BackgroundTile>().Star == StarType.None;

                if( board [row , col] == null)
                {
                    continue;
                }

                if(!canBeLoopPath)
                {
                    
                    if(tile.GetComponent<BackgroundTile>().Type == BackgroundTileType.LoopPath)
                    {
                        // refresh the loop path (still on board)
                        tile.GetComponent<FishPath>().Counter = START_LOOP_PATH_COUNTER;
                    }
                    
                    continue;
                }

                hasWork = true;

                board.SetBackground(row,col,BackgroundSet.Entry.LOOP_PATH);
                board.GetBackground(row,col).GetComponent<FishPath>().Counter = START_LOOP_PATH_COUNTER;

                bufferLoopPath.Add((row,col));

                // check the neighbors of this new path tile too
                // otherwise we will miss it in the next match
            }
        }
    }

    /// <summary>
    /// Same ageing as UpdateFishPath: a tile read at 0 or less reverts to a plain tile, and cells
    /// that are no longer loop path leave the list.
    /// </summary>
    private void UpdateLoopPath()
    {
        foreach ((int,int) tup in bufferLoopPath)
        {
            int row = tup.Item1;
            int col = tup.Item2;
            if(board.GetBackground( row,  col).GetComponent<FishPath>()==null)
            {
                continue; 
            }

            int fishPathCounter = board.GetBackground( row,  col).GetComponent<FishPath>().Counter;

            board.GetBackground( row,  col).GetComponent<FishPath>().Counter = fishPathCounter-1;

            if(fishPathCounter<=0)
            {
                board.SetBackground(row,col,BackgroundSet.Entry.TILE_BACKGROUND);                
            }
        }
        bufferLoopPath.RemoveAll(x=>board.GetBackground(x.Item1,x.Item2).GetComponent<BackgroundTile>().Type != BackgroundTileType.LoopPath);
    }

    // Is the cell trapped in a "loop" made with loop path tiles?
    public bool IsTrapped((int,int) target)
    {
        // Depends on the loop-path tiles present when it is called, which is why EvaluateLoopPath
        // runs right after the paths are formed and aged.
        return pathFinderLoop.IsTrapped( target );
    }

    // Activate globe fishes that are trapped
    public void EvaluateLoopPath()
    {
        // Walks the fish backwards and handles only those enclosed by loop path. Every chosen
        // action is delayed by HitFishAndAction, but the fish leave the list in this same call, so
        // a later call does not handle them again.
        cellsReservedByOtherFish.Clear();
        globefishToRemove.Clear();

        ( int , int ) target = (-1,-1);

        for(int i = bufferGlobeFish3.Count-1; i>=0; i--)
        {
            GameObject targetObject = bufferGlobeFish3[i];
            
            target = ( targetObject.GetComponent<Shape>().Row, targetObject.GetComponent<Shape>().Column );

            if(IsTrapped( target ) )
            {
                int row = targetObject.GetComponent<Shape>().Row;
                int col = targetObject.GetComponent<Shape>().Column;

                if( board.IsLeaf(row, col) )
                {
                    board.candyOut.RemoveLeaf( row , col );
                }
                
                // A charger gains 6 charge. At maximum it is removed. Otherwise it moves to a
                // random free target no other fish has reserved this pass, and it is removed when
                // every target is taken.
                if(targetObject.GetComponent<NeoCharger>()!=null ) 
                {
                    targetObject.GetComponent<NeoCharger>().Charge(6);

                    if( targetObject.GetComponent<NeoCharger>().IsMax() )
                    {
                        globefishToRemove.Add(targetObject);
                        StartCoroutine( HitFishAndAction( targetObject,
                            ()=>board.candyOut.RemoveGlobeFish ( targetObject ))                        
                        );
                    }
                    else
                    {
                        GameObject fishTarget = board.GetRandomGlobeFish3Target( cellsReservedByOtherFish );

                        if(fishTarget == null)   // all free cells are reserved
                        {
                            globefishToRemove.Add(targetObject);
                            StartCoroutine( HitFishAndAction( targetObject,
                            ()=>
                            {
                                board.candyOut.RemoveGlobeFish ( targetObject );                                
                            }) );
                        }
                        else
                        {
                            cellsReservedByOtherFish.Add((fishTarget.GetComponent<Shape>().Row,fishTarget.GetComponent<Shape>().Column));

                            StartCoroutine( HitFishAndAction( targetObject,
                            ()=>{
                                board.callbacks.MoveGlobeFish3ToRandomPosition(targetObject,fishTarget);
                            }) );
                        }
                    }
                }
                else
                {
                    // A trapped fish without a charger is taken off its cell after the hit
                    // animation, with its own sound.
                    globefishToRemove.Add(targetObject);
                    StartCoroutine( HitFishAndAction( targetObject,
                        () => {
                            board.candyOut.RemoveObject ( row , col );
                            board.sound.PlaySoundMisc ( SessionsAudioManager.MiscType.FISH_OUT );
                        }) );
                }
            }

        }

        foreach(var fish in globefishToRemove)
        {
            bufferGlobeFish3.Remove(fish);
        }
    }

    private IEnumerator HitFishAndAction(GameObject fish, PendingCallbackType action)
    {
        // Plays the hit effect if present and shakes the charger's icon, or the fish itself when
        // there is no icon. After half a second it runs the action.
        EffekseerOnHit onHit = fish.GetComponent<EffekseerOnHit>();
        if(onHit!=null)
        {
            onHit.PlayEffect();
        }
        if ( fish.GetComponent<NeoCharger>()!=null && fish.GetComponent<NeoCharger>().Icon!=null) {
        fish.GetComponent<NeoCharger>().Icon.transform.DOShakeScale(0.45f, 2f, 10, 90, true);
            } else {
                fish.transform.DOShakeScale(0.45f, 2f, 10, 90, true);
            }
        board.sound.PlaySoundMisc ( SessionsAudioManager.MiscType.HIT_FISH );
        yield return new WaitForSeconds(0.5f);
        action();
    }

    private void RemoveMatches(IEnumerable < GameObject > candies)
    {
        // create fish path
        ( int , int ) [] swapMatches = board.swapper.GetLastSwapMatches();

        // Fish paths form only when fish or bombs remain or a battle is on, and only when the last
        // swap produced matches, signalled by a first row other than -1.
        if( bufferSmellyFish.Count() > 0 || IsInBattle())
        {
            if(swapMatches[0].Item1 > -1)
            {
                FormFishPath(swapMatches);
                
                UpdateFishPath();  

            }

        }

        // Loop paths are formed, aged and then checked for trapped fish, in that order, since
        // trapping depends on the tiles just formed.
        if(bufferGlobeFish3.Count() > 0)
        {
            if(swapMatches[0].Item1 > -1) // scrambles in goal matches should clear loop paths
            {
                FormLoopPath(swapMatches);
                
                UpdateLoopPath();    

                EvaluateLoopPath();
            }
        }


        manualMatches.Clear();

        // Activate goals.
        foreach ( ( int , int ) cell in swapMatches )
        {
            int row = cell.Item1;
            int col = cell.Item2;

            if(row==-1)
            {
                break;
            }

            // Each swap cell is recorded before it is destroyed, so the charge amount passed to
            // neighbours grows with each cell: the first cell passes 1, the third passes 3.
            manualMatches.Add( board[row, col] );
            DestroySingleCandyManual( board[row, col] );
        }

        if(manualMatches.Count>0)
        {
            board.sound.PlaySoundManualMatch ( );
        }
        else if(candies.Count()>0)
        {
            board.sound.PlaySoundAutoMatch ( );
        }

        // In battle every matched piece, cascades included, fires an attack, while a battle turn
        // is counted only for manual matches.
        if(IsInBattle())
        {
            foreach(GameObject candy in candies)
            {
                HitBoss(candy);
            }

            if(manualMatches.Count>0)
            {
                board.CountBattleTurn( manualMatches.Count );
            }
        }

        // Cascade is not pressed as events
        IEnumerable < GameObject > difference = candies.Except(manualMatches);
        // Cascade pieces are destroyed without goal credit or neighbour effects. Only swap cells
        // go through DestroySingleCandyManual.
        foreach(GameObject candy in difference)
        {
            DestroySingleCandy(candy);
        }

        // Dormant buttons count down only on frames with a player-made match.
        if(manualMatches.Count>0 && bufferButtonDormant.Count > 0)
        {
            UpdateButtonsDormant();
        }

        // BossBombs after matches
        if( manualMatches.Count > 0 && bufferAfterMoveUpdatables.Count > 0 )
        {
            foreach(var bomb in bufferAfterMoveUpdatables )
            {
                // reduces limit
                bomb.GetComponent<BossBomb>().UpdateLimit(AFTER_MOVE_BOSS_BOMB_DELTA); // reduces limit
            }

            // After lowering every bomb's limit, bombs whose cell is no longer visible leave the
            // after-move list. In that case the smelly-fish list also drops every entry whose cell
            // is not visible.
            int bCount = bufferAfterMoveUpdatables.RemoveAll( bomb => !board.IsVisibleCell (  bomb.GetComponent<Shape>().Row , bomb.GetComponent<Shape>().Column ) );
            if(bCount>0)
            {
                bufferSmellyFish.RemoveAll( bomb => !board.IsVisibleCell (  bomb.GetComponent<Shape>().Row , bomb.GetComponent<Shape>().Column ) );
            }

        }

        if( manualMatches.Count > 0 && bufferCellUpdatables.Count > 0 )
        {
            bool doRemove = false;
            foreach(var cell in bufferCellUpdatables )
            {
                // A cell with counter 0 goes to -1 here, is revealed, and is pruned afterwards.
                cell.counter--;

                if(cell.counter<0)
                {
                    board.callbacks.RevealCell(cell.row, cell.col);
                    doRemove = true; 
                }
            }

            if(doRemove)
            {
                bufferCellUpdatables.RemoveAll( cell => cell.counter < 0 );  
            }

        }


        // Cleared so the same swap's matches are not processed again next frame.
        board.swapper.ClearLastSwapMatches();
    }

    private void AddPowerUpCandies ()
    {
        // Nothing is created when the board forbids power-ups, or when the options disable them
        // outside a battle. Each queued cell gets a BASIC power-up written straight into the
        // board.
        if ( !board.IsPowerUpAllowed () )
        {
            return;
        }
        if ( !oracle.options.options.generatePowerUps && !IsInBattle() )
        {
            return;
        }
        foreach ( ( int , int ) cell in powerUpCandies )
        {
            int row = cell.Item1;
            int col = cell.Item2;
            GameObject pu = board.powerUpsInBoard.CreatePowerUp ( PowerUpsInBoard.PIB.BASIC , row , col );
            board.sfx1.Play ( SFX1.Types.POWER_UP_APPEARED , pu );
            board.sound.PlaySoundMisc ( SessionsAudioManager.MiscType.POWER_UP_APPEARED );
            board [ row , col ] = pu;
        }
    }

    public bool IsMovingAvatar()
    {
        // A null sequence or one that has completed both count as not moving.
        return avatarMoveSequence != null && !avatarMoveSequence.IsComplete();
    }

    // starts the avatar route to the closest reachable fish when it is not moving
    private void MoveAvatar ()
    {
        // A walk starts only when an avatar and a fish or bomb exist and no walk is in progress.
        if ( bufferAvatar.Count > 0 && bufferSmellyFish.Count > 0 && !IsMovingAvatar() )
        {
            EvaluateFishPath();
        }
    }

    private bool IsMovingRoyalAvatar()
    {
        return royalAvatarMoveSequence != null && !royalAvatarMoveSequence.IsComplete();
    }

    // Royal avatar cant do anything while jumping
    private bool IsJumpingRoyalAvatar()
    {
        return royalAvatarJumpSequence!=null && !royalAvatarJumpSequence.IsComplete();
    }

    // is Royal Avatar (for now is shape avatar) standing at tube opening to start royal path
    private bool IsStandingAtPipeOpening()
    {
        // Reads bufferAvatar[0] without a count check, so callers must make sure an avatar exists.
        // Both callers test bufferAvatar.Count first.
        GameObject o = bufferAvatar[0];
        var (row,col) = ( o.GetComponent<Shape>().Row, o.GetComponent<Shape>().Column );
        return board.tubeBorders.IsTubeOpening(row,col);
    }

    // note: royal avatar wont do movements until it stands at pipe opening
    private void MoveRoyalAvatar()
    {
        // The royal route uses the first Avatar shape. It starts only while goals remain
        // unreached, no royal move is running and that avatar stands on a tube opening.
        if ( bufferAvatar.Count > 0 && bufferRoyalGoal.Count > 0 && !IsMovingRoyalAvatar() && !board.goals.Reached() && IsStandingAtPipeOpening() )
        {
            EvaluateRoyalPath();

        }
    }

    private void Collapse ()
    {
        board.Collapse ( collapseCols );
    }

    // evaluates the shapes that changed positions and then generate tweener fall animation
    // per shape in every candy
    private void MoveAndAnimatePath ()
    {
        // Each piece with a recorded fall path gets one DOPath tween. It lasts
        // MoveAnimationMinDuration per path cell, so a 4-cell path takes four times the minimum.
        float pathFractionDuration = Constants.MoveAnimationMinDuration + 0f;

        // Create movement tweeners
        for ( int col = 0 ; col < cols ; col++ )
        {
            for ( int row = 0 ; row < rows ; row++ )
            {
                if ( !board.IsFreeCell ( row , col ) && board.IsVisibleCell ( row , col ) )
                {
                    GameObject candy = board [ row , col ];

                    ShapeFallPath path = candy.GetComponent < Shape > ().FallPath;

                    if ( path.Count == 0 )
                    {
                        continue;
                    }

                    List < Vector2 > pathAsVectorArray = path.ToVector2Array ();
                    List < Vector3 > worldPath = new List < Vector3 > ();

                    int animationLength = pathAsVectorArray.Count;
                    for ( int i = 0 ; i < animationLength ; i++ )
                    {
                        // Fall path points are stored as (row, col) in the vector's x and y, and
                        // each is turned into the world position of that cell's background.
                        int row1 = (int)pathAsVectorArray [ i ].x;
                        int col1 = (int)pathAsVectorArray [ i ].y;

                        GameObject target = board.GetBackground ( row1 , col1 );

                        worldPath.Add ( target.transform.position );
                    }

                    // DOPath needs two points, so a one-point path gets the piece's current
                    // position put in front.
                    if ( worldPath.Count () == 1 )
                    {
                        // if shape is large just animate one cell fall
                        worldPath.Insert ( 0 , candy.transform.position );
                    }

                    var tweener = candy.transform.DOPath ( worldPath.ToArray () ,
                                                           pathFractionDuration * pathAsVectorArray.Count () ,
                                                           PathType.Linear ,
                                                           PathMode.Full3D ,
                                                           10 ).SetEase ( bounce );

                    candy.GetComponent < Shape > ().TweenChain.AddAndPlay ( tweener );
                    candy.GetComponent < Shape > ().IsFalling = true;

                    // The piece is marked falling and its path is cleared, so the same fall is not
                    // animated again next frame.
                    path.Clear ();
                }
            }
        }
    }

    private void UpdateFalling ()
    {
        //Determine if match happened during fall
        for ( int row = 0 ; row < rows ; row++ )
        {
            for ( int col = 0 ; col < cols ; col++ )
            {
                if ( board.IsVisibleCell ( row , col ) )
                {
                    // Empty visible cells are unlocked. Occupied falling cells are unlocked and
                    // stop falling only when their tween chain has stopped.
                    if ( board.IsFreeCell ( row , col ) )
                    {
                        if ( board.IsLocked ( row , col ) )
                        {
                            board.SetLocked ( row , col , false );
                        }
                    }
                    else if ( board.IsFalling ( row , col ) )
                    {
                        Shape s = board [ row , col ].GetComponent < Shape > ();

                        if ( !s.TweenChain.IsRunning() )
                        {
                            s.IsFalling = false;

                            board.SetLocked ( row , col , false );
                        }
                    }
                }
            }
        }
    }

    private void ProcessStripes ()
    {
        board.stripes.AnalyzeAndPush ();
    }

    private void ProcessTeleports ()
    {
        // Only non-regular pieces move through a teleport, and only from a settled source whose
        // destination exists, is unlocked and does not hold a falling piece.
        foreach ( (int row, int col) in bufferTeleportSources )
        {
            if ( !board.IsTeleportSource ( row , col ) )
            {
                continue;
            }
            if ( board.IsFreeCell ( row , col ) || board.IsLocked ( row , col ) || board.IsFalling ( row , col ) )
            {
                continue;
            }

            if(board [ row , col ].GetComponent<Shape>() == null)
            {
                continue;
            }

            if(ShapeTypeUtilities.IsRegularShape( board [ row , col ].GetComponent < Shape > ().Type ))
            {
                continue;
            }

            ( int , int ) nextPos = board.GetTeleportDestination ( row , col );
            int nextRow = nextPos.Item1;
            int nextCol = nextPos.Item2;
            if ( nextRow <= -1 )
            {
                continue;
            }
            if ( board.IsLocked ( nextRow , nextCol ) )
            {
                continue;
            }
            if ( !board.IsFreeCell ( nextRow , nextCol ) && board.IsFalling ( nextRow , nextCol ) )
            {
                continue;
            }

            board.candyOut.Teleport ( row , col , nextRow , nextCol );
        }
    }

    // delayed action (done at the end of Update). we need it (at the moment) because the update is executed
    // during fall. If we start another fall routine before it actually stops, we are going
    // to have missing shapes because the update routine will be executed again while still falling,
    // so it won't be analyzed again later, So everyhing will be stopped!
    // This action will be executed once the current fall (note that the method is not evaluating the fall)
    // is evaluated by the update
    public void AddCallback ( PendingCallbackType callback )
    {
        // The callback runs at most once, on the next frame with no avatar tween alive.
        pendingCallbacks.Add ( callback );
    }

    private void ProcessPendingCallbacks ()
    {
        // Runs every queued action in order, then empties the list.
        foreach ( PendingCallbackType callback in pendingCallbacks )
        {
            callback ();
        }

        pendingCallbacks.Clear ();
    }

    // routine that run every turn checking all buttons dormant, enamble and decrease counters
    private void UpdateButtonsDormant ()
    {
        foreach ( ( int , int ) cell in bufferButtonDormant )
        {
            int row = cell.Item1;
            int col = cell.Item2;

            GameObject tile = board.GetBackground ( row , col );
            ButtonDormant db = tile.GetComponent < ButtonDormant > ();

            // A counter of 2 reaches 0 after two manual-match frames. The button then wakes and
            // its reverse action runs, and because the counter stays at 0 it wakes only once.
            if ( db.Counter > 0 )
            {
                db.Counter--;
                db.UpdateCounterUI();

                if ( db.Counter == 0 )
                {
                    db.GoAwake ();
                    board.callbacks.ProcessButtonReverseActionCallback(tile);

                    board.sfx1.Play ( SFX1.Types.REVEAL_CELL , board.GetBackground ( row , col ) );
                    board.sound.PlaySoundMisc ( SessionsAudioManager.MiscType.BUTTON_DORMANT_AWAKE );
                }
            }
        }
    }

    public void DestroyedByPowerUp ( IEnumerable < GameObject > destructionTargets )
    {
        foreach ( GameObject o in destructionTargets )
        {
            // Pieces without a charger are destroyed with the crate effect. Chargers are boosted
            // instead, except globe fish of any kind, which a power-up leaves untouched.
            NeoCharger charger = o.GetComponent < NeoCharger > ();
            if ( charger == null )
            {
                DestroySingleCandy ( o , true );
                board.sfx1.Play ( SFX1.Types.CRATE , o );
            }
            else if (!(o?.GetComponent<Shape>()!=null && (o.GetComponent<Shape>().Type == ShapeType.GlobeFish || o.GetComponent<Shape>().Type == ShapeType.GlobeFish2 || o.GetComponent<Shape>().Type == ShapeType.GlobeFish3 || o.GetComponent<Shape>().Type == ShapeType.GlobeFish4)))
            {
                charger.BoostCharge ();
            }
        }
    }

    // this applies beside a match is success.
    public void DestroySingleCandy ( GameObject candy , bool destroyedByPowerUp = false)
    {
        // With no profile, or with powerful power-ups enabled, a power-up hit first clears a leaf,
        // crate, rock or tinted tile at the cell and returns. Otherwise it removes a regular shape
        // and goes on below.
        bool withExtras = SessionPlayerProfile.active == null || SessionPlayerProfile.active.m3Config.powerfulPowerUps;

        if( destroyedByPowerUp && withExtras)
        {
            int r = -1;
            int c = -1;
            if(candy.GetComponent<Shape>()!=null)
            {
                r = candy.GetComponent<Shape>().Row;
                c = candy.GetComponent<Shape>().Column;
            }
            else if(candy.GetComponent<BackgroundTile>()!=null)
            {
                r = candy.GetComponent<BackgroundTile>().Row;
                c = candy.GetComponent<BackgroundTile>().Column;
            }
            else if( candy.GetComponent<Leaf>()!=null)
            {
                r = candy.GetComponent<Leaf>().Row;
                c = candy.GetComponent<Leaf>().Column;
            }
            if(r>-1 && c>-1)
            {
                if(board.IsLeaf(r,c))
                {
                    board.candyOut.RemoveLeaf(r,c);
                    return;
                }
                else if( board.IsShapeType(r,c,ShapeType.Crate))
                {
                    _buffer_removeCrates.Clear();
                    _buffer_removeCrates.Add((r,c));
                    board.candyOut.RemoveCrate(_buffer_removeCrates);        
                    return;
                }
                else if( board.IsShapeType(r,c,ShapeType.Rock))
                {
                    board.candyOut.DestroyRock(r,c);
                    return;
                }
                else if( board.IsBackgroundType(r,c,BackgroundTileType.Tinted))
                {
                    // A tinted tile counts toward the goal only while the goal is unmet, and a
                    // regular shape on it is removed as well.
                    board.candyOut.RemoveBackgroundObject(r,c);
                    if(!board.goals.Reached())  // count only if score meter was not completed
                    {
                        board.goals.Conquered(candy);
                    }
                    if(board[r,c]!=null && board[r,c].GetComponent<Shape>()!=null && ShapeTypeUtilities.IsRegularShape(board[r,c].GetComponent<Shape>().Type))
                    {
                        GameObject obj = board[r,c];
                        board.SetLocked( r , c , true);
                        board.Remove ( obj );
                        board.candyOut.GetOut ( obj );
                        obj.ReturnToSuperPool();
                        }
                    return;
                }
                else if(board[r,c]!=null && board[r,c].GetComponent<Shape>()!=null && ShapeTypeUtilities.IsRegularShape(board[r,c].GetComponent<Shape>().Type))
                {
                    GameObject obj = board[r,c];
                    board.SetLocked( r , c , true);
                    board.Remove ( obj );
                    board.candyOut.GetOut ( obj );
                    obj.ReturnToSuperPool();
                }
            }
        }

        // The cell comes from the piece's Shape or BackgroundTile. Only a regular shape found at
        // that cell is destroyed, and any other object there is left alone.
        int row = -1;
        int col = -1;

        if ( candy.GetComponent < Shape > () != null )
        {
            row = candy.GetComponent < Shape > ().Row;
            col = candy.GetComponent < Shape > ().Column;
        }
        else if ( candy.GetComponent < BackgroundTile > () != null )
        {
            row = candy.GetComponent < BackgroundTile > ().Row;
            col = candy.GetComponent < BackgroundTile > ().Column;
        }
        else
        {
            return;
        }

        if ( board [ row , col ] == null ||
             board [ row , col ].GetComponent<Shape>() == null ||
             !ShapeTypeUtilities.IsRegularShape ( board [ row , col ].GetComponent < Shape > ().Type ) )
        {
            return;
        }

        GameObject candyObj = board [ row , col ];

        // Locking the emptied cell keeps it out of the free-cell test in MarkForCollapse and out
        // of StealCandy until UpdateFalling finds it empty and unlocks it.
        board.SetLocked ( row , col , true );

        // remove candies from matched position
        board.Remove ( candyObj );

        board.candyOut.GetOut ( candyObj );
        candyObj.ReturnToSuperPool();
    }

    // destroy matched candies, cascades, etc
    public void DestroySingleCandyManual ( GameObject candy )
    {
        // Non-regular pieces are ignored. Regular ones are destroyed with full neighbour effects
        // and counted toward the goal while it is still unmet.
        if ( !ShapeTypeUtilities.IsRegularShape ( candy.GetComponent < Shape > ().Type ) )
        {
            return;
        }

        DestroySingleCandyManual ( candy , 1 );

        if ( !board.goals.Reached () )
        {
            board.goals.Conquered ( candy );
        }
    }

    public void DestroySingleCandyManual ( GameObject candy , int candyCountInMatch )
    {
        int row = candy.GetComponent < Shape > ().Row;
        int col = candy.GetComponent < Shape > ().Column;

        // Background, neighbour, charger, leaf and wall effects all run before the piece leaves
        // the board, while its cell is still known.
        EvaluateBackground ( row , col );

        // key goes under cropper
        board.neighborMatches.EvaluateNeighbors ( row , col , candyCountInMatch );
        
        // charge globe fish in the neighbors
        board.neighborMatches.ProcessChargablesInNeighbors(row,col,manualMatches.Count);

        // diferent kinds of leaves
        board.neighborMatches.ProcessLeavesInNeighbors(row,col);

        EvaluateWallsBreak ( row , col );

        board.SetLocked ( row , col , true );

        //p remove candies from matched position
        board.Remove ( candy );

        //p create effects
        board.candyOut.GetOut ( candy );
        candy.ReturnToSuperPool();
    }

    // shapes at the back are stealing candies from the cells below them if they are empty
    // happens every turn results of gravity issues
    private void StealCandy ()
    {
        // Empty, visible, unlocked, allowed cells that cannot be refilled from above pull a piece
        // in through board.StealCandy. Update calls this only when column changes are allowed.
        for ( int row = 0 ; row < rows ; row++ )
        {
            for ( int col = 0 ; col < cols ; col++ )
            {
                if ( board.IsVisibleCell ( row , col ) && board.IsFreeCell ( row , col ) && !board.IsLocked ( row , col ) && !board.IsForbidden ( row , col ) && !board.IsVerticallyRefillableCell ( row , col ) )
                {
                    board.StealCandy ( row , col );
                }
            }
        }
    }

    private bool IsInBattle()
    {
        // Battle mode follows the boss's activated flag.
        return board.boss.activated;
    }

    // matched shape hits the boss,
    // increases its attack line, damage taken bosses, etc
    private void HitBoss( GameObject candy )
    {
        // Every matched piece fires a regular attack at the boss.
        board.candyOut.FireBattleRegularAttack(candy, board.GetBossAsTarget());
    }

    // check status per frame
    private void CheckGameModeCondition ()
    {
        // A reached goal ends the check and removes the missing-goal highlight, so no defeat can
        // follow.
        if ( board.goals.Reached () )
        {
            missingGoalHL.CancelHighlight();
            return;
        }

        if ( oracle.IsShowingTimer () )
        {
            if ( oracle.timer.IsExpired () )
            {
                oracle.OnDefeat ( Oracle.DefeatType.Time );
            }
        }
        else if ( oracle.IsShowingMoveCounter () )
        {
            // When moves run out, swapping is disabled first, and defeat waits for any avatar
            // walk, royal move or jump still running.
            if ( oracle.moveCounter.IsExpired () )
            {
                //p close swapper input when moves are over
                board.swapper.gameObject.SetActive ( false );

                if ( postGameWait && postGameTimer < 0.5f )
                {
                    postGameTimer += Time.deltaTime;
                    return;
                }

                // wait because falling shape may negate move over
                if ( avatarMoveSequence != null && avatarMoveSequence.IsActive() )
                {
                    return;
                }

                //p wait for Royal avatar to finish moving
                if ( IsMovingRoyalAvatar() || IsJumpingRoyalAvatar() )
                {
                    return;
                }

                // An avatar at a tube opening with royal goals left earns one half-second grace
                // period. After it, postGameWait stays true, so the grace is not granted again.
                if ( bufferAvatar.Count > 0 && IsStandingAtPipeOpening() && bufferRoyalGoal.Count > 0 && !postGameWait )
                {
                    postGameWait = true;
                    return;
                }

                // there's no victory, did not run out of candies, and did not wait enough for the avvatar
                if(bufferGlobeFish3.Count==0 && hittingFish2)
                {
                    return;
                }

                oracle.OnDefeat ( Oracle.DefeatType.Moves );
            }
        }
    }

    private bool IsThereAnyPath ()
    {
        // Returns false without an avatar. Otherwise it returns true as soon as any royal goal is
        // reachable under the same predicates as the royal walk.
        if ( bufferAvatar.Count == 0 )
        {
            return false;
        }

        ( int , int ) avatarPos = ( bufferAvatar [ 0 ].GetComponent < Shape > ().Row , bufferAvatar [ 0 ].GetComponent < Shape > ().Column );
        ( int , int ) targetGoal = ( -1 , -1 );

        foreach ( GameObject goal in bufferRoyalGoal )
        {
            targetGoal = ( goal.GetComponent < Shape > ().Row , goal.GetComponent < Shape > ().Column );

            if ( pathFinderExt.HasPath ( avatarPos , targetGoal , IsRoyalSource , IsRoyalTarget, IsRoyalPath ) )
            {
                return true;
            }
        }
        return false;
    }

    // adds coins to the active profile and refreshes the coins label
    public void UpdateCoins ( int coinsDelta )
    {
        // Needs an active profile. With 100 profile coins, 12 level coins and a delta of 5, the
        // profile holds 105 and the label shows 117.
        SessionPlayerProfile.active.coins += coinsDelta;
        startCoins = SessionPlayerProfile.active.coins;
        oracle.lblCoins.text = ( startCoins + coins ).ToString ();
    }

    // method of Update which increase visible candies and incremental coins per match
    // will not count matches in views
    private void AwardCoins ( IEnumerable < GameObject > candies )
    {
        // Only frames with at least 5 matched pieces pay out: one coin per piece, plus 15 in
        // battle. Six pieces in battle give 21.
        if ( candies.Count () >= 5 )
        {
            coins += candies.Count ();

            if ( IsInBattle () )
            {
                coins += 15;
            }

            oracle.lblCoins.text = ( startCoins + coins ).ToString ();

            board.sound.PlaySoundMisc ( SessionsAudioManager.MiscType.GOT_COINS );


            foreach ( GameObject candy in candies )
            {
                board.candyOut.ShowCoins ( candy );
            }
        }

        //p Record the number of candies that be absorbed for batch analysis
        candyCount += candies.Count ();
    }

    public void RegisterAfterMoveUpdatable(GameObject updatable)
    {
        // Adds the piece to both lists, skipping any list that already holds it.
        if( !bufferAfterMoveUpdatables.Contains(updatable))
            bufferAfterMoveUpdatables.Add( updatable );
        if( !bufferSmellyFish.Contains(updatable))
            bufferSmellyFish.Add ( updatable );
    }

    public void UnregisterAfterMoveUpdatable(GameObject updatable)
    {
        // Removes the piece from both lists.
        bufferAfterMoveUpdatables.Remove( updatable );
        if( bufferSmellyFish.Contains(updatable))
            bufferSmellyFish.Remove( updatable );
    }

    public void RegisterCellUpdatable(int row, int col)
    {
        // Duplicate cells are not checked. Each registration counts down and reveals on its own.
        var cell = new UpdatableCell();
        cell.row = row;
        cell.col = col;
        cell.counter = CELL_UPDATABLE_START_COUNTER;
        bufferCellUpdatables.Add( cell );
    }

    public void RegisterSmellyFish(GameObject updatable)
    {
        // Adds a target for the avatar's walk unless the list already holds it.
        if ( !bufferSmellyFish.Contains ( updatable ) ) {
            bufferSmellyFish.Add ( updatable );
        }
    }

    // returns the avatar if exists
    public (int,int) GetAvatarRowCol()
    {
        // Returns the first avatar's cell, or (-1,-1) when the level has none.
        if(bufferAvatar.Count>0)
        {
            var avatarPos = ( bufferAvatar[0].GetComponent<Shape>().Row, bufferAvatar[0].GetComponent<Shape>().Column );
            return (avatarPos.Item1,avatarPos.Item2);
        }
        else
        {
            return (-1,-1);
        }
    }

    // configures stars in the levels. gets the board from oracle.
    private void SetupStars()
    {
        // Stars come only from levels above 0 with a star list in the layout. They are numbered
        // from 1 in layout order and checked against the profile with the level minus one, and
        // with no profile no star is placed.
        bufferStars.Clear();
        bufferGotStars.Clear();
        evaluateStarsAtEnd = false;
        int l = oracle.GetLevel();

        if(board.layout.Star != null && l>0)
        {
            int starIndex = 0;
            foreach(var star in board.layout.Star)
            {
                int row = star.Item1;
                int col = star.Item2;
                int type = star.Item3;
                int side = star.Item4;

                starIndex++;

                if(SessionPlayerProfile.active == null || SessionPlayerProfile.active.HasStar(l - 1,starIndex))
                {
                    Debug.Log($"Continue. Has star at index {starIndex}");
                    continue;
                }
                Debug.Log($"Has yet to get star at index {starIndex} of type {type}, at {row}, {col}");

                board.SetStar(row,col,(StarType)type,(StarOpenSide.OpenSide)side);
                
                // Type 3 stars are not captured by touch. They mark the level for
                // EvaluateOtherStars.
                bufferStars.Add((row,col,type));
                if(type==3)
                {
                    evaluateStarsAtEnd=true;
                }
            }
        }
    }

    // is there a star in this cell in this moment in the game?
    public bool IsStarOnBoard(int row, int col)
    {
        // Looks only at bufferStars, which is not trimmed on capture, so a collected star's cell
        // still returns true.
        foreach((int,int,int) star in bufferStars)
        {
            int sr = star.Item1;
            int sc = star.Item2;
            if(row==sr && col == sc)
            {
                return true;
            }
        }
        return false;
    }

    // is there a star in this level of type other waiting to be caught?
    public bool HasOtherTypeStar()
    {
        // True when any placed star is type 3, whether or not it has been captured.
        foreach((int,int,int) star in bufferStars)
        {
            int type = star.Item3;

            if(type==3)
            {
                return true;
            }
        }
        return false;
    }

    // counter of secret stars in the level
    public int GetSecretStarCount()
    {
        // Counts the placed stars of type 2, captured or not.
        int c = 0;
        foreach((int,int,int) star in bufferStars)
        {
            int type = star.Item3;

            if(type==2)
            {
                c++;
            }
        }
        return c;
    }

    // method to check if the 'other' star is in the scoring screen
    // route: score meter completed -> others star screen -> score sceen: trigger next level.
    public void EvaluateOtherStars()
    {
        // Runs once per level. Each uncaptured type 3 star is captured only when no RoyalGoal is
        // left on the board.
        if(!evaluateStarsAtEnd)
        {
            return;
        }
        foreach((int,int,int) star in bufferStars)
        {
            int row = star.Item1;
            int col = star.Item2;
            
            if ( star.Item3 == 3 && !bufferGotStars.Contains((row,col)) && board.GetAnyShape(ShapeType.RoyalGoal) == null  ) {
                Debug.Log("Got the star with type 'Other'");
                bufferGotStars.Add((row,col));
            }
        }

        evaluateStarsAtEnd = false;
    }

    // gets stars captured during the level (not only secret)
    public List<(int,int)> GetAllCapturedStars()
    {
        // Returns the live list rather than a copy, so callers see later captures and the clearing
        // done by SetupStars.
        return bufferGotStars;
    }
}
