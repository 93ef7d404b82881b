/*
 * A trap minigame level asset, loaded through Addressables by its key. Its asset name,
 * "Boxtrap<N>", gives the level number.
 */
using UnityEngine;

[CreateAssetMenu]
public class BoxtrapLevel : ScriptableObject
{
}
