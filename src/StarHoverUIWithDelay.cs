/*
 * Shows a hint only after the pointer has stayed on this element for delay seconds.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class StarHoverUIWithDelay : MonoBehaviour,IPointerEnterHandler,IPointerExitHandler {

    public GameObject hint;
    public float delay = 1.5f;

    bool activated;
    float timer;

    public void Activate () {
        hint.SetActive(true);
    }

    public void Deactivate () {
        activated = false;
        hint.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData) {
        timer = 0f;
        activated = true;
    }

    public void OnPointerExit(PointerEventData eventData) {
        Deactivate();
    }

    void Update() {
        if (!activated) return;
        // The timer advances only while it is below delay, so Activate runs once per hover.
        // Leaving early clears activated, and entering again restarts the timer from zero.
        if (timer<delay) {
            timer += Time.deltaTime;
            if (timer>=delay) {
                Activate();
            }
        }
    }

}
