/*
 * Highlights the board cells that the selected power-up would destroy while the pointer hovers
 * over a cell. Activate sets the power-up. Each frame, Update raycasts at the mouse, and when the
 * valid shape under it changes, the old pooled highlights are returned and new ones are placed
 * over every affected cell. Deactivate clears the highlights and stops the tracking.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BoardCellHL : MonoBehaviour
{
    public SessionBoard board;
    public ObjectPool pool;
    public PowerUp activePowerUp = PowerUp.None;

    private List<GameObject> currentHover = new List<GameObject>();
    private GameObject lastHover = null;

    private void Awake()
    {
        activePowerUp = PowerUp.None;
    }

    private void Update()
    {
        if (activePowerUp == PowerUp.None)
        {
            return;
        }

        // A zero direction makes RaycastAll report only the colliders at the pointer's point.
        var hits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
        foreach (var hit in hits)
        {
            if (hit.collider == null)
            {
                continue;
            }

            if (hit.collider.gameObject == null)
            {
                continue;
            }


            if (hit.collider.gameObject.GetComponent<Shape>() == null)
            {
                continue;
            }

            // The first destroyable shape wins, and highlights are rebuilt only when it differs
            // from the last one, so steady hovering causes no pool traffic.
            if (board.IsValidForPowerUpDestruction(hit.collider.gameObject.GetComponent<Shape>().Row, hit.collider.gameObject.GetComponent<Shape>().Column) )
            {
                if (lastHover != hit.collider.gameObject)
                {
                    lastHover = hit.collider.gameObject;
                    ClearHover();
                    UpdateHover();
                }
                return;
            }
        }

        // With no valid shape under the pointer, the highlights are dropped once and the last cell
        // is forgotten.
        if (lastHover != null)
        {
            lastHover = null;
            ClearHover();
        }
        return;
    }

    private void UpdateHover()
    {
        IEnumerable<GameObject> hoverTargets = null;
        switch (activePowerUp)
        {
            case PowerUp.QuickBlast:
                hoverTargets = new List<GameObject> { lastHover };
                break;

            // MindCross covers the whole row and column through the cell, with the centre counted
            // once.
            case PowerUp.MindCross:
                IEnumerable<GameObject> rows = board.GetEntireRow(lastHover);
                IEnumerable<GameObject> columns = board.GetEntireColumn(lastHover);
                IEnumerable<GameObject> plusShaped = rows.Union(columns);
                hoverTargets = plusShaped.Distinct();
                break;

            case PowerUp.Square3x3:
                hoverTargets = board.GetSquare3x3(lastHover);
                break;
        }

        if (hoverTargets != null)
        {
            foreach (GameObject target in hoverTargets)
            {
                // Each highlight copies the target's position and scale so it overlays the cell
                // exactly.
                GameObject highlight = pool.GetObject();
                highlight.transform.position = target.transform.position;
                highlight.transform.localScale = target.transform.localScale;
                currentHover.Add(highlight);
            }
        }
    }

    private void ClearHover()
    {
        foreach(GameObject hover in currentHover)
        {
            hover.ReturnToPool();
        }
        currentHover.Clear();
    }

    public void Activate(PowerUp powerUp)
    {
        activePowerUp = powerUp;
        ClearHover();
        lastHover = null;
    }

    public void Deactivate()
    {
        ClearHover();
        activePowerUp = PowerUp.None;
    }

}
