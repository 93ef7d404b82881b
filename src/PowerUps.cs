/*
 * Holds the single armed power-up and applies power-ups to the board. ActivateNonImmediate arms a
 * power and turns on the mouse highlight; Update then waits for a left click on a board cell to
 * fire it through ActivateImmediate, or a right click to disarm it and refund its top-bar button.
 * Board power-ups also call ActivateImmediate directly. Each destroying power builds a target list
 * for the board's analyzer, while the free swapper replaces the cell with a free-swapper piece.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PowerUps : MonoBehaviour
{
	public enum Power
	{
		NONE,
		DESTROYER_SINGLE_CELL_PERSISTENT,
		DESTROYER_SINGLE_CELL,
		DESTROYER_CROSS,
		DESTROYER_3X3,
		FREE_SWAPPER_SINGLE_USE,
	}

	public SessionBoard board;
	public SessionMouseHL mouseHL;

	// effect
	public GameObject DetonatorHeatwavePrefab;

	public void BuildLayout()
	{
		Cancel();
	}

	/// <summary>
	/// NONE means nothing is armed; Update returns at once in that state.
	/// </summary>
	private Power activePower = Power.NONE;

	public void Cancel()
	{
		activePower = Power.NONE;
		CancelHL();
	}

	private void CancelHL()
	{
		mouseHL.Deactivate();
		mouseHL.gameObject.SetActive(false);
	}

	public void Rollback()
	{
		Cancel();
	}

	public void Consume()
	{
	}

	public void ActivateNonImmediate(Power power)
	{
		Debug.Log("Power-Up Activated Non-Immediate: " + power);
		activePower = power;
		mouseHL.Activate(power);
		mouseHL.gameObject.SetActive(true);
	}


	private List<GameObject> destructionTargetsList = new List<GameObject>();
	private IEnumerable<GameObject> DestructionTargets;

	public void ActivateImmediate(Power power, GameObject target)
	{
		switch (power)
		{
			case Power.DESTROYER_CROSS:
				// The row and the column both contain the target cell; Distinct keeps it in the
				// list once.
				DestructionTargets = board.GetEntireRowWithChargers(target).Union(board.GetEntireColumnWithChargers(target)).Distinct();

				board.sfx1.Play(SFX1.Types.BIG_EXPLOSION_2, target);
				board.sound.PlaySoundExplosion();
				Instantiate(DetonatorHeatwavePrefab, target.transform.position, Quaternion.identity);
				break;

			case Power.DESTROYER_3X3:
				DestructionTargets = board.GetSquare3x3WithChargers(target);

				board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.DYNAMITE_EXPLOSION);
				break;

			case Power.DESTROYER_SINGLE_CELL_PERSISTENT:
			case Power.DESTROYER_SINGLE_CELL:
				DestructionTargets = new List<GameObject>() { target };
				board.sfx1.Play(SFX1.Types.SINGLE_HIT, target);
				board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.SINGLE_EXPLOSION);
				break;

			case Power.FREE_SWAPPER_SINGLE_USE:
				// The free swapper destroys nothing, so the analyzer step below is skipped.
				DestructionTargets = null;
				int rowNew = target.GetComponent<Shape>().Row;
				int columnNew = target.GetComponent<Shape>().Column;
				board.candyOut.RemovePowerUpSilent(target);
				var go = board.CreateExtra(rowNew, columnNew, ShapeType.FreeSwapperSingleUse);
				// The new piece is marked fixed and selected in the swapper after any earlier
				// selection is cleared.
				board.SetFixed(rowNew, columnNew, true);

				board.swapper.CancelSelection();
				board.swapper.SelectFreeSwapper(rowNew, columnNew);
				break;

			default:
				DestructionTargets = null;
				break;
		}

		if (DestructionTargets != null)
		{
			board.analyzer.DestroyedByPowerUp(DestructionTargets);
		}
	}

	public bool IsActivated()
	{
		return activePower != Power.NONE;
	}

	public bool IsActivated(Power power)
	{
		return activePower == power;
	}

	public bool IsValidForPowerUpDestruction(int row, int column)
	{
		return board.IsMatchableCell(row, column) && board.IsTraspasable(row, column) && !board.IsFreeCell(row, column) &&
			!board.IsChargable(row, column) && !board.IsAnyKey(row, column) && !board.IsGoldenEgg(row, column) && !board.IsRoyalTurnip(row, column) && !board.IsLeaf(row, column) && !board.IsForbidden(row, column);
	}

	private bool IsMouseButtonDown(int button)
	{
		// Clicks over UI elements are ignored, so pressing a top-bar button does not also hit a
		// board cell.
		return Input.GetMouseButtonDown(button) && !Utilities.IsPointerOverUIObject();
	}

	/// <summary>
	/// Inverse of PowerDashboard.Convert2PowerUp; powers with no button give -1 and are not
	/// refunded on a right click.
	/// </summary>
	private int ConvertToDashboardPower(Power power)
	{
		switch (power)
		{
			case Power.DESTROYER_CROSS:
				return 0;
			case Power.DESTROYER_3X3:
				return 1;
			case Power.DESTROYER_SINGLE_CELL:
				return 2;
			case Power.FREE_SWAPPER_SINGLE_USE:
				return 3;
		}
		return -1;
	}

	void Update()
	{
		if (!IsActivated()) return;

		{
			if (IsMouseButtonDown(1))
			{
				int p = ConvertToDashboardPower(activePower);

				board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.CANCEL_ACTION);
				Rollback();
				if (p > -1)
				{
					// The refund goes to the armed power's button and is saved to the profile
					// under the same index.
					PowerUpInDashboard button = board.powerUpsDashboard.powerUpButtons[p].GetComponent<PowerUpInDashboard>();
					button.count++;
					if (SessionPlayerProfile.active != null)
					{
						SessionPlayerProfile.active.SetPowerUpDashboard(p, button.count);
					}
				}
				return;
			}

			Vector2 screenMousePos = Input.mousePosition;
			Vector2 worldMousePos = Camera.main.ScreenToWorldPoint(screenMousePos);
			// A zero-direction cast returns every collider under the mouse point.
			RaycastHit2D[] hits = Physics2D.RaycastAll(worldMousePos, Vector2.zero);

			foreach (RaycastHit2D hit in hits)
			{
				if (!hit.collider)
					continue;
				if (!hit.collider.gameObject)
					continue;
				if (!hit.collider.gameObject.GetComponent<Shape>())
					continue;

				int hitRow;
				int hitColumn;
				{
					int row = hit.collider.gameObject.GetComponent<Shape>().Row;
					int column = hit.collider.gameObject.GetComponent<Shape>().Column;
					hitRow = row;
					hitColumn = column;
				}

				// Only the first hit carrying a Shape is used, since every path leaves the loop
				// after it. Invalid cells that are free or fallable block the click; invalid cells
				// that are neither still go on to fire.
				if (!IsValidForPowerUpDestruction(hitRow, hitColumn) && (board.IsFreeCell(hitRow, hitColumn) || board.IsFallable(hitRow, hitColumn)))
				{
					break;
				}

				if (IsMouseButtonDown(0))
				{
					ActivateImmediate(activePower, hit.collider.gameObject);

					// The persistent destroyer stays armed after firing, so more cells can be hit
					// until a right click disarms it.
					if (activePower == Power.DESTROYER_SINGLE_CELL_PERSISTENT)
					{
						break;
					}

					Consume();
					Cancel();

					return;
				}

				break;
			}
		}
	}
}
