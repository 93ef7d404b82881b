/*
 * Places a demo path of tiles on a PseudoBoard and replays it without end. Start lays out the
 * board and moves the i-th child onto the cell named by the i-th "row,col" entry. AnimateTiles
 * then hides the tiles and starts coroutines that show them one by one. Two seconds after the last
 * one appears, Update restarts the cycle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PseudoLoopPath : MonoBehaviour
{
    public CandyOut candyOut;
    public PseudoBoard board;
    public string[] rowCol;
    List<GameObject> tiles = new List<GameObject>();
    public GameObject specialObject;
    public string specialObjectRowCol;

    private bool animationDone;

    void Start()
    {
        board.Init();

        tiles.Clear();
        int i = 0;
        foreach (string s in rowCol)
        {
            ParseRowCol(s, out int row, out int col);
            GameObject cell = board.GetCell(row, col);
            // Entries pair with children by index, so child order defines the path, and there must
            // be at least as many children as entries.
            Transform c = this.transform.GetChild(i);
            tiles.Add(c.gameObject);
            c.position = cell.transform.position;
            i++;
        }

        AnimateTiles();
    }

    void ParseRowCol(string s, out int row, out int col)
    {
        string[] split = s.Split(',');

        // A part that is not a number leaves the value at 0.
        int.TryParse(split[0], out row);
        int.TryParse(split[1], out col);
    }

    void AnimateTiles()
    {
        // SPECIAL
        if (specialObject != null)
        {
            ParseRowCol(specialObjectRowCol, out int row, out int col);
            GameObject cell = board.GetCell(row, col);
            specialObject.transform.position = cell.transform.position;
            specialObject.SetActive(true);
            specialObject.GetComponent<Image>().color = Color.white;
        }

        // ANIMATION
        float waitTimeStep = 0.1f;
        float waitTime = 0.2f;

        animationDone = false;

        int i = 0;
        foreach (GameObject tile in tiles)
        {
            i++;
            tile.SetActive(false);
            // Tile k appears 0.2 + 0.1*(k-1) seconds in, and only the last coroutine gets the flag
            // that ends the cycle.
            StartCoroutine(ShowTileWithDelay(tile, waitTime, i == tiles.Count));
            waitTime += waitTimeStep;
        }
    }

    IEnumerator ShowTileWithDelay(GameObject tile, float waitTime, bool resetAnimation)
    {
        yield return new WaitForSeconds(waitTime);
        tile.SetActive(true);
        if (resetAnimation)
        {
            candyOut.RemovePseudoGlobeFish(specialObject);

            yield return new WaitForSeconds(2f);
            animationDone = true;
        }
    }

    void Update()
    {
        // AnimateTiles clears the flag first, so each finished cycle starts exactly one new one.
        if (animationDone)
        {
            AnimateTiles();
        }
    }
}
