/*
 * One look of the board's background tiles, chosen per level by BoardLayout.BackgroundSet. tiles
 * holds one prefab per Entry, at the entry's number: entry 0 is the default tile (kind Basic) and
 * entry 2 the cell selection highlight. Each tile prefab carries a BackgroundTile of the matching
 * kind; SessionBoard keeps a pool for every entry except the selector.
 */
using UnityEngine;

[CreateAssetMenu]
public class BackgroundSet : ScriptableObject
{
    public enum Entry
    {
        TILE_BACKGROUND,
        EGG_TARGET,
        CELL_SELECTOR,
        TINTABLE,
        SMELLY_BACKGROUND,
        FORBID_FISHPATH_BACKGROUND,
        ELECTRICALPATH_BACKGROUND,
        LEAF,
        STRIPE,
        STRIPE_SOURCE,
        TELEPORT_SOURCE,
        TELEPORT_DESTINATION,
        BUTTON_BASIC,
        ROYAL_PATH,
        ROYAL_ATTRACTOR,
        ROYAL_TURNIP_TARGET,
        BUTTON_DORMANT,
        LOOP_PATH
    }

    public GameObject[] tiles;
}
