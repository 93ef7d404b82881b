/*
 * Looks at the four side-by-side cells around a board position and reports on or acts on what they
 * hold: shapes of a given type, background tiles of a given type, background stars, leaves,
 * chargers that fill from adjacent matches, and cells that are off the board or not visible. Every
 * public query first writes the four coordinates into the shared neighborhood array, then scans it
 * and skips cells outside the board. The list-returning helpers all reuse one shared list that is
 * cleared at the start of each call, so a returned list is only valid until the next query. After
 * a match, EvaluateNeighbors, ProcessChargablesInNeighbors and ProcessLeavesInNeighbors apply the
 * effects. They remove crates and leaves through board.candyOut, award stars through
 * board.analyzer and charge NeoCharger components.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class NeighborMatches : MonoBehaviour
{

    public SessionBoard board;
    /// <summary>
    /// Four-slot buffer reused by every query and overwritten on each call, in the order up, right,
    /// down, left as LoadNeighborhood fills it.
    /// </summary>
    readonly (int row, int col)[] neighborhood = new (int row, int col)[4];
    /// <summary>
    /// Shared result buffer returned by several methods; a caller that needs the contents after
    /// another query must copy them first.
    /// </summary>
    List<(int row, int col)> TypeInNeighborhoodList = new List<(int row, int col)>();

    /* Neighborhood:
  (1,0)  
(0,-1) A (0,1)
  (-1,0)
     */

    private readonly Vector3 fishHitPunch = new Vector3(15, 15, 15);

    public void BuildLayout()
    {

    }


    /// <summary>
    /// Fills the slots with the cells above, right, below and left, e.g. (3,4) gives (4,4), (3,5),
    /// (2,4), (3,3); coordinates may lie off the board, so every caller checks IsCellInRange.
    /// </summary>
    private void LoadNeighborhood(int row, int col, (int row, int col)[] neighborhood)
    {
        neighborhood[0] = (row + 1, col);
        neighborhood[1] = (row, col + 1);
        neighborhood[2] = (row - 1, col);
        neighborhood[3] = (row, col - 1);
    }

    delegate bool TileTypeChecker(SessionBoard board, int row, int col);
    /// <summary>
    /// Maps a shape type to a cell predicate, some through dedicated board checks and others by
    /// comparing the shape type; a type with no case gets a predicate that is always false, so
    /// queries for it come back empty.
    /// </summary>
    private TileTypeChecker GetTypeChecker(ShapeType type)
    {
        switch(type)
        {
            case ShapeType.Crate: 
                return delegate(SessionBoard board, int row, int column)
                {
                    return board.IsCrate(row, column);
                };

            case ShapeType.Charger:
                return delegate(SessionBoard board, int row, int column)
                {
                    return board.IsChargable(row, column);
                };

            case ShapeType.Key:
                return delegate(SessionBoard board, int row, int column)
                {
                    return board.IsKey(row, column);
                };

            case ShapeType.StrictKey:
                return delegate (SessionBoard board, int row, int column)

                {
                    return board.IsStrictKey(row, column);
                };
            case ShapeType.Door:

                return delegate(SessionBoard board, int row, int column)

                {
                    return board.IsDoor(row, column);
                };

            case ShapeType.GoldenEgg:

                return delegate (SessionBoard board, int row, int column)

                {
                    return board.IsGoldenEgg(row, column);
                };

            case ShapeType.SmellyFish:
                return delegate(SessionBoard board, int row, int column)

                {
                    return board.IsShapeType(row, column, ShapeType.SmellyFish);
                };


            case ShapeType.BossBomb:
                return delegate (SessionBoard board, int row, int column)

                {
                    return board.IsShapeType(row, column, ShapeType.BossBomb);
                };

            case ShapeType.Avatar:
                return delegate (SessionBoard board, int row, int column)

                {
                    return board.IsShapeType(row, column, ShapeType.Avatar);
                };

            case ShapeType.RoyalAvatar:
                return delegate (SessionBoard board, int row, int column)

                {
                    return board.IsShapeType(row, column, ShapeType.RoyalAvatar);
                };

            case ShapeType.Star:
                return delegate (SessionBoard board, int row, int column)

                {
                    return board.IsShapeType(row, column, ShapeType.Star);
                };
            default:
                return delegate (SessionBoard board, int row, int column)

                {
                    return false;
                };
        }



    }
    /// <summary>
    /// Keeps in-range neighbors that match the checker, but skips leaf cells even when they hold
    /// the type; the result is the shared list, cleared first.
    /// </summary>
    private List<(int row, int col)> TypeInNeighborhood(SessionBoard board, (int row, int col)[] neighborhood, ShapeType type)
    {
        TypeInNeighborhoodList.Clear();
        var checker = GetTypeChecker(type);

        foreach (var nb in neighborhood)
        {
            int row = nb.row;
            int col = nb.col;

            if (board.IsCellInRange(row, col))
            {
                if (!board.IsLeaf(row, col) && checker(board, row, col))
                {
                    TypeInNeighborhoodList.Add((row, col));
                }
            }
        }

        return TypeInNeighborhoodList;

    }

    /// <summary>
    /// Returns at the first in-range neighbor with the given background type; unlike the shape
    /// queries, leaf cells are not excluded.
    /// </summary>
    public bool BackgroundInNeighborhood((int row, int col)[] neighborhood, BackgroundTileType bkType)
    {
        foreach (var nb in neighborhood)
        {
            int row = nb.row;
            int col = nb.col;

            if (board.IsCellInRange(row, col))
            {
                if (board.IsBackgroundType(row, col, bkType))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// True when any in-range neighbor has a background object whose star is anything but None;
    /// cells without a background object are passed over.
    /// </summary>
    public bool BackgroundStarInNeighborhood((int row, int col)[] neighborhood)
    {
        foreach (var nb in neighborhood)
        {
            int row = nb.row;
            int col = nb.col;

            if (board.IsCellInRange(row, col))
            {
                GameObject bkTile = board.GetBackground(row, col);
                if (bkTile != null)
                {
                    BackgroundTile bkComp = bkTile.GetComponent<BackgroundTile>();

                    if (bkComp.Star != StarType.None)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Same test as BackgroundInNeighborhood, but collects every matching cell into the shared list
    /// instead of stopping at the first.
    /// </summary>
    public List<(int row, int col)> BackgroundsInNeighborhood((int row, int col)[] neighborhood, BackgroundTileType bkType)
    {
        TypeInNeighborhoodList.Clear();
        foreach (var nb in neighborhood)
        {
            int row = nb.row;
            int col = nb.col;

            if (board.IsCellInRange(row, col))
            {
                if (board.IsBackgroundType(row, col, bkType))
                {
                    TypeInNeighborhoodList.Add((row, col));
                }
            }
        }

        return TypeInNeighborhoodList;
    }

    /// <summary>
    /// Collects every in-range neighbor whose background carries a star, into the shared list.
    /// </summary>
    public List<(int row, int col)> BackgroundStarsInNeighborhood((int row, int col)[] neighborhood)
    {
        TypeInNeighborhoodList.Clear();
        foreach (var nb in neighborhood)
        {
            int row = nb.row;
            int col = nb.col;

            if (board.IsCellInRange(row, col))
            {
                GameObject bkTile = board.GetBackground(row, col);
                if (bkTile != null)
                {
                    BackgroundTile bkComp = bkTile.GetComponent<BackgroundTile>();

                    if (bkComp.Star != StarType.None)
                    {
                        TypeInNeighborhoodList.Add((row, col));
                    }
                }
            }
        }

        return TypeInNeighborhoodList;
    }

    /// <summary>
    /// Handles the neighbors of a match at (row, col): it removes adjacent crates through candyOut
    /// and awards each adjacent star whose open side faces the match. It returns a copy of the
    /// removed crate cells, or null when there were none.
    /// </summary>
    public List<(int row, int col)> EvaluateNeighbors(int row, int col, int candyCountInMatch)
    {

        //Get the neighborhood

        LoadNeighborhood(row, col, neighborhood);

        List<(int row, int col)> result = null;
        //Process the crates
        List<(int row, int col)> types;
        types = TypeInNeighborhood(board, neighborhood, ShapeType.Crate);
        if (types.Count > 0)
        {
            board.candyOut.RemoveCrate(types);
              // The copy is needed because the star query below clears the shared list that types
              // points to.
              result = new List<(int row, int col)>(types);
        }

        //Star

        var starTypes = TypeInNeighborhood(board, neighborhood, ShapeType.Star);
        if (starTypes.Count > 0)
        {
            foreach (var type in starTypes)
            {
                int st_row = type.row;
                int st_col = type.col;

                //Making sure the recent match is on the star's open side

                GameObject target_go = board[st_row, st_col];
                var starOpen = target_go.GetComponent<StarOpenSide>();
                if (starOpen != null)
                {
                    // Logged for every neighboring star that has a StarOpenSide, whether or not it
                    // is awarded.
                    Debug.Log(string.Format("Star at ({0}, {1}). Combination at {2}, {3}. Open side: {4}", st_row, st_col, row, col, starOpen.GetSide()));
           
                        // The star's open side must face the match cell, e.g. a match at (2,2) and
                        // a star above it at (3,2) count only with OpenSide.Down; each neighbor
                        // differs from the match in one coordinate, so only one clause can apply.
                        if (
                        (st_row == row + 1 && starOpen.GetSide() == StarOpenSide.OpenSide.Down) ||
                        (st_row == row - 1 && starOpen.GetSide() == StarOpenSide.OpenSide.Up) ||
                        (st_col == col + 1 && starOpen.GetSide() == StarOpenSide.OpenSide.Left) ||
                        (st_col == col - 1 && starOpen.GetSide() == StarOpenSide.OpenSide.Right)
                        )
                    {
                        // Called once per star that passes, so two qualifying stars give two
                        // awards.
                        board.analyzer.GotStar(st_row, st_col, StarType.Normal);
                    }
                }
                
            }
        }

        return result; //Return types that need to be removed from candyOut

    }

    /// <summary>
    /// Reads the position from the candy's Shape component and then works like the row/column
    /// overload.
    /// </summary>
    public bool ShapeInNeighbors(GameObject candy, ShapeType shapeType)
    {
        int row = candy.GetComponent<Shape>().Row;
        int col = candy.GetComponent<Shape>().Column;

        LoadNeighborhood(row, col, neighborhood);


        return TypeInNeighborhood(board, neighborhood, shapeType).Count > 0;
    }

    public bool ShapeInNeighbors(int row, int col, ShapeType shapeType)
    {
        LoadNeighborhood(row, col, neighborhood);

        return TypeInNeighborhood(board, neighborhood, shapeType).Count > 0;
    }

    public bool BackgroundInNeighbors(int row, int col, BackgroundTileType bkType)
    {
        LoadNeighborhood(row, col, neighborhood);

        return BackgroundInNeighborhood(neighborhood, bkType);
    }

    public bool BackgroundStarInNeighbors(int row, int col)
    {
        LoadNeighborhood(row, col, neighborhood);

        return BackgroundStarInNeighborhood(neighborhood);
    }


    /// <summary>
    /// When several neighbors qualify, one is chosen at random; the integer Random.Range excludes
    /// its upper bound, so the index runs from 0 to Count-1. Returns null when none qualify.
    /// </summary>
    public GameObject GetNeighborShape(int row, int col, ShapeType shapeType)
    {
        LoadNeighborhood(row, col, neighborhood);

        var types = TypeInNeighborhood(board, neighborhood, shapeType);

        if (types.Count > 0)
        {

            var target = types[UnityEngine.Random.Range(0, types.Count)];
            int t_row = target.row;
            int t_col = target.col;


            return board[t_row, t_col];
        }
        return null;
    }

    /// <summary>
    /// Same random pick as GetNeighborShape, but over background tiles of the given type, and it
    /// returns the background object.
    /// </summary>
    public GameObject GetNeighborBackgrounds(int row, int col, BackgroundTileType bkType)
    {
        LoadNeighborhood(row, col, neighborhood);

        var types = BackgroundsInNeighborhood(neighborhood, bkType);

        if (types.Count > 0)
        {

            var target = types[UnityEngine.Random.Range(0, types.Count)];
            int t_row = target.row;
            int t_col = target.col;


            return board.GetBackground(t_row, t_col);
        }
        return null;
    }

    /// <summary>
    /// Returns the shared list itself, so the caller should copy it before making another query.
    /// </summary>
    public List<(int row, int col)> GetNeighborsStarBackground(int row, int col)
    {
        LoadNeighborhood(row, col, neighborhood);

       return BackgroundStarsInNeighborhood(neighborhood);
    }
    /// <summary>
    /// Works in two passes. The first collects occupied, non-leaf neighbors whose NeoCharger
    /// charges by adjacent matches. The second plays hit feedback for globe fish and charges each
    /// collected piece by the match size.
    /// </summary>
    public void ProcessChargablesInNeighbors(int r, int c, int candies)
    {
        TypeInNeighborhoodList.Clear();
        LoadNeighborhood(r, c, neighborhood);

        //Grab the chargables

        foreach (var t in neighborhood)
        {
            int row = t.row;
            int col = t.col;

            if (board.IsCellInRange(row, col))
            {
                if (!board.IsLeaf(row, col))
                {
                    if (board[row, col] != null)
                    {
                        if (board[row, col].GetComponent<NeoCharger>() != null)
                        {
                            if (board[row, col].GetComponent<NeoCharger>().chargeMethod == NeoCharger.ChargeMethod.ByAdjacentMatches)
                            {
                                TypeInNeighborhoodList.Add((row, col));
                            }
                        }
                    }
                }

            }
        }

        //Process the chargables

        foreach (var cg in TypeInNeighborhoodList)
        {
            int row = cg.row;
            int col = cg.col;

            GameObject chargeable = board[row, col];
            NeoCharger charger = chargeable.GetComponent<NeoCharger>();

            bool shape = chargeable.GetComponent<Shape>() != null;
            bool isGlobeFish1 = shape && chargeable.GetComponent<Shape>().Type == ShapeType.GlobeFish;
            bool isGlobeFish2 = shape && chargeable.GetComponent<Shape>().Type == ShapeType.GlobeFish2;
            if (isGlobeFish1)
            {
                //Sound
                board.sfx1.Play(SFX1.Types.HIT_FISH, chargeable);
                board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.HIT_FISH);


                // The punch is skipped while the transform is already tweening, so rapid hits do
                // not stack rotations.
                if (!chargeable.transform.DOIsTweening())
                {
                    chargeable.transform.DOPunchRotation(fishHitPunch, 1f, 10, 1f);
                }
            }
            else if (isGlobeFish2)
            {
                //Sound
                board.sfx1.Play(SFX1.Types.HIT_FISH, chargeable);
                board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.HIT_FISH);
            }



            // Adds candies times the charger's ChargeUnit, e.g. a 3-candy match with unit 0.1 adds
            // 0.3.
            charger.Charge(candies);

        }

    }

    /// <summary>
    /// Collects occupied leaf cells among the neighbors first, then removes each one through
    /// candyOut.
    /// </summary>
    public void ProcessLeavesInNeighbors(int r, int c)
    {
        TypeInNeighborhoodList.Clear();
        LoadNeighborhood(r, c, neighborhood);

        //Grab the leaves

        foreach (var t in neighborhood)
        {
            int row = t.row;
            int col = t.col;

            if (board.IsCellInRange(row, col))
            {
                if (board[row, col] != null)
                {
                    if (board.IsLeaf(row, col))
                    {
                        TypeInNeighborhoodList.Add((row, col));
                    }
                }
            }
        }

        //Process the leaves

        foreach (var cg in TypeInNeighborhoodList)
        {
            int row = cg.row;
            int col = cg.col;
            board.candyOut.RemoveLeaf(row, col);
        }

    }

    /// <summary>
    /// Returns true as soon as a neighbor is off the board or not visible, so a cell on the board
    /// edge always gives true. Range is tested first so IsVisibleCell only sees in-range cells.
    /// </summary>
    public bool InvisibleOrOOBInNeighbors(int r, int c)
    {
        LoadNeighborhood(r, c, neighborhood);
        foreach(var t in neighborhood)
        {
            int row = t.row;
            int col = t.col;

            if (!board.IsCellInRange(row, col))
            {
                return true;
            }
            if (!board.IsVisibleCell(row, col))
            {
                return true;
            }
        }
        return false;
    }
}
