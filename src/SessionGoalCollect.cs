/*
 * Counts removed pieces that match a goal's shape, or any regular piece for ANY_COLOR, against a
 * target count, and shows the tally as conquered/count on the attached goal icon. The icon gets
 * its reached mark once, when the tally first meets the target.
 */
using TMPro;
using UnityEngine;

public abstract class SessionGoalCollect : SessionGoal {
	public SessionBoard board;
	int count;
	int conquered;
	GameObject ui;
	TMP_Text textmesh;
	GoalReachedMarker reachedMarker;
	protected ShapeType collectShapeType;

	public SessionGoalCollect( int count, SessionBoard board ) {
		this.board = board;
		// Starts as ANY_COLOR; subclasses overwrite type and shape after this constructor runs.
		this.type = SessionGoalManager.SessionGoalType.ANY_COLOR;
		this.count = count;
		this.conquered = 0;
		this.textmesh = null;
		this.reachedMarker = null;
		this.collectShapeType = SessionGoal.GetGoalShape(this.type);
	}

	public override bool Conquered( GameObject candy ) {
		// The candy must carry a Shape component.
		ShapeType type = candy.GetComponent<Shape>().Type;
		if ( this.type == SessionGoalManager.SessionGoalType.ANY_COLOR ) {
			if (!ShapeTypeUtilities.IsRegularShape(type))
				return false;
			conquered++;
			return true;
		}

		if (collectShapeType != type)
			return false;
		conquered++;
		return true;
	}

	public override bool Reached() {
		return conquered >= count;
	}

	public override bool AlmostReached() {
		// With count 5 this is true only at exactly 4; past the target it is false again.
		return conquered == (count-1);
	}

	public override void SetUI(GameObject ui) {
		this.ui = ui;
		this.textmesh = ui.GetComponentInChildren<TMP_Text>();
		this.reachedMarker = ui.GetComponent<GoalReachedMarker>();
		UpdateUI();
	}

	public override GameObject GetUI() {
		return ui;
	}

	public override void UpdateUI() {
		if ( textmesh != null ) {
			textmesh.text = string.Format("{0}/{1}", conquered, count);
		}
		if ( reachedMarker != null && !reachedMarker.IsReachedMarked() && Reached() ) {
			reachedMarker.SetReached();
		}
	}
}
