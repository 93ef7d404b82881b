/*
 * Objects linked to a board tile or piece, such as particle effects, that are hidden when it is
 * removed and shown again when it is placed.
 */
using UnityEngine;

public class HideParticlesOnRemove : MonoBehaviour
{
    public GameObject[] linked;
}
