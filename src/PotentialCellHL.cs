/*
 * Highlights every cell next to a shape of a chosen type, using pooled highlight objects parented
 * to this component. ActivateOnShape records the shapes it found. Each frame, Update checks
 * whether any of those shapes is gone from the board and, if so, clears and rebuilds the
 * highlights. Cancel returns all highlights to the pool and stops the tracking.
 */
using System.Collections.Generic;
using UnityEngine;

public class PotentialCellHL : MonoBehaviour
{
    public SessionBoard board;
    public SuperPool hlPool;

    List<GameObject> allHL = new List<GameObject>();
    List<GameObject> foundShapes = new List<GameObject>();

    /// <summary>
    /// Blue doubles as the "nothing selected" value of shapeType; whether tracking is active is
    /// kept separately in tracking.
    /// </summary>
    private const ShapeType SHAPE_TYPE_NONE = ShapeType.Blue;
    private bool tracking;
    private ShapeType shapeType = SHAPE_TYPE_NONE;

    public void Hajimete()
    {
        Cancel();
    }

    public void Cancel()
    {
        foreach (var go in allHL)
        {
            if (go != null)
            {
                go.ReturnToSuperPool();
            }
        }
        allHL.Clear();
        shapeType = SHAPE_TYPE_NONE;
        tracking = false;
        foundShapes.Clear();
    }

    public void ActivateOnShape(ShapeType st)
    {
        foundShapes.Clear();
        shapeType = st;
        tracking = true;
        var list = board.GetAllShapes(st);
        foreach (var go in list)
        {
            foundShapes.Add(go);
            var row = go.GetComponent<Shape>().Row;
            var col = go.GetComponent<Shape>().Column;
            // Neighbours off the board have no background and are skipped by ActivateOnCell. A
            // cell next to two tracked shapes gets two highlights.
            ActivateOnCell(row, col + 1);
            ActivateOnCell(row, col - 1);
            ActivateOnCell(row + 1, col);
            ActivateOnCell(row - 1, col);
        }
    }

    public void ActivateOnCell(int row, int col)
    {
        var bg = board.IsCellInRange(row, col) ? board.GetBackground(row, col) : null;
        if (bg == null)
        {
            return;
        }
        var go = hlPool.GetObject();
        go.transform.SetParent(gameObject.transform);
        go.transform.localScale = board.GetCellScale();
        go.transform.position = bg.transform.position;
        allHL.Add(go);
    }

    private void Update()
    {
        if (tracking)
        {
            // if any is gone, rehighlight
            var renew = false;
            var list = board.GetAllShapes(shapeType);
            foreach (var go in foundShapes)
            {
                if (!list.Contains(go))
                {
                    renew = true;
                    break;
                }
            }
            if (renew)
            {
                // Cancel resets shapeType, so it is saved first and restored afterwards.
                var st = shapeType;
                Cancel();
                shapeType = st;
                ActivateOnShape(shapeType);
            }
        }
    }
}
