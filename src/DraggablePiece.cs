/*
 * Makes a UI piece follow the pointer: after BeginDragCenter the piece sits centred on the pointer
 * every frame until EndDrag. The photo puzzle lifts a clone of the selected tile this way.
 */
using UnityEngine;

public class DraggablePiece : MonoBehaviour
{
    private bool dragging;

    public void BeginDragCenter()
    {
        dragging = true;
        FollowPointer();
    }

    public void EndDrag()
    {
        dragging = false;
    }

    void Update()
    {
        if (dragging)
        {
            FollowPointer();
        }
    }

    private void FollowPointer()
    {
        Vector3 pointer = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        transform.position = new Vector3(pointer.x, pointer.y, transform.position.z);
    }
}
