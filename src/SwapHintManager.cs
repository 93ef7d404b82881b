/*
 * Shows blinking arrows around key pieces for swaps that would bring a key next to a door. Restart
 * records door cells and gives every key GameObject on the board four hidden arrow objects. It
 * must run before Update, because Update looks each key up in keysMap. Every frame, Update rescans
 * the keys, asks GetNearDoors for qualifying moves, shows and positions the matching arrows
 * through Highlight and HighlightArrow, then silences arrows that were not refreshed.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SwapHintManager : MonoBehaviour
{
	/// <summary>
	/// Holds four arrow instances for one key, one per move direction. The prefab points right, so
	/// the others are rotated 180, 90 and -90 degrees. alive is rebuilt each frame to record
	/// whether the key was still found on the board.
	/// </summary>
	private class HintArrows {
		public GameObject left;
		public GameObject down;
		public GameObject up;
		public GameObject right;
		public bool alive;

		public HintArrows(GameObject prefab) {
			this.left = GameObject.Instantiate(prefab,Vector3.zero, Quaternion.identity);
			this.down = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
			this.up= GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
			this.right = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
			
			left.SetActive(false);
			down.SetActive(false);
			up.SetActive(false);
			right.SetActive(false);

            left.transform.Rotate(0, 0, 180);
            up.transform.Rotate(0, 0, 90);
            down.transform.Rotate(0, 0, -90);

            alive = true;
        }

		public void SilenceAll() {
			// There is nothing to stop when all four arrows are already hidden.
			if (!left.activeSelf && !down.activeSelf && !up.activeSelf && !right.activeSelf) {
				return;
			}

			Silence(left);
			Silence(down);
			Silence(up);
			Silence(right);
		}

		/// <summary>
		/// Stops an arrow's blink and hides it. Clearing the stored sequence lets HighlightArrow
		/// start a fresh one next time. An arrow that is already hidden is left untouched.
		/// </summary>
		public void Silence(GameObject arrow) {
			if (!arrow.activeSelf) {
				return;
			}
			
			if (arrow.GetComponent<SessionSequentiable>().exitSequence != null) {
				arrow.GetComponent<SessionSequentiable>().exitSequence.Kill();
			}

			// Also removes any other tweens that target the arrow object.
			DOTween.Kill(arrow);
			arrow.SetActive(false);
			arrow.GetComponent<SessionSequentiable>().exitSequence = null;
		}
	}


	public SessionBoard board;

	public GameObject SwapHintPrefab;

	public Oracle shapesManager;

	//mov flags
	private int _mov_left = 1; //just some kind of flags meaning - nevermind
	/// <summary>
	/// The four move flags only need to be distinct: right is 0 by default, left 1, down 2 and up
	/// 3. They are only compared with each other in Highlight.
	/// </summary>
	private int _mov_right;
	private int _mov_down = 2; //just some kind of flags
	private int _mov_up = 3; //just some kind of flags
	
	//the map
	private Dictionary<GameObject, HintArrows> keysMap = new Dictionary<GameObject, HintArrows>();

	/// <summary>
	/// Door coordinates are taken at Restart. GetNearDoors re-checks IsDoor, so doors that have
	/// gone since then are skipped.
	/// </summary>
	private List<(int row,int col)> doors = new List<(int row, int col)>(); //list of doors positions

	//lists for temp cache purposes
	private List<GameObject> _keys = new List<GameObject>();
	/// <summary>
	/// These lists are reused every frame to avoid allocating. GetNearDoors returns _near_doors
	/// itself, so its result is only valid until the next call.
	/// </summary>
	private List<GameObject> _current_hightlighted_arrows = new List<GameObject>();
	private List<(int door_row, int door_col, int mov)> _near_doors = new List<(int door_row, int door_col, int mov)>();

	//to reduce lag: prebuilt offset vector
	private Vector3 _offvector;


    /// <summary>
    /// Re-enables the manager, since Update disables it when no keys remain, and rebuilds the door
    /// list. keysMap is not cleared here; entries are added keyed by each key's board GameObject.
    /// </summary>
    public void Restart() {
        this.enabled = true;
        doors.Clear();
        for (int row = 0; row < board.Rows; row++) {
            for (int column = 0; column < board.Columns; column++) {
                if (board.IsDoor(row, column)) {
                    doors.Add((row, column));
                }
                if (board.IsAnyKey(row,column)) {
                    keysMap.Add(board[row, column], new HintArrows(SwapHintPrefab));
                }
            }
        }
    }

    /// <summary>
    /// Starts the hints for a new level. The arrows of the previous level are dropped first,
    /// because pooled keys come back as the same GameObjects and Restart adds them again.
    /// </summary>
    public void Activate() {
        Deactivate();
        Restart();
    }

    /// <summary>
    /// Hides and destroys every key's arrows and forgets the keys.
    /// </summary>
    public void Deactivate() {
        foreach (HintArrows ha in keysMap.Values) {
            ha.SilenceAll();
            Destroy(ha.left);
            Destroy(ha.down);
            Destroy(ha.up);
            Destroy(ha.right);
        }
        keysMap.Clear();
    }

    /// <summary>
    /// Keys are gathered fresh each frame because swaps move them. Every GameObject found this way
    /// must already be in keysMap.
    /// </summary>
    void Update()
    {

		//gather keys to _keys
		_keys.Clear();
		for (int row = 0; row < board.Rows; row++) {
			for (int column = 0; column < board.Columns; column++) {
                if (board.IsAnyKey(row, column)) {
					_keys.Add(board[row,column]);
				}
			}
		}

		//situation: no keys on the level, just disable the manager itself
		if(_keys.Count == 0) {
			// With no keys left, the manager stops updating and hides every arrow until Restart
			// enables it again.
			this.enabled = false;
			Debug.Log("SwapHintManager DISABLED");

			foreach(HintArrows ar in keysMap.Values) {
				ar.SilenceAll();
			}

			return;
		}


		//mark all keys as not alive
		foreach(HintArrows hin in keysMap.Values) {
			// Entries whose key is no longer on the board stay false and are silenced in the final
			// pass.
			hin.alive = false;
		}

		//clear the list of edited current highlighted arrows
		_current_hightlighted_arrows.Clear();


		//examine every key

        foreach (GameObject keyGo in _keys) {
            // A key in the middle of a swap counts as alive but gets no fresh arrows, so the final
            // pass hides its arrows until the swap finishes.
            keysMap[keyGo].alive = true;

            if (shapesManager.board.swapper.IsSwappingShape(keyGo)) {
                continue;
            }



			//get nearest doors
			int key_row = keyGo.GetComponent<Shape>().Row;
			int key_col = keyGo.GetComponent<Shape>().Column;

            // One key can get several moves, from several doors or two from a diagonal door. The
            // Contains check keeps each arrow listed only once.
            foreach ((int door_row,int door_col, int mov) in GetNearDoors(key_row,key_col)) {

                //build and the highlight arrow
                GameObject fresh_arrow = Highlight(keyGo, door_row, door_col, mov);

                //make list of fresh highlights to swith off those not present after all
                if (!_current_hightlighted_arrows.Contains(fresh_arrow)) {
                    _current_hightlighted_arrows.Add(fresh_arrow);
                }
            }

        }

		// In the final pass, arrows of vanished keys are hidden. For live keys, any shown arrow
		// that was not refreshed this frame is also hidden, so hints vanish as soon as the
		// position stops qualifying.
		foreach (HintArrows ha in keysMap.Values) {
			if (!ha.alive) {
				ha.SilenceAll();
			}

			if (ha.alive) {
				if (ha.left.activeSelf) {
					if (!_current_hightlighted_arrows.Contains(ha.left)) {
						ha.Silence(ha.left);
					}
				}

				if (ha.right.activeSelf) {
					if (!_current_hightlighted_arrows.Contains(ha.right)) {
						ha.Silence(ha.right);
					}
				}

				if (ha.down.activeSelf) {
					if (!_current_hightlighted_arrows.Contains(ha.down)) {
						ha.Silence(ha.down);
					}
				}

				if (ha.up.activeSelf) {
					if (!_current_hightlighted_arrows.Contains(ha.up)) {
						ha.Silence(ha.up);
					}
				}
			}
		}

    }

	//tests matchible cells and walls
	List<(int door_row, int door_col, int mov)> GetNearDoors(int row, int col) {

		// Lists the one-cell moves that bring the key at (row, col) into a matchable cell
		// orthogonally next to a door, with no wall between the key and that cell. The flags name
		// the step: up is row+1, down is row-1, right is col+1 and left is col-1.
		_near_doors.Clear();

		foreach((int door_row,int door_col) in doors) {

			if (!board.IsDoor(door_row,door_col)) {
				continue;
			}

			// In the same column, two rows away, the cell between key and door must be reachable.
			// Example: door (5,3) and key (3,3) checks (4,3) and gives up.
			if (door_col == col) {
				if (row == door_row - 2 && board.IsMatchableCell(door_row - 1, door_col) && Utilities.WallBlocksMovement(board,(row, col),(door_row - 1, door_col)) == false) {

					_near_doors.Add((door_row, door_col, _mov_up));
				}

				else if (row == door_row + 2 && board.IsMatchableCell(door_row + 1, door_col) && Utilities.WallBlocksMovement(board, (row, col), (door_row + 1, door_col)) == false) {

                    _near_doors.Add((door_row, door_col, _mov_down));
				}
			}

			else if (door_row == row) {
				// In the same row, two columns away: key (5,1) with door (5,3) checks (5,2) and
				// gives right.
				if (col == door_col - 2 && board.IsMatchableCell(door_row, door_col - 1) && Utilities.WallBlocksMovement(board, (row, col), (door_row, door_col - 1)) == false) {

                    _near_doors.Add((door_row, door_col, _mov_right));
				}

				else if (col == door_col + 2 && board.IsMatchableCell(door_row,door_col+1) && Utilities.WallBlocksMovement(board, (row, col), (door_row, door_col + 1)) == false) {

                    _near_doors.Add((door_row, door_col, _mov_left));
				}
			}

			else if (row == door_row - 1 && col == door_col - 1) {
				if (board.IsMatchableCell(door_row - 1,door_col) && Utilities.WallBlocksMovement(board, (row, col), (door_row - 1, door_col)) == false) {
                    _near_doors.Add((door_row, door_col, _mov_right));
                }
                if (board.IsMatchableCell(door_row, door_col - 1) && Utilities.WallBlocksMovement(board, (row, col), (door_row, door_col - 1)) == false) {
                    _near_doors.Add((door_row, door_col, _mov_up));
                }
			}

			else if (row == door_row - 1 && col == door_col + 1) {
				if (board.IsMatchableCell(door_row - 1, door_col) && Utilities.WallBlocksMovement(board, (row, col), (door_row - 1, door_col)) == false) {
                    _near_doors.Add((door_row, door_col, _mov_left));
                }
                if (board.IsMatchableCell(door_row, door_col + 1) && Utilities.WallBlocksMovement(board, (row, col), (door_row, door_col + 1)) == false) {
                    _near_doors.Add((door_row, door_col, _mov_up));
                }
			}

			else if (row == door_row + 1 && col == door_col - 1) {
				// Example: door (5,3) and key (6,2). Cell (5,2) gives down and cell (6,3) gives
				// right.
				if (board.IsMatchableCell(door_row, door_col - 1) && Utilities.WallBlocksMovement(board, (row, col), (door_row, door_col - 1)) == false) {
                    _near_doors.Add((door_row, door_col, _mov_down));
                }
                if (board.IsMatchableCell(door_row + 1, door_col) && Utilities.WallBlocksMovement(board, (row, col), (door_row + 1, door_col)) == false) {
                    _near_doors.Add((door_row, door_col, _mov_right));
                }
			}

			else if (row == door_row + 1 && col == door_col + 1) {
				if (board.IsMatchableCell(door_row, door_col + 1) && Utilities.WallBlocksMovement(board, (row, col), (door_row, door_col + 1)) == false) {
                    _near_doors.Add((door_row, door_col, _mov_down));
                }
                if (board.IsMatchableCell(door_row + 1, door_col) && Utilities.WallBlocksMovement(board, (row, col), (door_row + 1, door_col)) == false) {
                    _near_doors.Add((door_row, door_col, _mov_left));
                }
            }
        }


		// A key directly next to a door, or farther away than these cases, yields no moves.
		return _near_doors;
	}

	//builds the arrow to go specified near the key nearby the door
	GameObject Highlight(GameObject key, int doorRow, int doorCol, int mov) {

		// Arrows sit half a world unit from the key's position, on the side of the move.
		const float X_OFFSET = 0.5f; //to match the shape scale, displace sprites outside padding
        const float Y_OFFSET = 0.5f;


		// Picks the key's arrow for the move flag and returns it, so Update can record it as
		// refreshed. A flag that matches none of the four returns null.
		if (mov == _mov_left) { //in fact shape goes right

			HighlightArrow(key, keysMap[key].left, -X_OFFSET,0);

			return keysMap[key].left;
		}

		if (mov == _mov_right) {
			HighlightArrow(key, keysMap[key].right, X_OFFSET,0);

			return keysMap[key].right;
		}

		if (mov == _mov_up) {
			HighlightArrow(key, keysMap[key].up, 0, Y_OFFSET);

			return keysMap[key].up;
		}

		if (mov == _mov_down) {
			HighlightArrow(key, keysMap[key].down,0,-Y_OFFSET);

			return keysMap[key].down;
		}

        return null;
	}	

	/// <summary>
	/// Repositions the arrow every frame so it follows the key. Only an arrow that was hidden gets
	/// a new blink, so an arrow shown continuously keeps its running loop.
	/// </summary>
	void HighlightArrow(GameObject key, GameObject arrow, float xoffset, float yoffset) {

		_offvector.Set(xoffset, yoffset,0);

		arrow.transform.position = key.transform.position + _offvector;

		if (!arrow.activeSelf) {
			arrow.SetActive(true);

			//get sprite renderer
			SpriteRenderer renderer = arrow.GetComponent<SpriteRenderer>();
			// Alpha is reset to full because a killed fade can leave the sprite transparent.
			renderer.color = Color.white;

			float dur = 1.0f;

			if(arrow.GetComponent<SessionSequentiable>().exitSequence!=null)
			arrow.GetComponent<SessionSequentiable>().exitSequence.Kill(false);

			DOTween.Kill(arrow);

            // Each loop holds the arrow for 1 second (the prepended interval) and then fades it
            // out over dur. A loop count of -1 repeats forever until Silence kills it.
            Sequence newSequence = DOTween.Sequence();
            newSequence.Append(renderer.DOFade(0f, dur));
            newSequence.PrependInterval(1f);
            newSequence.SetLoops(-1);
            newSequence.Play();

			arrow.GetComponent<SessionSequentiable>().exitSequence = newSequence;

        }
	}

}
