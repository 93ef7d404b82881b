/*
 * Keeps one highlight object per selector type, built from the board's background tile set, and
 * moves it to a world position to mark a cell. BuildLayout must run before Activate or Deactivate,
 * which index the dictionary directly and throw KeyNotFoundException otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

public class CellSelector : MonoBehaviour {
	public enum SelectorType {
		NORMAL
	};

	public SessionBoard board;

	private readonly Dictionary<SelectorType, GameObject> selectors = new Dictionary<SelectorType, GameObject>();

	public void BuildLayout() {
		BackgroundSet set = board.GetBackgroundSet();
		GameObject so;

		Vector3 scale = board.GetCellScale();

		// The selector is created once and reused, so later calls to BuildLayout only rescale it
		// to the board's current cell size.
		if(!selectors.ContainsKey(SelectorType.NORMAL)) {
			so = Instantiate(set.tiles[2], gameObject.transform);
			selectors[SelectorType.NORMAL] = so;
		} else {
			so = selectors[SelectorType.NORMAL];
		}

		so.transform.localScale = scale;
		// Starts hidden until Activate places it.
		so.SetActive(false);
	}

	public void Activate(float x, float y) {
		Activate(SelectorType.NORMAL, x, y);
	}

	public void Activate(SelectorType type, float x, float y) {
		selectors[type].transform.position = new Vector2(x, y);
		// Moving it does not depend on visibility; it is only switched on if hidden.
		if(!selectors[type].activeSelf) {
			selectors[type].SetActive(true);
		}
	}

	public void Deactivate() {
		Deactivate(SelectorType.NORMAL);
	}

	public void Deactivate(SelectorType type) {
		selectors[type].SetActive(false);
	}
}
