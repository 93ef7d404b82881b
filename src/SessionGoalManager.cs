/*
 * Builds the level's goals from the board layout, creates an icon for each from a matching prefab,
 * and routes every removed piece, cleared cell list or boss defeat to the goals. A matched piece
 * starts a trail to its goal's icon, and the counter text, sounds and completion flag update only
 * when that trail ends. Victory is checked at once from the goals' own counters, so it can fire
 * before trails finish, while completedGoals and completedGoalsCount lag until then. BuildLayout
 * clears old goals, icons and trails before adding new ones.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class SessionGoalManager : MonoBehaviour {
	public enum SessionGoalType {
		ANY_COLOR,
		PURPLE,
		GREEN,
		PINK,
		BLUE,
		ORANGE,
		CRATE,
		TINTABLE,
		FISH,
		GLOBE_FISH_1,
		GLOBE_FISH_2,
		BOSS,
		GOLDEN_EGG,
		DOOR,
		ROYAL_GOAL,
		GLOBE_FISH_3,
		GLOBE_FISH_4
	}
	private List<SessionGoal> goals = new List<SessionGoal>();
	private Dictionary<SessionGoalType,SessionGoal> goalsMap = new Dictionary<SessionGoalType, SessionGoal>();
	/// <summary>
	/// Per goal, set true once its final trail has landed; the missing-goal queries read it.
	/// </summary>
	private Dictionary<SessionGoal,bool> completedGoals = new Dictionary<SessionGoal,bool>();
	public SessionBoard board;
	public Oracle oracle;
	public GameObject Container;
	public SessionTrails trail;
	public GoalEntry[] GoalPrefabs;
	/// <summary>
	/// Goals flagged complete in completedGoals; each goal adds to it at most once.
	/// </summary>
	int completedGoalsCount = 0;

	[Serializable]
	public class GoalEntry {
		public SessionGoalType goal;
		public GameObject prefab;
	}

	/// <summary>
	/// A goal whose type has no prefab is dropped with a warning. Each goal type may appear once,
	/// since goalsMap.Add throws on a duplicate key.
	/// </summary>
	public void AddGoal( SessionGoal goal ) {
		GameObject prefab = GetPrefab( goal.type );
		if ( prefab == null ) {
			Debug.LogWarning( string.Format("Goal not added: {0}. Prefab not found.", goal.type ) );
			return;
		}
		goals.Add( goal );
		completedGoals.Add( goal, false );
		GameObject ui = AddGoalUI( prefab );
		if ( ui.GetComponent<GoalMultiImage>() != null ) {
			ui.GetComponent<GoalMultiImage>().Activate( board.layout.TileSet );
		}
		goal.SetUI( ui );
		goalsMap.Add( goal.type, goal );
	}

	/// <summary>
	/// Linear search; the first entry for the type wins, and no match gives null.
	/// </summary>
	GameObject GetPrefab( SessionGoalType goalType ) {
		foreach ( GoalEntry e in GoalPrefabs ) {
			if ( e.goal == goalType )
				return e.prefab;
		}
		return null;
	}

	GameObject AddGoalUI( GameObject prefab ) {
		GameObject obj = Instantiate(prefab, Container.transform);
		obj.transform.localScale = new Vector3( 0.6f, 0.6f, 0.6f );
		return obj;
	}

	public void BuildLayout() {
		Clear();

		// Each layout entry holds the goal type as an int and a count.
		foreach ( (int,int) g in board.layout.Goals ) {
			int type = g.Item1;
			int count = g.Item2;
			SessionGoalType goalType = (SessionGoalType)type;
			int internalCount = count;
			// A count of zero or less on a non-regular shape becomes the number of that shape on
			// the board right now; regular-shaped types keep the count as given.
			if ( internalCount <= 0 ) {
				ShapeType shapeType = SessionGoal.GetGoalShape( goalType );
				if ( !ShapeTypeUtilities.IsRegularShape( shapeType ) ) {
					internalCount = board.GetShapeCount( shapeType );
				}
			}
			AddGoal( SessionGoal.Create( goalType, board, internalCount ) );
		}
	}

	public void Clear() {
		goals.Clear();
		goalsMap.Clear();
		completedGoals.Clear();
		completedGoalsCount = 0;
		foreach (Transform child in Container.transform) {
			GameObject.Destroy(child.gameObject);
		}
		trail.Restart();
	}

	public bool Reached() {
		foreach ( SessionGoal goal in goals ) {
			if ( !goal.Reached() )
				return false;
		}
		return true;
	}

	public int GetGoalCount() {
		return goals.Count;
	}

	public bool IsBossGoal( SessionGoal goal ) {
		return goal.type == SessionGoalType.BOSS;
	}

	public void Conquered( GameObject candy ) {
		if ( candy == null )
			return;

		foreach ( SessionGoal goal in goals ) {
			// Boss goals advance only through ConqueredBoss.
			if ( IsBossGoal( goal ) )
				continue;
			SessionGoal targetGoal = goalsMap[goal.type];
			if ( targetGoal.Conquered( candy ) ) {
				// Every matching goal gets its own trail, so one piece can feed several goals.
				trail.ShowTrail( candy, targetGoal.GetUI(), delegate {
					targetGoal.UpdateUI();
					board.sfx1.Play( SFX1.Types.GOAL_TRAIL_END, targetGoal.GetUI() );
					// Unfinished goals play the plain trail-end sound; a finished goal instead
					// gets its completion flag set, once.
					if ( !targetGoal.Reached() ) {
						board.sound.PlaySoundMisc( SessionsAudioManager.MiscType.GOAL_TRAIL_END );
						return;
					}
					if ( !completedGoals[targetGoal] ) {
						completedGoals[targetGoal] = true;
						completedGoalsCount++;
					}
				});
			}
		}

		// Reached reads counters already advanced above, not the flags that wait for trails.
		if ( Reached() ) {
			board.sound.PlaySoundMisc( SessionsAudioManager.MiscType.GOAL_REACHED );
			oracle.OnVictory();
		}
	}

	/// <summary>
	/// Each cell is looked up on the board and sent through the single-piece path.
	/// </summary>
	public void Conquered( List<(int,int)> cells ) {
		foreach ( (int,int) cell in cells ) {
			int row = cell.Item1;
			int col = cell.Item2;
			Conquered( board[row, col] );
		}

		if ( Reached() ) {
			oracle.OnVictory();
		}
	}

	public void ConqueredBoss() {
		foreach ( SessionGoal goal in goals ) {
			if ( !IsBossGoal(goal) )
				continue;

			goal.Conquered( null );
			// The counter moves at once; the icon updates when the trail from the boss arrives.
			trail.ShowTrail( board.GetBossAsTarget(), goal.GetUI(), delegate {
				goal.UpdateUI();
				board.sfx1.Play( SFX1.Types.GOAL_TRAIL_END, goal.GetUI() );
				if ( goal.Reached() && !completedGoals[goal] ) {
					completedGoals[goal] = true;
					completedGoalsCount++;
				}
			});
		}

		if ( Reached() ) {
			oracle.OnVictory();
		}
	}

	public bool AlmostConquered() {
		// True when exactly one goal is still unflagged; with only one goal in total it holds from
		// the start, since 0 equals 1 - 1.
		return completedGoalsCount == (GetGoalCount()-1);
	}

	public SessionGoal GetMissingGoal() {
		foreach ( SessionGoal goal in goals ) {
			if ( !completedGoals[goal] ) {
				return goal;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the one unflagged goal only if that goal is itself one unit from being met,
	/// otherwise null.
	/// </summary>
	public SessionGoal GetOnlyMissingGoal() {
		if ( AlmostConquered() ) {
			SessionGoal goal = GetMissingGoal();
			if ( goal != null ) {
				if ( goal.AlmostReached() )
					return goal;
			}
		}
		return null;
	}

	public void LoadAllMissingGoals( List<SessionGoal> missing ) {
		// The caller's list is reused and emptied first; goals come back in layout order.
		missing.Clear();
		foreach ( SessionGoal goal in goals ) {
			if ( !completedGoals[goal] ) {
				missing.Add( goal );
			}
		}
	}
}
