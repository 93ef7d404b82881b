/*
 * Counts removed pieces of one shape against the number of that shape on the board when the goal
 * was built, showing conquered/total on its icon.
 */
using UnityEngine;
using TMPro;

public class SessionGoalDynamic : SessionGoal {
	public SessionBoard board;
	ShapeType shapeType;
	protected int conquered;
	protected int total;
	GameObject ui;
	TMP_Text textmesh;
	GoalReachedMarker reachedMarker;

	public SessionGoalDynamic( ShapeType shapeType, SessionBoard board ) {
		this.board = board;
		this.shapeType = shapeType;
		// The total is fixed here, so pieces of this shape that appear later do not raise it.
		this.total = board.GetShapeCount(shapeType);
		this.conquered = 0;
		this.textmesh = null;
		reachedMarker = null;
	}

	public override bool Conquered( GameObject candy ) {
		// The candy must carry a Shape component.
		if ( candy.GetComponent<Shape>().Type != shapeType )
			return false;

		conquered++;
		return true;
	}

	public override GameObject GetUI() {
		return ui;
	}

	public override bool Reached() {
		return conquered >= total;
	}

	public override bool AlmostReached() {
		// For example, with 4 pieces on the board this holds only after exactly 3 were taken.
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
