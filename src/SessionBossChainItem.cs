/*
 * Marks one weak point in the boss chain by its type and toggles its highlight background and
 * arrow. IsWeakTo decides whether a bullet matches: each item type is weak only to the bullet type
 * with the same number.
 */
using UnityEngine;

public class SessionBossChainItem : MonoBehaviour
{
    public enum ChainItemType
    {
        TYPE_1,
        TYPE_2,
        TYPE_3
    }

    public ChainItemType type;
    public GameObject hlBackground;
    public GameObject hlArrow;

    public static bool IsWeakTo(ChainItemType bossChainItem, BattleBullet.BattleBulletType bulletType)
    {
        if ((bossChainItem == ChainItemType.TYPE_1 && bulletType == BattleBullet.BattleBulletType.TYPE_1) ||
            (bossChainItem == ChainItemType.TYPE_2 && bulletType == BattleBullet.BattleBulletType.TYPE_2) ||
            (bossChainItem == ChainItemType.TYPE_3 && bulletType == BattleBullet.BattleBulletType.TYPE_3))
        {
            return true;
        }

        return false;
    }

    public void Highlight()
    {
        hlBackground.SetActive(true);
        hlArrow.SetActive(true);
    }

    public void CancelHighlight()
    {
        hlBackground.SetActive(false);
        hlArrow.SetActive(false);
    }

    /// <summary>
    /// Lets the chain set or clear the highlight with one call per item.
    /// </summary>
    public void Highlight(bool hl)
    {
        if (hl)
        {
            Highlight();
        }
        else
        {
            CancelHighlight();
        }
    }
}
