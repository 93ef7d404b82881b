/*
 * Lets the player slide a bought hideout decoration sideways: pressing on it grabs it, and until
 * the button is released it follows the pointer along x only, keeping the point where it was
 * grabbed. StoreItems saves the resulting position.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragHandlerHorizontal : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private bool dragging;
    private float grabOffsetX;

    public void OnPointerDown(PointerEventData eventData)
    {
        dragging = true;
        grabOffsetX = transform.position.x - Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        dragging = false;
    }

    void Update()
    {
        if (dragging)
        {
            transform.position = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x + grabOffsetX, transform.position.y, transform.position.z);
        }
    }
}
