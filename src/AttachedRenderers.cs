/*
 * Extra sprite renderers of a board tile or piece. The board gives them their sorting orders
 * when it places the object.
 */
using UnityEngine;

public class AttachedRenderers : MonoBehaviour
{
    public SpriteRenderer[] renderers;
}
