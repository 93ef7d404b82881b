/*
 * One piece of the photo puzzle. It knows its solved slot (TargetPosition), the slot it now sits
 * in (curPos, an index into PuzzleManager.target) and its quarter turns (rotation). A left click
 * hands it to PuzzleManager.SelectTile, a right click to RotateTile; while another tile is lifted,
 * hovering highlights it as the swap target. The static helpers shuffle, reverse and rotate a
 * whole board and tell whether it is solved.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PuzzleTile : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public Image image;
    public Image border;
    public Image hl;
    /// <summary>
    /// Hint arrow, hidden until ShowHintArrow stretches it towards another tile.
    /// </summary>
    public RectTransform arrow;

    public int TargetPosition;
    public int curPos;
    public int rotation;
    /// <summary>
    /// False on the clones that follow the pointer, so they never take clicks.
    /// </summary>
    public bool Clickable = true;
    public bool Rotable;
    public PuzzleManager puzzleManager;

    private const float SWAP_TIME = 0.2f;
    private const float HINT_TIME = 1.0f;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left && Clickable)
        {
            puzzleManager.SelectTile(this);
        }
        else if (eventData.button == PointerEventData.InputButton.Right && Rotable)
        {
            puzzleManager.RotateTile(this);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Highlight(Clickable && puzzleManager.IsSomeTileSelected());
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Highlight(false);
    }

    /// <summary>
    /// The lifted tile stays in its slot, dimmed, while its clone follows the pointer.
    /// </summary>
    public void SetSelected(bool selected = true)
    {
        Fade(selected ? 0.5f : 1.0f);
    }

    public void Highlight(bool on)
    {
        hl.gameObject.SetActive(on);
    }

    public void Fade(float alpha)
    {
        Color c = image.color;
        c.a = alpha;
        image.color = c;
        c = border.color;
        c.a = alpha;
        border.color = c;
    }

    /// <summary>
    /// Puts the tile at once in the slot curPos names.
    /// </summary>
    public void UpdatePosition()
    {
        transform.DOKill();
        transform.position = puzzleManager.target[curPos];
    }

    /// <summary>
    /// Exchanges slots with other. This tile, the lifted one, flies from where its clone was
    /// dropped (x, y) into its new slot, and other moves into this tile's old slot.
    /// </summary>
    public void Swap(PuzzleTile other, float x, float y)
    {
        (curPos, other.curPos) = (other.curPos, curPos);
        SetSelected(false);
        Highlight(false);
        other.Highlight(false);

        transform.DOKill();
        transform.position = new Vector3(x, y, transform.position.z);
        transform.DOMove(puzzleManager.target[curPos], SWAP_TIME);
        other.transform.DOKill();
        other.transform.DOMove(puzzleManager.target[other.curPos], SWAP_TIME);
    }

    public void Rotate()
    {
        rotation = (rotation + 1) % 4;
        image.transform.rotation = GetRotation();
    }

    /// <summary>
    /// Each quarter turn is 90 degrees clockwise.
    /// </summary>
    public Quaternion GetRotation()
    {
        return Quaternion.Euler(0, 0, -90 * rotation);
    }

    public bool InPlace()
    {
        return curPos == TargetPosition && rotation % 4 == 0;
    }

    /// <summary>
    /// Points the arrow from this tile to target for a moment: centred between the two, turned
    /// towards target and as long as the distance between them.
    /// </summary>
    public void ShowHintArrow(GameObject target)
    {
        Vector3 from = transform.position;
        Vector3 d = target.transform.position - from;
        arrow.position = from + d * 0.5f;
        arrow.rotation = Quaternion.Euler(0, 0, (float)(System.Math.Atan2(d.y, d.x) * 180 / System.Math.PI));
        arrow.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, d.magnitude / arrow.lossyScale.x);
        arrow.gameObject.SetActive(true);
        transform.SetAsLastSibling();
        DOTween.Sequence().AppendInterval(HINT_TIME).AppendCallback(() => arrow.gameObject.SetActive(false));
    }

    /// <summary>
    /// Deals the slots out at random (each tile's curPos must hold its own index beforehand) and
    /// moves every tile to its new slot.
    /// </summary>
    public static void Shuffle(PuzzleTile[] tiles)
    {
        for (int i = tiles.Length - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            (tiles[i].curPos, tiles[j].curPos) = (tiles[j].curPos, tiles[i].curPos);
        }
        foreach (PuzzleTile tile in tiles)
        {
            tile.UpdatePosition();
        }
    }

    public static bool AreAllInPlace(PuzzleTile[] tiles)
    {
        foreach (PuzzleTile tile in tiles)
        {
            if (!tile.InPlace())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Mirrors every slot through the centre of the board: on a solved 5x5 board only the middle
    /// tile stays in place.
    /// </summary>
    public static void Reverse(PuzzleTile[] tiles)
    {
        foreach (PuzzleTile tile in tiles)
        {
            tile.curPos = tiles.Length - 1 - tile.curPos;
            tile.UpdatePosition();
        }
    }

    public static void RandomRotation(PuzzleTile[] tiles)
    {
        foreach (PuzzleTile tile in tiles)
        {
            if (tile.Rotable)
            {
                tile.rotation = Random.Range(0, 4);
                tile.image.transform.rotation = tile.GetRotation();
            }
        }
    }
}
