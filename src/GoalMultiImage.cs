/*
 * A goal icon drawn differently for each candy set: Activate shows only the image of the given
 * tile set.
 */
using UnityEngine;

public class GoalMultiImage : MonoBehaviour
{
    public GameObject[] images;

    public void Activate(int tileSet)
    {
        for (int i = 0; i < images.Length; i++)
        {
            images[i].SetActive(i == tileSet);
        }
    }
}
