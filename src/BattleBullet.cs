/*
 * Sits on the pooled battle bullet and shows the sprite of the bullet type it carries. The type
 * decides which boss chain items the bullet breaks.
 */
using UnityEngine;

public class BattleBullet : MonoBehaviour
{
    /// <summary>
    /// Parallel to SessionBossChainItem.ChainItemType: a bullet breaks the chain item of its own
    /// number.
    /// </summary>
    public enum BattleBulletType
    {
        TYPE_1,
        TYPE_2,
        TYPE_3
    }

    /// <summary>
    /// One sprite per bullet type, in enum order.
    /// </summary>
    public Sprite[] sprites;

    public void Activate(BattleBulletType type)
    {
        GetComponent<SpriteRenderer>().sprite = sprites[(int)type];
    }
}
