/*
 * Shows a power-up cursor widget that follows the mouse. Activate picks a widget by power-up or by
 * index, Update drags it to the pointer each frame, ActivateExtra drops the paired extra widget at
 * its current spot, and Deactivate hides it.
 */
using UnityEngine;

public class MouseHL : MonoBehaviour
{

    public GameObject[] widgets;
    public GameObject[] extraWidgets;

    private GameObject activeWidget;
    private int activeWidgetIndex = -1;

    private void Awake()
    {
        foreach (GameObject w in widgets)
        {
            w.SetActive(false);
        }
        foreach (GameObject e in extraWidgets)
        {
            e.SetActive(false);
        }
    }

    private void Update()
    {
        if (activeWidget == null)
            return;

        var oldPos = activeWidget.transform.position;
        var mPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // Only the x and y of the difference are used, so the widget keeps its own depth while
        // following the pointer.
        Vector2 diff = mPos - oldPos;

        activeWidget.transform.Translate(diff);
    }

    public void Activate(PowerUp power)
    {
        // Power-ups map to widget slots out of enum order, as 0, 3, 2 and 1; any other power-up
        // shows nothing.
        switch (power)
        {
        case PowerUp.QuickBlast:
            Activate(0);
            break;

        case PowerUp.Square3x3:
            Activate(3);
            break;

        case PowerUp.MindCross:
            Activate(2);
            break;

        case PowerUp.Xeno:
            Activate(1);
            break;
        }
    }

    public void Activate(int index)
    {
        // Out-of-range indices are ignored and leave the current widget unchanged.
        if (index < 0 || index >= widgets.Length) return;

        activeWidget = widgets[index];
        activeWidget.SetActive(true);
        activeWidgetIndex = index;
    }

    public void ActivateExtra()
    {
        // Needs an earlier Activate, and extraWidgets must have an entry at every index used in
        // widgets.
        if (activeWidgetIndex < 0) return;

        extraWidgets[activeWidgetIndex].transform.position = activeWidget.transform.position;
        extraWidgets[activeWidgetIndex].SetActive(true);
    }

    public void Deactivate()
    {
        if (activeWidget != null) activeWidget.SetActive(false);
        // Resetting the index turns ActivateExtra into a no-op until the next Activate.
        activeWidgetIndex = -1;
    }
}
