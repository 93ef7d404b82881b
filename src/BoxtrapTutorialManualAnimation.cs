/*
 * Loops a tutorial demonstration. Three pieces slide in one after another from 50 units to the
 * right, then the highlight objects appear, and after a three-second pause everything resets and
 * plays again. Start records where the pieces rest and hides everything. Update counts down and
 * calls Restart, whose last tween starts the countdown again.
 */
using UnityEngine;
using DG.Tweening;

public class BoxtrapTutorialManualAnimation : MonoBehaviour {

	public GameObject[] HL;
	public GameObject Piece1;
	public GameObject Piece2;
	public GameObject Piece3;

	private Vector3 Piece1Pos;
	private Vector3 Piece2Pos;
	private Vector3 Piece3Pos;

	private bool ShouldRestart;
	/// <summary>
	/// Starts at zero, so the first Restart runs on the first Update after Start.
	/// </summary>
	private float ShouldRestartDelay;

	void Start () {
		Piece1Pos = Piece1.transform.position;
		Piece2Pos = Piece2.transform.position;
		Piece3Pos = Piece3.transform.position;

		foreach(GameObject g in HL){
			g.SetActive(false);
		}
		Piece1.SetActive(false);
		Piece2.SetActive(false);
		Piece3.SetActive(false);

		ShouldRestart = true;
	}

	void Update () {
		if(ShouldRestart){
			ShouldRestartDelay -= Time.deltaTime;
			if(ShouldRestartDelay < 0){
				Restart();
			}
		}
	}

	void Restart(){
		// Cleared first so Update stops calling Restart while the tweens run; only the last
		// tween's callback sets it again.
		ShouldRestart = false;
		foreach(GameObject g in HL){
			g.SetActive(false);
		}
		Piece1.SetActive(true);
		Piece2.SetActive(false);
		Piece3.SetActive(false);

		Piece1.transform.position = Piece1Pos + new Vector3(50, 0, 0);
		Piece2.transform.position = Piece2Pos + new Vector3(50, 0, 0);
		Piece3.transform.position = Piece3Pos + new Vector3(50, 0, 0);

		Piece1.transform
		.DOMove(Piece1Pos, 1f)
		.OnComplete(delegate {
			Piece2.SetActive(true);
		});

		// The 1 s and 2 s delays chain the moves, so each piece starts moving just as the previous
		// one lands and its OnComplete shows it.
		Piece2.transform
		.DOMove(Piece2Pos, 1f)
		.SetDelay(1.0f)
		.OnComplete(delegate {
			Piece3.SetActive(true);
		});

		Piece3.transform
		.DOMove(Piece3Pos, 1f)
		.SetDelay(2.0f)
		.OnComplete(delegate {
			foreach(GameObject g in HL){
				g.SetActive(true);
			}
			ShouldRestartDelay = 3.0f;
			ShouldRestart = true;
		});

	}
}
