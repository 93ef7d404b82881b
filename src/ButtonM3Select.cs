/*
 * A level-select button that shows a caption and earned stars and hands its LevelIndex to the
 * LoadLevel delegate when clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ButtonM3Select : MonoBehaviour {
	public GameObject[] StarBW;
	public GameObject[] Star;
	public int LevelIndex { get; set; }

	[HideInInspector] public delegate void DelegateLoadLevel(int level);

	[HideInInspector] public DelegateLoadLevel LoadLevel;

	/// <summary>
	/// Only the coloured stars start hidden; StarBW is not touched here.
	/// </summary>
	void Awake(){
		foreach(GameObject g in Star){
			g.SetActive(false);
		}
	}

	public void Set(string caption) {
		GetComponentInChildren<TMP_Text>().text = caption;
	}

	public void SetStars(int i, bool gotStar){
		// i indexes Star directly, so an index past its length throws.
		Star[i].SetActive(gotStar);
	}

	public void Click() {
		// LoadLevel must be assigned before the first click.
		LoadLevel(LevelIndex);
	}

	public void SetActive(bool active) {
		gameObject.GetComponent<Button>().interactable = active;
	}
}
