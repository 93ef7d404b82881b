/*
 * Places power-ups on the board: CreatePowerUp takes an object from the pool whose index matches
 * the PIB value, puts it on the requested cell and starts it in its first form with its hints.
 * BuildLayout hides every hint object.
 */
using UnityEngine;

public class PowerUpsInBoard : MonoBehaviour
{
	public SessionBoard board;
    public SuperPool[] Pools;
	public GameObject[] basicHints;
	public GameObject[] battleHints;

    public enum PIB
    {
		BASIC,
		BATTLE,
    };

	public void BuildLayout()
	{
		foreach (GameObject hint in basicHints)
		{
			hint.SetActive(false);
		}
		foreach (GameObject hint in battleHints)
		{
			hint.SetActive(false);
		}
		ReturnAllPowerUps();
	}

	private void ReturnAllPowerUps()
	{
	}

	public GameObject CreatePowerUp(PIB pib, int row, int col)
	{
		int ipib = (int)pib;

		GameObject instance = Pools[ipib].GetObject();

		// The component is added only when absent, so objects reused from the pool do not collect
		// duplicates.
		if (instance.GetComponent<ShapeReturnedToPool>() == null)
		{
			instance.AddComponent<ShapeReturnedToPool>();
		}
		instance.transform.SetParent(Pools[ipib].gameObject.transform);
		instance.transform.position = board.GetBackground(row, col).transform.position;
		instance.transform.localScale = board.GetCellScale();
		instance.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = SortingOrders.POWER_UP_ON_BOARD;
		instance.GetComponent<Shape>().Assign(row, col);

		// Marked fixed on its cell; basic ones start as a cross bomb and battle ones as
		// charge-all.
		instance.GetComponent<Shape>().IsFixed = true;

		switch (pib)
		{
			case PIB.BASIC:
			instance.GetComponent<PowerUpBasicShape>().Activate(board, PowerUpBasicShape.PIB_BASIC.BOMB_CROSS);
				instance.GetComponent<PowerUpBasicShape>().InitializeHints(basicHints);
			break;

			case PIB.BATTLE:
			instance.GetComponent<PowerUpBasicBattle>().Activate(PowerUpBasicBattle.PIB_BATTLE.CHARGE_ALL_SHOOTERS);
				instance.GetComponent<PowerUpBasicBattle>().InitializeHints(battleHints);
			break;
		}

		return instance;
	}
}
