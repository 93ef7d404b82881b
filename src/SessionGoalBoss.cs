/*
 * Models beating the boss as a one-step goal: the first Conquered call moves the count from 0 to
 * 1, and any later call returns false, whatever object is passed.
 */
using TMPro;
using UnityEngine;

public class SessionGoalBoss : SessionGoal {
	GameObject ui;
	TMP_Text textmesh;
	GoalReachedMarker reachedMarker;
	int total;
	int conquered;
	SessionBoss boss;

	public SessionGoalBoss( SessionBoard board ) {
		this.total = 1;
		this.conquered = 0;
		this.boss = board.boss;
		this.type = SessionGoalManager.SessionGoalType.BOSS;
	}

	/// <summary>
	/// The argument is ignored, which is why the manager passes null.
	/// </summary>
	public override bool Conquered( GameObject candy ) {
		if ( conquered < total ) {
			conquered++;
			return true;
		}
		return false;
	}

	public override GameObject GetUI() {
		return ui;
	}

	public override bool Reached() {
		return conquered >= total;
	}

	public override bool AlmostReached() {
		// With a total of 1, this holds while the boss is still undefeated.
		return conquered == (total-1);
	}

	public override void SetUI(GameObject ui) {
		this.ui = ui;
		this.textmesh = ui.GetComponentInChildren<TMP_Text>();
		this.reachedMarker = ui.GetComponent<GoalReachedMarker>();
		UpdateUI();
	}

	public override void UpdateUI() {
		if ( textmesh != null ) {
			textmesh.text = string.Format("{0}/{1}", conquered, total);
		}
		if ( reachedMarker != null && !reachedMarker.IsReachedMarked() && Reached() ) {
			reachedMarker.SetReached();
		}
	}
}
