/*
 * Intercepts requests to quit the application and shows a confirmation window, pausing the game
 * through Time.timeScale while the window is open. The parent survives scene loads, so the handler
 * stays registered. Choosing Yes sets a flag and quits again, and WantsToQuit then lets the quit
 * through.
 */
using UnityEngine;

public class ConfirmQuit : MonoBehaviour {
	public GameObject container;

	bool ConfirmedQuitting;
	bool ShowingPinchoQuit;

	// Use this for initialization
	void Awake () {
		DontDestroyOnLoad(transform.parent.gameObject);

		RunOnStart();

		container.SetActive(false);
		ShowingPinchoQuit = false;
	}

	void RunOnStart() {
		// Not registered for an expired beta, so quitting there is never intercepted.
		if(!(Boot.IsBetaVersion && Boot.BetaExpired())) {
			Application.wantsToQuit += WantsToQuit;
		}
	}

	bool WantsToQuit() {
		// A second quit request while the window is already open is allowed at once.
		if(container.activeSelf || ShowingPinchoQuit) {
			return true;
		}

		if(!ConfirmedQuitting) {
			Show();
			// Returning false cancels this quit and leaves the choice to the window.
			return false;
		}

		return true;
	}

	public void ConfirmQuitYes() {
		ConfirmedQuitting = true;
		Application.Quit();
	}

	public void ConfirmQuitNo() {
		Hide();
	}

	private void Show() {
		Time.timeScale = 0f;
		container.SetActive(true);
	}

	private void ShowOriginal() {
		Time.timeScale = 0f;
		container.SetActive(true);
	}

	private void Hide() {
		Time.timeScale = 1f;
		container.SetActive(false);
	}
}
