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
        transform.position = new Vector3(Input.mousePosition.x, Input.mousePosition.y, transform.position.z);
    }
}
