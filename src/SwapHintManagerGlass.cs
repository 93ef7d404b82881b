/*
 * Shows blinking arrows around golden egg pieces for swaps that would move an egg straight onto a
 * target cell. Restart records target cells and gives each egg GameObject four hidden arrows in
 * glassMap. Update then runs every frame as in SwapHintManager: it rescans the eggs, disables the
 * manager when there are none, marks live entries, adds arrows for qualifying moves and silences
 * any arrow not refreshed.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;


public class SwapHintManagerGlass : MonoBehaviour
{
	/// <summary>
	/// Holds one egg's set of arrows. Right keeps the prefab's own orientation and the others are
	/// turned 180, 90 and -90 degrees. Update resets alive every frame.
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
			if (!left.activeSelf && !down.activeSelf && !up.activeSelf && !right.activeSelf) {
				return;
			}

			Silence(left);
			Silence(down);
			Silence(up);
			Silence(right);
		}

		/// <summary>
		/// Kills the stored blink and any tweens on the arrow, hides it, and clears the holder so
		/// the next highlight starts a new sequence.
		/// </summary>
		public void Silence(GameObject arrow) {
			if (!arrow.activeSelf) {
				return;
			}

			if (arrow.GetComponent<SessionSequentiable>().exitSequence != null) {
				arrow.GetComponent<SessionSequentiable>().exitSequence.Kill();
			}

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
	/// Only distinct values matter here: right is 0 by default, left 1, down 2 and up 3.
	/// </summary>
	private int _mov_right;
	private int _mov_down = 2; //just some kind of flags
	private int _mov_up = 3; //just some kind of flags


	//the map
	private Dictionary<GameObject, HintArrows> glassMap = new Dictionary<GameObject, HintArrows>();

	/// <summary>
	/// Target positions come from Restart. GetNearTargets keeps only those that are still matchable
	/// cells.
	/// </summary>
	private List<(int row, int col)> targets = new List<(int row, int col)>(); //list of targets positions

	//lists for temp cache purposes
	private List<GameObject> _glasses = new List<GameObject>();
	/// <summary>
	/// These lists are reused every frame. GetNearTargets hands back _near_targets itself.
	/// </summary>
	private List<GameObject> _current_hightlighted_arrows = new List<GameObject>();
	private List<(int target_row, int target_col, int mov)> _near_targets = new List<(int target_row, int target_col, int mov)>();

	//to reduce lag: prebuilt offset vector
	private Vector3 _offvector;


    /// <summary>
    /// Re-enables the manager after Update has turned it off, and rebuilds the target list.
    /// glassMap is only added to, keyed by each egg's board GameObject.
    /// </summary>
    public void Restart() {
        this.enabled = true;
        targets.Clear();
        for (int row = 0; row < board.Rows; row++) {
            for (int column = 0; column < board.Columns; column++) {
                if (board.IsGoldenEggTarget(row, column)) {
                    targets.Add((row, column));
                }
                if (board.IsGoldenEgg(row, column)) {
                    glassMap.Add(board[row, column], new HintArrows(SwapHintPrefab));
                }
            }
        }
    }

    /// <summary>
    /// Starts the hints for a new level. The arrows of the previous level are dropped first,
    /// because pooled eggs come back as the same GameObjects and Restart adds them again.
    /// </summary>
    public void Activate() {
        Deactivate();
        Restart();
    }

    /// <summary>
    /// Hides and destroys every egg's arrows and forgets the eggs.
    /// </summary>
    public void Deactivate() {
        foreach (HintArrows ha in glassMap.Values) {
            ha.SilenceAll();
            Destroy(ha.left);
            Destroy(ha.down);
            Destroy(ha.up);
            Destroy(ha.right);
        }
        glassMap.Clear();
    }

    void Update()
    {

		//gather glasses to _glasses
		_glasses.Clear();
		// Eggs are collected from the board each frame. Each GameObject found is looked up in
		// glassMap, so Restart must already have seen it.
		for (int row = 0; row < board.Rows; row++) {
			for (int column = 0; column < board.Columns; column++) {
                if (board.IsGoldenEgg(row, column)) {
					_glasses.Add(board[row,column]);
				}
			}
		}

		//situation: no glasss on the level, just disable the manager itself
		if(_glasses.Count == 0) {
            // With no eggs, the manager stops updating and hides every arrow until Restart.
            this.enabled = false;

            foreach (HintArrows ar in glassMap.Values) {
				ar.SilenceAll();
			}

			return;
		}

        //mark all glasss as not alive
        foreach (HintArrows hin in glassMap.Values) {
			// Eggs not found this frame stay false and lose all their arrows below.
			hin.alive = false;
		}
		
		//clear the list of edited current highlighted arrows
		_current_hightlighted_arrows.Clear();


		//examine every glass

        foreach (GameObject glassGo in _glasses) {
            glassMap[glassGo].alive = true;

            // An egg in the middle of a swap stays alive but gets no fresh arrows, so its shown
            // arrows are hidden until the swap ends.
            if (shapesManager.board.swapper.IsSwappingShape(glassGo)) {
                continue;
            }

			//get nearest targets
			int glass_row = glassGo.GetComponent<Shape>().Row;
			int glass_col = glassGo.GetComponent<Shape>().Column;

            // Several targets can qualify at once, and each arrow is recorded only once.
            foreach ((int target_row, int target_col, int mov) in GetNearTargets(glass_row, glass_col)) {

                //build and the highlight arrow
                GameObject fresh_arrow = Highlight(glassGo, mov);

                //make list of fresh highlights to swith off those not present after all
                if (!_current_hightlighted_arrows.Contains(fresh_arrow)) {
                    _current_hightlighted_arrows.Add(fresh_arrow);
                }
            }

        }

		
		// Hides the arrows of vanished eggs, and any shown arrow of a live egg that was not
		// refreshed this frame.
		foreach(HintArrows ha in glassMap.Values) {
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
	List<(int target_row, int target_col, int mov)> GetNearTargets(int row, int col) {

		// Finds targets orthogonally adjacent to the egg with no wall between them. Here the egg
		// would land on the target itself, whereas door hints aim for the cell beside a door.
		_near_targets.Clear();

		foreach((int target_row,int target_col) in targets) {

			if (!board.IsMatchableCell(target_row, target_col)) {
				continue;
			}

			if (target_col == col) {
				// Example: with target (5,3), egg (4,3) gives up (row+1) and egg (6,3) gives down.
				// Within a row, col+1 gives right and col-1 gives left.
				if (row == target_row - 1 && Utilities.WallBlocksMovement(board, (row, col), (target_row, target_col)) == false) {

					//test wall
					_near_targets.Add((target_row, target_col, _mov_up));
				}

				else if (row == target_row + 1 && Utilities.WallBlocksMovement(board, (row, col), (target_row, target_col)) == false) {
					_near_targets.Add((target_row, target_col, _mov_down));
				}
			}

			else if (target_row == row) {
				if (col == target_col - 1 && Utilities.WallBlocksMovement(board, (row, col), (target_row, target_col)) == false) {
					_near_targets.Add((target_row, target_col, _mov_right));
				}

				else if (col == target_col + 1 && Utilities.WallBlocksMovement(board, (row, col), (target_row, target_col)) == false) {
					_near_targets.Add((target_row, target_col, _mov_left));
				}
			}
        }


		// A diagonal or distant egg, or an egg already sitting on a target, yields nothing.
		return _near_targets;
	}


	//builds the arrow to go specified near the glass nearby the target
	GameObject Highlight(GameObject glass, int mov) {
		
		// The offsets place the arrow half a unit from the egg on the move's side. A flag that
		// matches none of the four returns null.
		const float X_OFFSET = 0.5f; //to match the shape scale, displace sprites outside padding
        const float Y_OFFSET = 0.5f;

		if (mov == _mov_left) { //in fact shape goes right

			HighlightArrow(glass, glassMap[glass].left, -X_OFFSET,0);

			return glassMap[glass].left;
		}

		if (mov == _mov_right) {
			HighlightArrow(glass, glassMap[glass].right, X_OFFSET,0);

			return glassMap[glass].right;
		}

		if (mov == _mov_up) {
			HighlightArrow(glass, glassMap[glass].up, 0, Y_OFFSET);

			return glassMap[glass].up;
		}

		if (mov == _mov_down) {
			HighlightArrow(glass, glassMap[glass].down,0,-Y_OFFSET);

			return glassMap[glass].down;
		}

        return null;
	}	

	/// <summary>
	/// Follows the egg every frame. Only a hidden arrow is shown at full alpha and given a new
	/// endless blink: a 1 second hold, then a fade lasting dur, repeated.
	/// </summary>
	void HighlightArrow(GameObject glass, GameObject arrow, float xoffset, float yoffset) {

		_offvector.Set(xoffset, yoffset,0);

		arrow.transform.position = glass.transform.position + _offvector;

		if (!arrow.activeSelf) {
			arrow.SetActive(true);

			//get sprite renderer
			SpriteRenderer renderer = arrow.GetComponent<SpriteRenderer>();
			renderer.color = Color.white;

			float dur = 1.0f;

			if(arrow.GetComponent<SessionSequentiable>().exitSequence!=null)
			arrow.GetComponent<SessionSequentiable>().exitSequence.Kill(false);

            // Passing false kills the tweens without completing them, so the fade is not snapped
            // to its end.
            DOTween.Kill(arrow, false);

            Sequence newSequence = DOTween.Sequence();
            newSequence.Append(renderer.DOFade(0f, dur));
            newSequence.PrependInterval(1f);
            newSequence.SetLoops(-1);
            newSequence.Play();

			arrow.GetComponent<SessionSequentiable>().exitSequence = newSequence;
		}
	}

}
