/*
 * A hover area that shows a set of objects and hides itself on pointer enter, and hides those
 * objects again on exit.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BuyItemsHoverArea : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
	public GameObject[] showObjects;

	public void OnPointerEnter(PointerEventData eventData) {
		foreach(GameObject go in showObjects) {
			go.SetActive(true);
		}
		gameObject.SetActive(false);
	}

	public void OnPointerExit(PointerEventData eventData) {
		foreach(GameObject go in showObjects) {
			go.SetActive(false);
		}
	}
}
