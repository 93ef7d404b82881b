/*
 * Keeps a TutorialBox on this object open only while the player has made no move and column 4 and
 * row 3 each hold exactly one chargeable. In the first frame where either condition fails, the box
 * is deactivated once and checking stops until the object is enabled again.
 */
using UnityEngine;

public class ShadowDestroyerFirstTutorial : MonoBehaviour
{
    public Oracle shapesManager;
    private bool activated;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    void OnEnable()
    {
        activated = true;
    }
    
    // Update is called once per frame
    void Update()
    {
        if (!activated)
        {
            return;
        }

        if (shapesManager.board.swapper.swapCount > 0)
        {
            this.GetComponent<TutorialBox>().Deactivate();
            activated = false;
            return;
        }
        
        if (shapesManager.board.GetChargablesCountInColumn(4) == 1 &&
            shapesManager.board.GetChargablesCountInRow(3) == 1)
        {
            return;
        }

        this.GetComponent<TutorialBox>().Deactivate();
        activated = false;
    }
}
