/*
 * Holds a sprite renderer and its normal and selected frames.
 */
using UnityEngine;

public class HalfIcon : MonoBehaviour
{
	public SpriteRenderer spriteRenderer;
	public GameObject normalFrame;
	public GameObject selectedFrame;
}
