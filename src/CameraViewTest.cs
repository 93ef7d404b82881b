using UnityEngine;

// Test only class.
public class CameraViewTest : MonoBehaviour {
	float newAspectRatio = 1.7777778f; // for 16:9 monitor

	int OriginalWidth;
	int OriginalHeight;
	
	void Awake() {
		// currentResolution is the display's own resolution, recorded once so going fullscreen
		// restores it.
		Resolution x = Screen.currentResolution;
		OriginalWidth = x.width;
		OriginalHeight = x.height;
	}

	public void ToggleFullscreen() {
		if(Screen.fullScreen == false) {
			Screen.SetResolution(OriginalWidth, OriginalHeight, true);
        } else {
			// Windowed mode is 100 pixels shorter than the current window at 16:9; a height of
			// 1080 gives a 1742 × 980 window.
			int newHeight = Screen.height - 100;
			Screen.SetResolution((int)(newHeight * newAspectRatio), newHeight, false);
		}
	}
}
