/*
 * Shows highlight sprites over the cells of the match stored by PotentialMatches once the player
 * has been idle for interval seconds. Update counts idle time while IsDirty is false, and consumes
 * IsDirty to restart the count. A new match hides highlights that are showing. BuildLayout must
 * run first, since it creates the pooled sprites.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PotentialMatchesHL : MonoBehaviour
{
    public SessionBoard board;
    public float interval { get; set; } = 4f;
    public GameObject HLPrefab;

    /// <summary>
    /// The pool size caps the highlighted cells: a stored match of more than five cells would index
    /// past hl in Activate.
    /// </summary>
    private readonly int MAX_HL = 5;

    float accumInterval = 0f;
    PotentialMatches potentialMatches;
    List<Tuple<int, int>> lastPotentialMatch;
    bool activated = false;
    GameObject[] hl;

    public void BuildLayout()
    {
        if (hl == null)
        {
            hl = new GameObject[MAX_HL];
            for (int i = 0; i < MAX_HL; ++i)
            {
                hl[i] = Instantiate(HLPrefab, this.gameObject.transform);
                hl[i].SetActive(false);
                hl[i].GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.HINT;
            }
        }
        potentialMatches = board.potentialMatches;

        Deactivate();
    }

    public void Activate()
    {
        // Set even when no match is known, which stops the idle count until the next Deactivate.
        activated = true;
        if (lastPotentialMatch == null) // if no matches found, return!
        {
            return;
        }

        int i = 0;
        foreach (var item in lastPotentialMatch)
        {
            GameObject bg = board.GetBackground(item.Item1, item.Item2);

            hl[i].transform.localScale = bg.transform.localScale;
            hl[i].transform.position = bg.transform.position;
            hl[i].SetActive(true);

            ++i;
        }
    }

    public void Deactivate()
    {
        accumInterval = 0f;
        activated = false;

        for (int i = 0; i < MAX_HL; ++i)
        {
            hl[i].SetActive(false);
        }
    }

    private void ValidatePotentialMatch()
    {
        List<Tuple<int, int>> potentialMatchFound = potentialMatches.GetLastPotentialMatch();
        if (potentialMatchFound == null || potentialMatchFound.Count == 0)
        {
            Deactivate();
            return;
        }

        // PotentialMatches refills one list in place, so the references differ only on the first
        // call; later changes arrive through IsDirty.
        if (potentialMatchFound != lastPotentialMatch)
        {
            Deactivate();

            lastPotentialMatch = potentialMatchFound;
        }
    }

	// Update is called once per frame
    void Update()
    {
        ValidatePotentialMatch();

        bool isDirty = potentialMatches.IsDirty;

        // Show the hint if the player does nothing
        if (!activated)
        {
            if (!isDirty)
            {
                accumInterval += Time.deltaTime;
                // With the default interval of 4 at 60 frames per second, about 240 idle frames
                // pass before the hint shows.
                if (accumInterval > interval)
                {
                    Activate();
                    return;
                }
            }
            else
            {
                accumInterval = 0f;
                potentialMatches.IsDirty = false;
            }
        }
        else
        {
            if (isDirty)
            {
                // IsDirty stays set here, so on the next frame the branch above resets the timer
                // and clears the flag.
                Deactivate();
            }
        }
    }
}
