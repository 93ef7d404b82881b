/*
 * Shows a level's star result as a row of empty star outlines with hover hints, followed by filled
 * stars popping in one by one. Awake takes MAX_STARS_PER_LEVEL objects from each pool, so the
 * lists hold one filled and one empty star per possible slot. Activate positions the first
 * starCount slots and arms the reveal. Update then waits one delay per step and shows the next
 * filled star whose bit is set in the activated mask, skipping unset ones, until isEnd. The static
 * field points to the most recently awakened instance.
 */
using System.Collections.Generic;
using UnityEngine;
using FuseSystem;

public class VictoryStars2 : MonoBehaviour
{
    public SuperPool starsPool;
    public SuperPool emptyStarsPool;
    public GameObject[] hints;
    private List<GameObject> stars = new List<GameObject>();
    private List<GameObject> empties = new List<GameObject>();
    private int activatedStarsCount = 0;

    public int currentEa = 0;
    public float delay = 0.35f;
    public float currentDelay = 0.35f;

    public bool isEnd = false;
    public static VictoryStars2 myStarFxController;

    void Awake()
    {
        myStarFxController = this;
        //return already (If you refresh the scene, pooled objects never return to the pool.)
        foreach (var item in stars)
        {
            item.ReturnToSuperPool();
        }
        foreach (var item in empties)
        {
            item.ReturnToSuperPool();
        }
        stars.Clear();
        empties.Clear();

        // Each pooled star gets a ShapeReturnedToPool only if it lacks one, so reused objects
        // don't collect duplicates, and is parented under its pool; empty stars start with no hint
        // until Activate assigns one.
        for (int i = 0; i < SessionPlayerProfile.PlayerProfile.MAX_STARS_PER_LEVEL; i++)
        {
            var obj = starsPool.GetObject();
            var emptyStarObj = emptyStarsPool.GetObject();

            if (obj.GetComponent<ShapeReturnedToPool>() == null)
            {
                obj.AddComponent<ShapeReturnedToPool>();
            }
            obj.transform.SetParent(starsPool.transform);

            if (emptyStarObj.GetComponent<ShapeReturnedToPool>() == null)
            {
                emptyStarObj.AddComponent<ShapeReturnedToPool>();
            }
            emptyStarObj.transform.SetParent(emptyStarsPool.transform);

            emptyStarObj.GetComponent<StarHover>().hint = null;
            stars.Add(obj);
            empties.Add(emptyStarObj);
        }
    }

    /// <summary>
    /// Bit i set means star i was earned; bits at or above starCount are never read.
    /// </summary>
    private byte activeStars;

    void Update()
    {
        if (!isEnd)
        {
            currentDelay -= Time.deltaTime;
            if (currentDelay <= 0f)
            {
                // Skips unearned slots without waiting: with mask 0b101 and three stars, star 0
                // shows after one delay and star 2 after the next.
                while (currentEa < activatedStarsCount && !UtilitySessions.IsBitSet(activeStars, currentEa))
                {
                    currentEa++;
                }

                if (currentEa < activatedStarsCount)
                {
                    currentDelay = delay;
                    stars[currentEa].SetActive(true);
                    currentEa++;
                }
                else
                {
                    // Ends the reveal and resets the cursor and timer; isEnd stays true until the
                    // next Activate.
                    isEnd = true;
                    currentDelay = delay;
                    currentEa = 0;
                }
            }
        }
    }

    /// <summary>
    /// Odd counts put the middle star at the origin and drop the others 0.35 lower, 1.1 apart. Even
    /// counts put the two middle stars at ±0.55 and the outer ones lower, 1.65 per step. Example:
    /// three stars give (-1.1,-0.35), (0,0), (1.1,-0.35), and four give (-1.65,-0.35), (-0.55,0),
    /// (0.55,0), (1.65,-0.35).
    /// </summary>
    private Vector3 GetStarPosition(int starCount, int index)
    {
        if (starCount % 2 == 1)
        {
            int middle = starCount / 2;
            if (index == middle)
            {
                return Vector3.zero;
            }
            else
            {
                return new Vector3(1.1f * (index - middle), -0.35f, 0);
            }
        }
        else
        {
            int middle = starCount / 2;
            if (index == middle)
            {
                return new Vector3(0.55f, 0, 0);
            }
            else if (index == middle - 1)
            {
                return new Vector3(-0.55f, 0, 0);
            }
            else
            {
                if (index > middle)
                {
                    return new Vector3(1.6500001f * (index - middle), -0.35f, 0);
                }
                else
                {
                    return new Vector3(1.6500001f * (index - (middle - 1)), -0.35f, 0);
                }
            }

        }
    }

    /// <summary>
    /// starCount must not exceed MAX_STARS_PER_LEVEL, and LayoutStars needs at least starCount - 1
    /// entries.
    /// </summary>
    public void Activate(int starCount, byte activatedStars, List<(int, int, int, int)> LayoutStars)
    {
        Debug.Log($"Level starCount: {starCount}, activated stars: {activatedStars}");
        for (int i = 0; i < stars.Count; i++)
        {
            stars[i].SetActive(false);
            empties[i].SetActive(false);
        }
        activatedStarsCount = starCount;

        currentEa = 0;
        activeStars = activatedStars;
        currentDelay = delay;

        for (int i = 0; i < starCount; i++)
        {
            empties[i].transform.localPosition = GetStarPosition(starCount, i);
            stars[i].transform.localPosition = empties[i].transform.localPosition;
            empties[i].SetActive(true);

            //Star count => HINTS array (4,3,2,1) 4,3,2(0),1
            int hintArrayIndex = 0;
            // Star 0 always uses hints[0]; star i takes its hint index from Item3 of LayoutStars[i
            // - 1].
            if (i > 0)
            {
                hintArrayIndex = LayoutStars[i-1].Item3;
            }

            empties[i].GetComponent<StarHover>().hint = hints[hintArrayIndex];
        }

        // Clearing isEnd last lets Update start the reveal at slot 0 after one delay.
        isEnd = false;
    }

    public void Deactivate()
    {
        for (int i = 0; i < stars.Count; i++)
        {
            stars[i].SetActive(false);
            empties[i].SetActive(false);
        }
    }

}
