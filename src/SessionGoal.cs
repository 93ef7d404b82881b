/*
 * Defines the shared contract for level goals and maps goal types to goal classes, piece shapes
 * and board background kinds. Create picks the class for a type: collection goals keep a fixed
 * count, the tinted-cell goal reads its cells from the board, and the boss goal counts a single
 * defeat. The abstract members let a manager feed removed pieces to every goal, ask whether a goal
 * is met or one step short, and refresh the counter on the goal's icon.
 */
using UnityEngine;

public abstract class SessionGoal {
	public SessionGoalManager.SessionGoalType type;

	/// <summary>
	/// count is used only by collection goals; a type not listed here gives null.
	/// </summary>
	public static SessionGoal Create(SessionGoalManager.SessionGoalType type, SessionBoard board, int count) {
		switch (type) {
			case SessionGoalManager.SessionGoalType.ANY_COLOR:
			case SessionGoalManager.SessionGoalType.PURPLE:
			case SessionGoalManager.SessionGoalType.GREEN:
			case SessionGoalManager.SessionGoalType.PINK:
			case SessionGoalManager.SessionGoalType.BLUE:
			case SessionGoalManager.SessionGoalType.ORANGE:
			case SessionGoalManager.SessionGoalType.CRATE:
			case SessionGoalManager.SessionGoalType.FISH:
			case SessionGoalManager.SessionGoalType.GLOBE_FISH_1:
			case SessionGoalManager.SessionGoalType.GLOBE_FISH_2:
			case SessionGoalManager.SessionGoalType.GOLDEN_EGG:
			case SessionGoalManager.SessionGoalType.DOOR:
			case SessionGoalManager.SessionGoalType.ROYAL_GOAL:
			case SessionGoalManager.SessionGoalType.GLOBE_FISH_3:
			case SessionGoalManager.SessionGoalType.GLOBE_FISH_4:
				return new SessionGoalSimpleCollect( type, board, count );
			case SessionGoalManager.SessionGoalType.TINTABLE:
				return new SessionGoalCellGroup( type, board );
			case SessionGoalManager.SessionGoalType.BOSS:
				return new SessionGoalBoss( board );
			default:
				return null;
		}
	}

	/// <summary>
	/// Types with no piece of their own, such as ANY_COLOR, TINTABLE and BOSS, fall to the default
	/// and get ShapeType.Blue.
	/// </summary>
	public static ShapeType GetGoalShape(SessionGoalManager.SessionGoalType goalType) {
		switch(goalType) {
			case SessionGoalManager.SessionGoalType.BLUE:
				return ShapeType.Blue;
			case SessionGoalManager.SessionGoalType.PINK:
				return ShapeType.Pink;
			case SessionGoalManager.SessionGoalType.ORANGE:
				return ShapeType.Orange;
			case SessionGoalManager.SessionGoalType.PURPLE:
				return ShapeType.Purple;
			case SessionGoalManager.SessionGoalType.GREEN:
				return ShapeType.Green;
			case SessionGoalManager.SessionGoalType.CRATE:
				return ShapeType.Crate;
			case SessionGoalManager.SessionGoalType.FISH:
				return ShapeType.SmellyFish;
			case SessionGoalManager.SessionGoalType.GLOBE_FISH_1:
				return ShapeType.GlobeFish;
			case SessionGoalManager.SessionGoalType.GLOBE_FISH_2:
				return ShapeType.GlobeFish2;
			case SessionGoalManager.SessionGoalType.GLOBE_FISH_3:
				return ShapeType.GlobeFish3;
			case SessionGoalManager.SessionGoalType.GLOBE_FISH_4:
				return ShapeType.GlobeFish4;
			case SessionGoalManager.SessionGoalType.GOLDEN_EGG:
				return ShapeType.GoldenEgg;
			case SessionGoalManager.SessionGoalType.DOOR:
				return ShapeType.Door;
			case SessionGoalManager.SessionGoalType.ROYAL_GOAL:
				return ShapeType.RoyalGoal;
			default:
				return ShapeType.Blue;
		}
	}

	public static BackgroundTileType GetGoalBackground(SessionGoalManager.SessionGoalType goalType) {
		if ( goalType == SessionGoalManager.SessionGoalType.TINTABLE )
			return BackgroundTileType.Tinted;
		return BackgroundTileType.Normal;
	}

	/// <summary>
	/// Only TINTABLE goals are tracked through board background tiles rather than pieces.
	/// </summary>
	public static bool IsGoalBackground(SessionGoalManager.SessionGoalType goalType) {
		return goalType == SessionGoalManager.SessionGoalType.TINTABLE;
	}

	/// <summary>
	/// Returns true when the given object counts toward this goal and its progress changed.
	/// </summary>
	public abstract bool Conquered( GameObject candy );

	public abstract bool Reached();

	/// <summary>
	/// True when exactly one more unit is needed to meet the goal.
	/// </summary>
	public abstract bool AlmostReached();

	public abstract void SetUI( GameObject ui );

	public abstract GameObject GetUI();

	public abstract void UpdateUI();
}
