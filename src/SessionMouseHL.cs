/*
 * Shows one help panel per power-up and keeps it under the mouse cursor. Activate(Power) hides
 * every panel and maps the power to an entry index. Activate(int) stores the chosen panel as
 * activeWidget, snaps it to the cursor and shows it. Update then re-snaps that panel every frame
 * while activeWidget is set.
 */
using U = UnityEngine;

/// <summary>
/// Pairs a main help panel with an optional extra one; either may be null, and Deactivate hides
/// both.
/// </summary>
[System.Serializable]
public class MouseHLEntry
{
    public U.GameObject main;
    public U.GameObject extra;
}

public class SessionMouseHL : U.MonoBehaviour
{
    //------------------------------------------
    // types
   
    // mouse hl
    public MouseHLEntry[] entries;
    // active hover ui
    private U.GameObject activeWidget;


    //------------------------------------------
    // MonoB

    void Update()
    {
        if (this.activeWidget == null)
        {
            return;
        }
        // The cursor's world point minus the panel's position gives the gap to move by; since the
        // offset is a Vector2, its z is zero and the panel's depth is kept.
        U.Vector2 hOfs = U.Camera.main.ScreenToWorldPoint(U.Input.mousePosition) -
            this.activeWidget.transform.position;
        // position help panel at mouse position
        this.activeWidget.transform.Translate(hOfs);
    }

    //------------------------------------------
    // API

    // activate contextual help window with info for powerup under cursor
    public void Activate(PowerUps.Power power)
    {
        this.Deactivate();
        switch (power)
        {
            
            // Both single-cell kinds share panel 2; powers not listed leave every panel hidden.
            case PowerUps.Power.DESTROYER_SINGLE_CELL_PERSISTENT:
            case PowerUps.Power.DESTROYER_SINGLE_CELL:
                this.Activate(2);
                break;

            case PowerUps.Power.DESTROYER_CROSS:
                this.Activate(0);
                break;

            case PowerUps.Power.DESTROYER_3X3:
                this.Activate(1);
                break;

            case PowerUps.Power.FREE_SWAPPER_SINGLE_USE:
                this.Activate(3);
                break;

        }
    }

    public void Activate(int index)
    {
        // An out-of-range index returns before activeWidget changes, so the panel Update follows
        // stays the previous one.
        if (index < 0 || index >= this.entries.Length) { return; }
        this.activeWidget = this.entries[index].main;
        if (this.activeWidget != null)
        {
            // position help panel at mouse position
            U.Vector2 hOfs = U.Camera.main.ScreenToWorldPoint(U.Input.mousePosition) -
                this.activeWidget.transform.position;
            this.activeWidget.transform.Translate(hOfs);
            this.activeWidget.SetActive(true);
        }
    }

    public void ActivateExtra(int index)
    {
    }

    public void Deactivate()
    {
        foreach (MouseHLEntry e in this.entries)
        {
            if (e.main != null)
            {
                e.main.SetActive(false);
            }
            if (e.extra != null)
            {
                e.extra.SetActive(false);
            }
        }
    }
}
