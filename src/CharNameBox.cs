/*
 * Shows a name label with the given text. One overload first moves the label horizontally in its
 * parent's local space, keeping its y.
 */
using UnityEngine;
using TMPro;

public class CharNameBox : MonoBehaviour {
	public TMP_Text text;

	public void Activate(string s) {
		text.text = s;

		gameObject.SetActive(true);
	}

	public void Activate(string s, float x) {
		RectTransform rt = (RectTransform) this.GetComponent(typeof(RectTransform));
		rt.localPosition = new Vector2(x, rt.localPosition.y);

		Activate(s);
	}

	public void Deactivate() {
		gameObject.SetActive(false);
	}
}
