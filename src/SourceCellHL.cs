/*
 * Each frame, puts the hover object over the background of the source cell selected in
 * shapesManager, copying that background's position and scale. It hides the hover when there is no
 * source cell or the manager is IDLE.
 */
using UnityEngine;

public class SourceCellHL : MonoBehaviour
{
    public Oracle shapesManager;
    [SerializeField] private GameObject hover;
    void Start()
    {
        hover.SetActive(false);
    }

    void Update()
    {
        GameObject sourceCell = shapesManager.board.swapper.GetSourceCell();
        if (sourceCell == null || shapesManager.board.swapper.GetState() == GameState.IDLE)
        {
            // The activeSelf checks avoid calling SetActive every frame when nothing has changed.
            if (hover.activeSelf)
            {
                hover.SetActive(false);
            }

            return;
        }
        
        if (!hover.activeSelf)
        {
            hover.SetActive(true);
        }
        
        int row = sourceCell.GetComponent<Shape>().Row;
        int col = sourceCell.GetComponent<Shape>().Column;
        GameObject bgObj = shapesManager.board.GetBackground(row, col);

        hover.transform.position = bgObj.transform.position;
        hover.transform.localScale = bgObj.transform.localScale;
    }
}
