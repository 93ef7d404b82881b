/*
 * Lets the player move a bought hideout decoration that stands on the floor: pressing on it grabs
 * it and it follows the pointer freely, keeping the point where it was grabbed; on release it
 * falls back to the height it was grabbed at, with a bounce. StoreItems saves the resulting
 * position.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class DragHandlerFaller : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public float fallDuration = 0.5f;

    private bool dragging;
    private Vector3 grabOffset;
    private float floorY;

    public void OnPointerDown(PointerEventData eventData)
    {
        // A fall still running is finished first, so the floor is where it lands.
        transform.DOKill(true);
        dragging = true;
        grabOffset = transform.position - Camera.main.ScreenToWorldPoint(Input.mousePosition);
        floorY = transform.localPosition.y;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        dragging = false;
        transform.DOLocalMoveY(floorY, fallDuration).SetEase(Ease.OutBounce);
    }

    void Update()
    {
        if (dragging)
        {
            Vector3 pointer = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            transform.position = new Vector3(pointer.x + grabOffset.x, pointer.y + grabOffset.y, transform.position.z);
        }
    }
}
