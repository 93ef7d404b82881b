/*
 * Keeps the boss's ordered row of weak-point items, taken from per-type pools and laid out centred
 * on this object with only the front item highlighted. The boss adds items when it builds a chain
 * and removes the front item when a matching bullet hits. Removed items are tracked in
 * InExitSequence while they jump and fade, then go back to their pool. DestroyChain returns both
 * live and exiting items, so it clears everything at any point.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class SessionBossChain : MonoBehaviour
{
    public float itemsAreaWidth;
    public SuperPool[] ChainItemPools;

    /// <summary>
    /// Order matters: index 0 is the item that bullets must match.
    /// </summary>
    private List<GameObject> Chain = new List<GameObject>();
    /// <summary>
    /// Items animating out after removal; each leaves this list when its exit tween completes.
    /// </summary>
    private List<GameObject> InExitSequence = new List<GameObject>();

    public void AddToChain(SessionBossChainItem.ChainItemType type)
    {
        GameObject newItem = CreateChainItem(type);
        Chain.Add(newItem);
        // Added items are placed at once, while removals reposition the rest with a short tween.
        DistributeItems();
    }

    public void DestroyChain()
    {
        foreach (GameObject item in Chain)
        {
            item.ReturnToSuperPool();
        }

        Chain.Clear();

        foreach (GameObject item in InExitSequence)
        {
            SessionSequentiable seq = item.GetComponent<SessionSequentiable>();
            if (seq.exitSequence != null)
            {
                seq.Reinitialize();
            }

            item.ReturnToSuperPool();
        }

        InExitSequence.Clear();
    }

    private GameObject CreateChainItem(SessionBossChainItem.ChainItemType type)
    {
        // The enum value indexes the pool array, so ChainItemPools must be ordered TYPE_1, TYPE_2,
        // TYPE_3.
        int k = (int)type;
        GameObject newItem = ChainItemPools[k].GetObject();
        newItem.transform.SetParent(this.gameObject.transform);

        SpriteRenderer sr = newItem.GetComponent<SpriteRenderer>();
        // The colour is reset because exiting items are faded to zero alpha before they are
        // pooled.
        sr.color = Color.white;
        sr.material.color = Color.white;

        newItem.GetComponent<SessionSequentiable>().Reinitialize();
        return newItem;
    }

    public GameObject GetItemInChain(SessionBossChainItem.ChainItemType type)
    {
        foreach (GameObject item in Chain)
        {
            if (item.GetComponent<SessionBossChainItem>().type == type)
            {
                return item;
            }
        }

        return null;
    }

    public void RemoveFromChain(SessionBossChainItem.ChainItemType type)
    {
        GameObject itemToRemove = GetItemInChain(type);
        if (itemToRemove == null)
        {
            return;
        }

        Chain.Remove(itemToRemove);

        ReturnChainItemToPool(itemToRemove);
        DistributeItemsWithTween();
    }

    public void RemoveFirstFromChain()
    {
        if (IsEmpty()) return;
        GameObject itemToRemove = Chain[0];
        Chain.Remove(itemToRemove);

        ReturnChainItemToPool(itemToRemove);
        DistributeItemsWithTween();
    }

    private void ReturnChainItemToPool(GameObject item)
    {
        item.GetComponent<SessionBossChainItem>().CancelHighlight();

        SessionSequentiable seq = item.GetComponent<SessionSequentiable>();
        // The exit target is a random point up to 1 unit left or right and 1 to 3 units below.
        Vector2 storedPos = item.transform.position +
            new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, -3.0f), 0);
        float xOffset = 1.5f;
        SpriteRenderer spriteRenderer = item.GetComponent<SpriteRenderer>();

        InExitSequence.Add(item);
        Sequence mySequence = seq.exitSequence = DOTween.Sequence();

        mySequence.Append(item.transform.DOJump(storedPos, xOffset, 1, 1.0f));
        // The fade lasts 2 seconds against a 1-second jump, so the item returns to the pool after
        // 2 seconds.
        mySequence.Join(spriteRenderer.DOFade(0f, 2.0f));
        mySequence.OnComplete(() =>
        {
            item.ReturnToSuperPool();
            InExitSequence.Remove(item);
        });

        mySequence.Play();
    }

    private void DistributeItems()
    {
        Vector3 storeXY = this.gameObject.transform.position;

        int items = Chain.Count;
        if (items == 0)
        {
            return;
        }

        float xOffset = itemsAreaWidth;
        // Centres the row: with a width of 1 and three items, the x offsets are -1, 0 and 1.
        storeXY.x -= xOffset * (items - 1) / 2.00f;

        for (int j = 0; j < items; j++)
        {
            GameObject item = Chain[j];
            item.transform.position = storeXY;
            storeXY.x += xOffset;

            // Only the front item is highlighted.
            item.GetComponent<SessionBossChainItem>().Highlight(j == 0);
        }
    }

    private void DistributeItemsWithTween()
    {
        Vector3 storeXY = this.gameObject.transform.position;

        int items = Chain.Count;
        if (items == 0)
        {
            return;
        }

        float xOffset = itemsAreaWidth;
        storeXY.x -= xOffset * (items - 1) / 2.00f;

        for (int j = 0; j < Chain.Count; j++)
        {
            GameObject item = Chain[j];
            item.transform.DOMove(storeXY, 0.2f);
            storeXY.x += xOffset;

            item.GetComponent<SessionBossChainItem>().Highlight(j == 0);
        }
    }

    public SessionBossChainItem.ChainItemType GetFirst()
    {
        // Needs a non-empty chain; callers check IsEmpty first.
        return Chain[0].GetComponent<SessionBossChainItem>().type;
    }

    public bool IsEmpty()
    {
        return Chain.Count == 0;
    }
}
