/*
 * A confirmation window whose Yes and No actions are callbacks passed to Show. No hides the
 * window, sets Time.timeScale back to 1 and then calls its callback. Yes only calls its callback.
 */
using UnityEngine;

public class ConfirmQuitPincho : MonoBehaviour {
	public GameObject container;

	public delegate void OnQuitEvent();
	OnQuitEvent QuitYes;
	OnQuitEvent QuitNo;

	// Use this for initialization
	void Start () {
		container.SetActive(false);
	}

	public void Show(OnQuitEvent QuitYes, OnQuitEvent QuitNo){
		this.QuitYes = QuitYes;
		this.QuitNo = QuitNo;
		container.SetActive(true);
	}

	public void ConfirmQuitYes() {
		// A null callback makes the button do nothing.
		if(QuitYes != null){
			QuitYes();
		}
	}

	public void ConfirmQuitNo() {
		container.SetActive(false);
		Time.timeScale = 1f;

		if(QuitNo != null){
			QuitNo();
		}
	}
}
