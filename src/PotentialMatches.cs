/*
 * Runs once per frame to keep one available match on record for the hint. Find skips small boards,
 * and any moment when a refill is running or a non-power-up cell is locked. It keeps the stored
 * match while UtilitySessions still accepts it, and otherwise searches one of four prebuilt random
 * cell orders. A found match is saved as row and column pairs and raises IsDirty for
 * PotentialMatchesHL. When no match exists and nothing is falling, every cell is locked and the
 * regular shapes are tweened off the bottom before the board is filled again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PotentialMatches : MonoBehaviour
{
    public SessionBoard board;
    
    public bool IsRefilling { get; set; } = false;

    /// <summary>
    /// Set whenever a new match is stored, and cleared by PotentialMatchesHL, which uses it to
    /// restart its idle timer.
    /// </summary>
    public bool IsDirty { get; set; } = false;
    public bool IsRefillAllowed { get; set; } = true;

    private List<Tuple<int, int>> lastPotentialMatch = new List<Tuple<int, int>>();
    private IEnumerable<GameObject> potentialMatches;

    List<GameObject> exitCandies = new List<GameObject>();

    // Random Cell Lists
    private List<(int,int)>[] randomCellLists;
    private List<(int, int)> randomCellIndexes = new List<(int,int)>();
    /// <summary>
    /// randomCellLists holds this many permutations of all cells. Choosing one at random per search
    /// varies which match is found without reshuffling every frame.
    /// </summary>
    private readonly int MAX_RANDOM_CELL_LISTS = 4;

    /// <summary>
    /// Must run after the board layout is set and before Find searches, because GetRandomCellList
    /// indexes randomCellLists.
    /// </summary>
    public void BuildLayout()
    {
        IsRefilling = false;
        lastPotentialMatch.Clear();
        BuildRandomCellLists();
    }

    /// <summary>
    /// The array and its lists are created once and only cleared on later calls. Each list is then
    /// refilled with every cell of the current layout, in the order Shuffle yields.
    /// </summary>
    private void BuildRandomCellLists()
    {
        if (randomCellLists == null)
        {
            randomCellLists = new List<(int, int)>[MAX_RANDOM_CELL_LISTS];
            for (int i = 0; i < MAX_RANDOM_CELL_LISTS; ++i)
            {
                randomCellLists[i] = new List<(int, int)>();
            }
        }

        for (int i = 0; i < MAX_RANDOM_CELL_LISTS; ++i)
        {
            randomCellLists[i].Clear();
        }

        randomCellIndexes.Clear();
        for (int row = 0; row < board.layout.Rows; ++row)
        {
            for (int col = 0; col < board.layout.Cols; ++col)
            {
                randomCellIndexes.Add(ValueTuple.Create(row, col));
            }
        }

        for (int i = 0; i < MAX_RANDOM_CELL_LISTS; ++i)
        {
            foreach (var index in randomCellIndexes.Shuffle())
            {
                var (row, col) = index;
                randomCellLists[i].Add(ValueTuple.Create(row, col));
            }
        }
    }

    private List<(int, int)> GetRandomCellList()
    {
        // The int overload of Random.Range excludes its upper bound, so i runs from 0 to 3.
        int i = UnityEngine.Random.Range(0, MAX_RANDOM_CELL_LISTS);
        return randomCellLists[i];
    }

    public void Find()
    {
        // Boards with fewer than 16 cells, such as 3 by 5, are never searched or refilled.
        if (board.layout.Rows*board.layout.Cols < 16)
        {
            return;
        }

        // blocked during board empty
        if (IsRefilling || IsAtLeastOneLocked())
        {
            return;
        }

        // A stored match that is still valid is kept, so the hint stays on the same cells across
        // frames.
        if (UtilitySessions.IsValidPotentialMatch(board, lastPotentialMatch))
        {
            return;
        }

        potentialMatches = UtilitySessions.GetOneMatchExt(GetRandomCellList(), board);

        if (potentialMatches != null)
        {
            UpdateLastPotentialMatch(potentialMatches);
        }
        else
        {
            // A refill starts only once no occupied cell is falling; until then Find tries again
            // on the next frame.
            if (!IsAtLeastOneFalling())
            {
                if (IsRefillAllowed)
                {
                    Debug.Log("No matches. Refill required.");
                    RefillBoard();
                }
                else
                {
                    Debug.LogError("Board locked but refill NOT allowed!");
                }
            }
        }
    }

    private void UpdateLastPotentialMatch(IEnumerable<GameObject> potentialMatch)
    {
        lastPotentialMatch.Clear();
        foreach (GameObject item in potentialMatch)
        {
            if (item == null)
                continue;

            // Stores positions rather than objects. The list instance is reused, so holders of
            // GetLastPotentialMatch see the new contents.
            lastPotentialMatch.Add(new Tuple<int, int>(item.GetComponent<Shape>().Row, item.GetComponent<Shape>().Column));
        }
        IsDirty = true;
    }

    private void RefillBoard()
    {
        board.BeginRefill();

        exitCandies.Clear();
        for (int row = 0; row < board.layout.Rows; ++row)
        {
            for (int col = 0; col < board.layout.Cols; ++col)
            {
                // Every cell is locked, so IsAtLeastOneLocked makes Find return early for the
                // whole refill.
                board.SetLocked(row, col, true);
                if (board.IsVisibleCell(row, col) && !board.IsFreeCell(row, col))
                {
                    exitCandies.Add(board[row, col]);
                }
            }
        }

        ExitCandiesFromBoard(exitCandies);
    }

    /// <summary>
    /// A first pass finds the last regular shape in list order, so only its tween calls Fill and
    /// EndRefill; other pieces such as power-ups stay in place.
    /// </summary>
    private void ExitCandiesFromBoard(List<GameObject> candies)
    {
        float movingTime = 1f;
        float interval = 1f;

        GameObject last = null;
        foreach (GameObject candy in candies)
        {
            if (candy.GetComponent<Shape>() == null)
            {
                continue;
            }

            if (ShapeTypeUtilities.IsRegularShape(candy.GetComponent<Shape>().Type))
            {
                last = candy;
            }
        }

        // Is there any shapes (not powerups or something else wrong)
        if (last == null)
        {
            // Need to fill immediately because no shape to wait for proper filling to happen
            board.Fill();
            board.EndRefill();
            return;
        }
        
        // Exit
        foreach (GameObject candy in candies)
        {
            if (candy.GetComponent<Shape>() == null)
            {
                continue;
            }

            if (ShapeTypeUtilities.IsRegularShape(candy.GetComponent<Shape>().Type))
            {
                board.Remove(candy);
                // Each shape waits 1 second, then moves for 1 second to a point within one unit of
                // its x and between y -10 and -7. It is removed from the board first, so its cell
                // is already free.
                var seq = DOTween.Sequence()
                    .Append(candy.GetComponent<Shape>().transform.DOMove(new Vector2(
                        UnityEngine.Random.Range(candy.transform.position.x - 1, candy.transform.position.x + 1),
                        UnityEngine.Random.Range(-7.0f, -10.0f)), movingTime))
                    .PrependInterval(interval);
                if (candy == last)
                {
                    seq.OnComplete(() =>
                    {
                        candy.ReturnToSuperPool();

                        board.Fill();
                        board.EndRefill();
                    });
                }
                else
                {
                    seq.OnComplete(() =>
                    {
                        candy.ReturnToSuperPool();
                    });
                }
                seq.Play();
            }
        }
    }

    public bool IsAtLeastOneLocked()
    {
        int rows = board.layout.Rows;
        int cols = board.layout.Cols;
        for (int row = 0; row < rows; ++row)
        {
            for (int col = 0; col < cols; ++col)
            {
                if (board.IsLocked(row, col))
                {
                    // Locked power-ups are skipped, so locked power-ups alone never block Find.
                    if (board.IsPowerUp(row, col))
                    {
                        continue;
                    }
                    return true;
                }
            }
        }

        return false;
    }

    public bool IsAtLeastOneFalling()
    {
        int rows = board.layout.Rows;
        int cols = board.layout.Cols;
        for (int row = 0; row < rows; ++row)
        {
            for (int col = 0; col < cols; ++col)
            {
                if (!board.IsFreeCell(row, col) && board.IsFalling(row, col))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public List<Tuple<int,int>> GetLastPotentialMatch()
    {
        // Returns the live list, not a copy; it is cleared and refilled in place.
        return lastPotentialMatch;
    }

	// Update is called once per frame
	void Update ()
    {
        Find();
	}
}
