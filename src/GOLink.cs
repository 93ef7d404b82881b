/*
 * Points at one other object: a teleport source tile at its destination tile, or a shared hint at
 * the object that shows it now.
 */
using UnityEngine;

public class GOLink : MonoBehaviour
{
    public GameObject link;
}
