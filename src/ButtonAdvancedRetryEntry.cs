/*
 * Shows a hint beside a button while the pointer is over it, but only when the button is not
 * interactable. The hint is placed 1.2 units to the right of the button and 0.1 units up, in world
 * space.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class ButtonAdvancedRetryEntry : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

    public GameObject hint;
    public Text textID;
    public TMP_Text textCost;

    public void Activate() {
       hint.transform.position = new Vector2(gameObject.transform.position.x + 1.2f, gameObject.transform.position.y + 0.1f);
        hint.SetActive(true);
    }

    public void Deactivate() {
        hint.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData) {
        if (!GetComponent<Button>().interactable) {
            Activate();
        }
    }

    public void OnPointerExit(PointerEventData eventData) {
        // Interactability is checked again on exit, so a button that became interactable during
        // the hover keeps its hint until Deactivate is called.
        if (!GetComponent<Button>().interactable) {
            Deactivate();
        }
    }
}
