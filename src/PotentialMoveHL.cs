/*
 * Shows a looping hint cursor for the board's current potential match, sliding it from the piece
 * to move to the cell it should move into. Update polls potentialMatches every frame. The
 * animation is rebuilt only when a different list arrives or the same list holds other cells than
 * lastHLCells, so an unchanged hint keeps animating. Activate must run first, because it binds
 * potentialMatches from the board.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;

public class PotentialMoveHL : MonoBehaviour
{
    public SessionBoard board;
    public GameObject cursor;
    private List<Tuple<int,int>> lastPotentialMatch;
    Sequence seq;

    private PotentialMatches potentialMatches;

    /// <summary>
    /// Value copy of the cells last highlighted. It lets ValidatePotentialMatch notice when the
    /// same list object has been changed in place.
    /// </summary>
    private List<(int,int)> lastHLCells = new List<(int, int)>();

    void HL()
    {
        // Fewer than three cells cannot describe a move, so the cursor is hidden.
        if (lastPotentialMatch.Count < 3)
        {
            Cancel();
            return;
        }
        var rowAlignIndex = -1;
        
        var rowIndex = -1;
        var rowIndex2 = -1;

        var colFirst = -1;
        var colSecond = -1;
            
        var colAlignIndex = -1;
        
        // Scans the cells in order for a repeated row among the first two distinct rows, or else a
        // repeated column, and stops at the first repeat. For each cell, the row test runs before
        // the column test. Example: (2,3),(2,4),(3,5) stops at the second cell, with row 2
        // aligned.
        foreach (var match in lastPotentialMatch)
        {
            var row = match.Item1;
            var col = match.Item2;
            
            if (rowIndex == -1)
            {
                rowIndex = row;
            } else if (row == rowIndex)
            {
                rowAlignIndex = row;
                break;
            } else
            {
                if (rowIndex2 == -1)
                {
                    rowIndex2 = row;
                } else if (row == rowIndex2)
                {
                    rowAlignIndex = row;
                    break;
                }
            }
            
            if (colFirst == -1)
            {
                colFirst = col;
            } else if (col == colFirst)
            {
                colAlignIndex = col;
                break;
            } else
            {
                if (colSecond == -1)
                {
                    colSecond = col;
                } else if (col == colSecond)
                {
                    colAlignIndex = col;
                    break;
                }
            }
        }

        var potentialRow = -1;
        var potentialCol = -1;

        var joinRow = -1;
        var joinCol = -1;

        // Row-aligned case: the cell off that row is the piece to move, and its column is where it
        // lands. In the example, potential is (3,5) and join is (2,5). Despite its name, maxCol
        // ends up holding the smallest column.
        if (rowAlignIndex > -1)
        {
            joinRow = rowAlignIndex;

            var maxCol = int.MaxValue;
            
            foreach (var match in lastPotentialMatch)
            {
                var row = match.Item1;
                var col = match.Item2;

                if (col < maxCol)
                {
                    maxCol = col;
                }

                if (row != rowAlignIndex)
                {
                    potentialRow = row;
                    potentialCol = col;
                }
            }
            if (potentialRow > -1)
            {
                joinCol = potentialCol;
            }
            else
            {
                // All cells on one row: the gap is located from the smallest column.
                // (2,3),(2,5),(2,6) moves column 3 into column 4, and (2,3),(2,4),(2,6) moves
                // column 6 into column 5.
                potentialRow = rowAlignIndex;
                
                if (!lastPotentialMatch.Contains((rowAlignIndex, maxCol+1).ToTuple()))
                {
                    potentialCol = maxCol;
                    joinCol = maxCol + 1;
                }
                else if (!lastPotentialMatch.Contains((rowAlignIndex, maxCol+2).ToTuple()))
                {
                    potentialCol = maxCol + 3;
                    joinCol = maxCol + 2;
                }
            }
        }
        else
        {
            // Column-aligned case, mirroring the row case. For example, (1,4),(2,4),(3,5) gives
            // potential (3,5) and join (3,4). A single-column list fills its gap starting from
            // minRow.
            joinCol = colAlignIndex;

            var minRow = int.MaxValue;
            
            foreach (var match in lastPotentialMatch)
            {
                var row = match.Item1;
                var col = match.Item2;

                if (row < minRow)
                {
                    minRow = row;
                }

                if (col != colAlignIndex)
                {                    
                    potentialRow = row;
                    potentialCol = col;
                }
            }
            if (potentialCol > -1)
            {
                joinRow = potentialRow;
            }
            else
            {
                potentialCol = colAlignIndex;

                if (!lastPotentialMatch.Contains((minRow+1, colAlignIndex).ToTuple()))
                {
                    potentialRow = minRow;
                    joinRow = minRow + 1;
                }
                else if (!lastPotentialMatch.Contains((minRow+2, colAlignIndex).ToTuple()))
                {
                    potentialRow = minRow + 3;
                    joinRow = minRow + 2;
                }
            }
        }

        var potentialGO = board.GetBackground(potentialRow, potentialCol);
        var joinGO = board.GetBackground(joinRow, joinCol);
        // The previous tween is killed before the cursor jumps to the start cell, so only one
        // animation ever drives the cursor.
        if (seq != null)
        {
           seq.Kill();
           seq = null;
        }
        cursor.transform.position = potentialGO.transform.position;
        cursor.SetActive(true);

        seq = DOTween.Sequence();
        var duration = 0.7f;
        // The move yo-yos endlessly between the two cells, so the cursor swings back and forth
        // until Cancel kills the sequence.
        seq.Append(cursor.transform.DOMove(joinGO.transform.position, duration)
            .SetLoops(2, LoopType.Yoyo));
        seq.SetLoops(-1);
        seq.Play();
    }

    public void Cancel()
    {
        if (seq != null)
        {
           seq.Kill();
           seq = null;
        }
        cursor.SetActive(false);
    }

    public void Activate()
    {
        potentialMatches = board.potentialMatches;
        lastPotentialMatch = null;
        Cancel();
        lastHLCells.Clear();
    }

    private bool IsIdenticalMatches(List<Tuple<int, int>> potentialMatches, List<(int,int)> hlList)
    {
        if (potentialMatches.Count != hlList.Count)
        {
            return false;
        }

        foreach (var item in potentialMatches)
        {
            if (!hlList.Contains((item.Item1, item.Item2)))
            {
                return false;
            }
        }

        return true;
        
    }

    private void ValidatePotentialMatch()
    {
        var nextPotentialMatch = potentialMatches.GetLastPotentialMatch();
        
        // With no match there is no hint: the cursor is hidden, but lastPotentialMatch is kept.
        if (nextPotentialMatch == null || nextPotentialMatch.Count == 0)
        {
            lastHLCells.Clear();
            Cancel();
            return;
        }
        // Rebuilds when a different list object arrives, or when the same list now holds other
        // cells. Otherwise the running animation is left alone.
        if (nextPotentialMatch != lastPotentialMatch ||
            !IsIdenticalMatches(nextPotentialMatch, lastHLCells))
        {
            lastHLCells.Clear();
            foreach (var item in nextPotentialMatch)
            {
                lastHLCells.Add((item.Item1, item.Item2));
            }
            Cancel();
            lastPotentialMatch = nextPotentialMatch;
            HL();
        }
    }

    void Update()
    {
        ValidatePotentialMatch();
    }
}
