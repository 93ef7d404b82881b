/*
 * Marks the parent object of a group of balls spawned together. A group is fallable while it can
 * still drop; one that has landed is not.
 */
using UnityEngine;

public class PinchoGroup : MonoBehaviour
{
    public bool Fallable = true;
}
