/*
 * One look of the board's extra pieces and walls. tiles holds one prefab per Entry, at the entry's
 * number. An extra's entry has the same number as its ShapeType, so SessionBoard can index its
 * extra pools either way; the two wall prefabs sit in slots that the regular candies leave free.
 */
using UnityEngine;

[CreateAssetMenu]
public class ExtraSet : ScriptableObject
{
    public enum Entry
    {
        WALL_SOLID = 0,
        WALL_BREAK = 1,
        Size = (int)ShapeType.Size
    }

    public GameObject[] tiles;

    public static Entry GetExtraSetEntry(ShapeType type)
    {
        return (Entry)type;
    }
}
