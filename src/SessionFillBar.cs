/*
 * Shows a fill bar by sliding a mask sideways between two local x positions in proportion to a
 * fill value clamped to 0..1, and switches the bar's three parts on or off together.
 */
using UnityEngine;

public class SessionFillBar : MonoBehaviour
{
	public GameObject Background;
	public GameObject Fill;
	public GameObject Mask;
	float MaskXDiff = 1f;
	float _filling;
	public float MaskX0 = -1.08f;
	public float MaskX1;

	public void Activate() {
		// Activate sets the travel span; until it runs, the span keeps its default of 1.
		MaskXDiff = MaskX1 - MaskX0;
		UpdateBar();
		Background.SetActive(true);
		Fill.SetActive(true);
		Mask.SetActive(true);
	}

	public void Deactivate() {
		Background.SetActive(false);
		Fill.SetActive(false);
		Mask.SetActive(false);
	}

	public void SetFill( float value ) {
		_filling = Mathf.Clamp01(value);
		UpdateBar();
	}

	void UpdateBar() {
		if ( Mask == null )
			return;
		// For example, MaskX0 -1.08, MaskX1 0 and fill 0.5 put the mask at x -0.54.
		Mask.transform.localPosition = new Vector2( MaskX0 + MaskXDiff*_filling, Mask.transform.localPosition.y );
	}

	public bool IsDepleted() {
		return _filling <= 0.001f;
	}

	public bool IsMax() {
		return _filling >= 0.999f;
	}
}
