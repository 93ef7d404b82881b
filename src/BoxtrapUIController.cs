/*
 * Drives the in-level UI of the box puzzle: the menu, the level and score labels, and floating
 * score pop-ups. Score text is always read from the profile's score rather than from a parameter,
 * so the player's score must be updated before UpdateScore or ResetLevel is called. Hajimete
 * prepares the labels when a level begins and clears tutorial boxes from the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BoxtrapUIController : MonoBehaviour {
	public GameObject Menu;
	public GameObject SelectLevelButton;
	public BoxtrapBoard Board;

	public Text LabelLevel;
	public Text LabelScore;

	public GameObject PopScorePrefab;

	public void ShowMenu() {
		this.SelectLevelButton.SetActive(false);
		this.Menu.SetActive(true);
	}

	public void HideMenu() {
		this.Menu.SetActive(false);
	}

	public void ResetLevel() {
		Board.RetryLevel();
		this.HideMenu();
		// Read after RetryLevel so the label shows the score as the retry left it.
		this.LabelScore.text = SessionPlayerProfile.active.score.ToString();
	}

	public void ExitLevel(){
		HideMenu();
		SceneManager.GotoMainMenu();
	}

	/// <summary>
	/// score is only the amount shown in the pop-up; the label shows the player's total.
	/// </summary>
	public void UpdateScore(int score, Vector2 pos){
		LabelScore.text = SessionPlayerProfile.active.score.ToString();

		GameObject popscore = (GameObject) GameObject.Instantiate(PopScorePrefab, pos, Quaternion.identity);
		popscore.transform.SetParent(LabelScore.transform.parent.transform, true);
		// Scale is reset after parenting because keeping the world position can leave a different
		// local scale under a scaled canvas.
		popscore.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
		popscore.GetComponent<RectTransform>().position = pos;
		popscore.GetComponent<Text>().text = score.ToString();
		popscore.SetActive(true);

		Sequence s = DOTween.Sequence();
		s.Append(popscore.transform
			.DOMoveY(pos.y + 0.2f, 2.5f)
		);
		// With DOTween's default auto-kill, the sequence is killed when the 2.5 s rise of 0.2
		// units ends, so the pop-up destroys itself.
		s.OnKill(() => {
			Destroy(popscore);
		});
		s.Play();
	}

	public void UpdateScore(){
		LabelScore.text = SessionPlayerProfile.active.score.ToString();
	}

	public void Hajimete(int level){
		LabelLevel.text = level.ToString();
		LabelScore.text = SessionPlayerProfile.active.score.ToString();
		HideMenu();

		// FindObjectsOfType skips inactive objects, so boxes that are already hidden are not found
		// again.
		TutorialBox[] tbs = UnityEngine.Object.FindObjectsOfType<TutorialBox>();
		foreach(TutorialBox tb in tbs){
			tb.gameObject.SetActive(false);
			if(tb.name != null){
				if(tb.name.StartsWith("TutorialAnimation")){
					// Every box found is hidden, but only those named TutorialAnimation… are
					// destroyed, one second later.
					Destroy(tb.gameObject, 1);
				}
			}
		}
	}
}
