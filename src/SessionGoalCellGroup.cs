/*
 * Tracks a goal of clearing marked board cells. At construction it records the row and column of
 * every tinted background tile, and each later piece or tile found at one of those positions
 * crosses that cell off. Progress shows as cleared/total, and the goal is met once no cell is
 * left.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class SessionGoalCellGroup : SessionGoal {
	public SessionBoard board;
	protected int total;
	/// <summary>
	/// Cells still to clear; each entry is removed on its first hit, so a cell counts only once.
	/// </summary>
	protected List<(int,int)> cells = new List<(int,int)>();
	GameObject ui;
	TMP_Text textmesh;
	GoalReachedMarker reachedMarker;

	public SessionGoalCellGroup( SessionGoalManager.SessionGoalType type, SessionBoard board ) {
		this.type = type;
		this.board = board;
		this.reachedMarker = null;

		if ( SessionGoal.IsGoalBackground( type ) ) {
			List<GameObject> tiles = board.GetAllBackgrounds( SessionGoal.GetGoalBackground( type ) );
			total = tiles.Count;
			foreach ( GameObject tile in tiles ) {
				cells.Add( (tile.GetComponent<BackgroundTile>().Row, tile.GetComponent<BackgroundTile>().Column) );
			}
		}
	}

	public override bool Conquered( GameObject candy ) {
		// (-1,-1) stays when the object has neither a Shape nor a BackgroundTile, so it matches no
		// cell.
		int row = -1;
		int column = -1;
		if ( candy.GetComponent<Shape>() != null ) {
			int temp = candy.GetComponent<Shape>().Row;
			int temp2 = candy.GetComponent<Shape>().Column;
			row = temp;
			column = temp2;
		} else if ( candy.GetComponent<BackgroundTile>() != null ) {
			int temp = candy.GetComponent<BackgroundTile>().Row;
			int temp2 = candy.GetComponent<BackgroundTile>().Column;
			row = temp;
			column = temp2;
		}

		if ( cells.Contains( (row, column) ) ) {
			cells.Remove( (row, column) );
			return true;
		}

		return false;
	}

	/// <summary>
	/// Same crossing-off as above, for callers that already know the position.
	/// </summary>
	public bool Conquered( int row, int col ) {
		if ( cells.Contains( (row, col) ) ) {
			cells.Remove( (row, col) );
			return true;
		}

		return false;
	}


	/// <summary>
	/// With no tinted tiles on the board, the goal counts as met from the start.
	/// </summary>
	public override bool Reached() {
		return cells.Count == 0;
	}

	public override bool AlmostReached() {
		return cells.Count == 1;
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
			// For example, with 5 tinted tiles and 3 still left, this shows 2/5.
			textmesh.text = string.Format("{0}/{1}", total-cells.Count, total);
		}

		if ( reachedMarker != null && !reachedMarker.IsReachedMarked() && Reached() ) {
			reachedMarker.SetReached();
		}
	}
}
