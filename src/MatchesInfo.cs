/*
 * The pieces of the runs found through one piece. A piece in both a horizontal and a vertical run
 * is kept once, so the count of MatchedCandy is the number of distinct pieces matched.
 */
using System.Collections.Generic;
using UnityEngine;

public class MatchesInfo
{
    private readonly List<GameObject> matchedCandies = new List<GameObject>();

    public IEnumerable<GameObject> MatchedCandy => matchedCandies;

    public void AddCandies(IEnumerable<GameObject> candies)
    {
        foreach (GameObject candy in candies)
        {
            if (!matchedCandies.Contains(candy))
            {
                matchedCandies.Add(candy);
            }
        }
    }
}
