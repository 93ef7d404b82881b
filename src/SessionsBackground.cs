/*
 * The scenery behind the board. Activate shows one background, by the index OracleData assigns
 * to each level (0 to 9) or BACKGROUND_TUTORIAL for academy lessons, together with the
 * decorations OracleData lists for it; DeactivateAll hides everything.
 */
using UnityEngine;

public class SessionsBackground : MonoBehaviour
{
    public const int BACKGROUND_TUTORIAL = 10;

    public GameObject[] backgrounds;
    public GameObject[] decorations;

    public void Activate(int background)
    {
        DeactivateAll();
        backgrounds[background].SetActive(true);
        if (OracleData.backgroundDecorationsMap.ContainsKey(background))
        {
            foreach (int i in OracleData.backgroundDecorationsMap[background])
            {
                decorations[i].SetActive(true);
            }
        }
    }

    public void DeactivateAll()
    {
        foreach (GameObject b in backgrounds)
        {
            b.SetActive(false);
        }
        foreach (GameObject d in decorations)
        {
            d.SetActive(false);
        }
    }
}
