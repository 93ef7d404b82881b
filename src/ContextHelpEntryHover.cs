/*
 * Shows an entry's hint after the pointer has rested on it for delay seconds, unless the oracle
 * reports that the level start sequence is playing. OnPointerEnter resets the timer and arms it,
 * Update counts up and calls Activate once the delay has passed, and leaving hides the hint and
 * disarms it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ContextHelpEntryHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
	public GameObject hint;
	public Oracle oracle;

	public float delay = 1.5f;
	float timer;

	public bool forceMessagePosition = false;
	public bool forceMessageUpPosition = false;
	public float forceMessagePositionX;
	public float forceMessagePositionY;

	bool activated = false;

	public void Activate() {
		// ContextHelper sets a fixed spot for the hint; forceMessageUpPosition instead puts it
		// beside this entry and wins if both are set.
		if (forceMessagePosition) { 
			hint.transform.position = new Vector2(forceMessagePositionX, forceMessagePositionY);
		}
		if (forceMessageUpPosition) {
			RectTransform rt = (RectTransform)hint.transform;
			hint.transform.position = new Vector2(gameObject.transform.position.x + 1.2f, gameObject.transform.position.y + 0.1f);
		}
		hint.SetActive(true);
	}

	public void Deactivate() {
		activated = false;
		hint.SetActive(false);
	}

	public void OnPointerEnter(PointerEventData eventData) {
		// Entering during the start sequence does nothing, so no hint appears until the pointer
		// enters again.
		if (oracle.IsShowingLevelStartSequence()) { return; }
		timer = 0;
		activated = true;
	}

	public void OnPointerExit(PointerEventData eventData) {
		Deactivate();
	}

	void Update() {
		if(!activated) { return; }
		// The timer stops growing once it reaches delay, so Activate runs only once per hover.
		if(timer < delay) {
			timer += Time.deltaTime;
			if(timer >= delay) {
				Activate();
			}
			
		}
	}
}
