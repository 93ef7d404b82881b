/*
 * Holds the portrait variants of a battle avatar and shows one of them at a time. The owner turns
 * this object itself on and off; Deactivate only hides the variants.
 */
using UnityEngine;

public class SessionBattleAvatar : MonoBehaviour
{
    public GameObject[] avatars;

    /// <summary>
    /// An index outside the variants, such as GetCount(), leaves them all hidden.
    /// </summary>
    public void Activate(int index)
    {
        for (int i = 0; i < avatars.Length; i++)
        {
            avatars[i].SetActive(i == index);
        }
    }

    public void Deactivate()
    {
        foreach (GameObject avatar in avatars)
        {
            avatar.SetActive(false);
        }
    }

    public int GetCount()
    {
        return avatars.Length;
    }
}
