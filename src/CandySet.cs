/*
 * One look of the regular candies, chosen per level by BoardLayout.TileSet. It needs at least
 * SessionBoard.SHAPES_TYPE_COUNT prefabs, and prefab i must carry a Shape of type i, because the
 * candy pools and the random candy picks go by index.
 */
using UnityEngine;

[CreateAssetMenu]
public class CandySet : ScriptableObject
{
    public GameObject[] CandyPrefabs;
}
