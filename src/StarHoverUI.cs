/*
 * Shows a UI hint while the pointer is over this element and hides it on exit, after optionally
 * moving it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class StarHoverUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    public GameObject hint;
    public bool forceMessagePosition;
    public float forceMessagePositionX,forceMessagePositionY;
    public bool forceMessageUpPosition;

    public void Activate () {
        if (forceMessagePosition) {
            hint.transform.position = new Vector2(forceMessagePositionX,forceMessagePositionY);
        }
        // This runs after the fixed position is applied, so when both flags are set it wins and
        // places the hint 1.2 units right of this element and 0.1 units above it.
        if (forceMessageUpPosition) {
            RectTransform rt = (RectTransform)hint.transform;
            hint.transform.position = new Vector2(gameObject.transform.position.x + 1.2f,gameObject.transform.position.y + 0.1f);
        }
        hint.SetActive(true);
    }

    public void Deactivate () {
        hint.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData) {
        Activate();
    }

    public void OnPointerExit(PointerEventData eventData) {
        Deactivate();
    }

}
