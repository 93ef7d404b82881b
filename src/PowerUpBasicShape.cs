/*
 * Drives a basic power-up on a board cell that can be a cross bomb, 3x3 bomb, single-cell
 * destroyer or free swapper, with one sprite in shapes per form. Activate sets the form and starts
 * the auto-morph timer; Update then steps the form on that timer while the cell is not hovered, if
 * the profile enables morphing. PIBAction stops morphing and hands the current form to the board's
 * PowerUps, which either fires at this cell at once or arms the cursor for a later click.
 */
using UnityEngine;

public class PowerUpBasicShape : MonoBehaviour
{
    public enum PIB_BASIC
    {
        BOMB_CROSS = 0,
        BOMB_3x3,
        SINGLE_DESTROYER,
        SKULL_FREE,
        LAST
    };

    public GameObject[] shapes;
    PIB_BASIC pib;

    /// <summary>
    /// Set by Activate; Update only reads it once Activate has set morphAllowed, so it is present
    /// by then.
    /// </summary>
    SessionBoard board;

    public void Activate(SessionBoard board, PIB_BASIC pib)
    {
        this.board = board;
        DeactivateAll();
        this.pib = pib;
        GameObject blast = shapes[(int)pib];
        blast.SetActive(true);
        blast.GetComponent<SpriteRenderer>().color = Color.white;

        autoMorphTime = 0f;
        morphAllowed = true;
    }

    public void PIBAction(SessionBoard board)
    {
        morphAllowed = false;
        switch (pib)
        {
            case PIB_BASIC.BOMB_CROSS:
                int rowTarget1 = GetComponent<Shape>().Row;
                int columnTarget1 = GetComponent<Shape>().Column;
                GameObject target1 = board[rowTarget1, columnTarget1];
                // The blast is centred on this power-up's own cell, then the power-up is removed
                // from it.
                board.powerUps.ActivateImmediate(PowerUps.Power.DESTROYER_CROSS, target1);
                board.candyOut.RemovePowerUp(target1);
                break;

            case PIB_BASIC.BOMB_3x3:
                int rowTarget4 = GetComponent<Shape>().Row;
                int columnTarget4 = GetComponent<Shape>().Column;
                GameObject target4 = board[rowTarget4, columnTarget4];
                board.powerUps.ActivateImmediate(PowerUps.Power.DESTROYER_3X3, target4);
                board.candyOut.RemovePowerUp(target4);
                break;

            case PIB_BASIC.SINGLE_DESTROYER:
                int rowTarget2 = GetComponent<Shape>().Row;
                int columnTarget2 = GetComponent<Shape>().Column;
                // Arms the cursor mode instead of destroying anything: the player then picks a
                // target with a left click handled in PowerUps.Update, while this power-up is
                // removed straight away.
                board.powerUps.ActivateNonImmediate(PowerUps.Power.DESTROYER_SINGLE_CELL);
                board.candyOut.RemovePowerUp(board[rowTarget2, columnTarget2]);
                break;

            case PIB_BASIC.SKULL_FREE:
                int rowTarget3 = GetComponent<Shape>().Row;
                int columnTarget3 = GetComponent<Shape>().Column;
                GameObject target3 = board[rowTarget3, columnTarget3];
                // No RemovePowerUp here: ActivateImmediate for the free swapper removes this
                // power-up silently itself and puts a fixed free-swapper piece in its place.
                board.powerUps.ActivateImmediate(PowerUps.Power.FREE_SWAPPER_SINGLE_USE, target3);
                break;
        }
    }

    public void PIBChange()
    {
        DeactivateAll();

        int ipib = (int)pib;
        ipib++;
        // Wraps when the next value reaches SKULL_FREE, so morphing cycles BOMB_CROSS, BOMB_3x3,
        // SINGLE_DESTROYER and back; one started as SKULL_FREE moves to BOMB_CROSS.
        if (ipib >= (int)PIB_BASIC.SKULL_FREE)
            ipib = (int)PIB_BASIC.BOMB_CROSS;

        pib = (PIB_BASIC)ipib;
        GameObject blast = shapes[ipib];
        blast.SetActive(true);
        blast.GetComponent<SpriteRenderer>().color = Color.white;
    }

    public void DeactivateAll()
    {
        foreach (GameObject shape in shapes)
        {
            shape.SetActive(false);
        }

        HideHint();
    }

    public GameObject GetActiveObject()
    {
        foreach (GameObject shape in shapes)
        {
            if (shape.activeSelf)
                return shape;
        }

        return null;
    }

    public void InitializeHints(GameObject[] hintMessages)
    {
        for (int i = 0, e = shapes.Length; i < e && i < hintMessages.Length; ++i)
        {
            GameObject s = shapes[i];
            if (s.GetComponent<HintHover>() != null && hintMessages[i] != null)
                s.GetComponent<HintHover>().HintMessage = hintMessages[i];
        }
    }

    public void ShowHint()
    {
        // With an active profile that turns hover hints off nothing is shown; with no profile
        // hints still show.
        if (SessionPlayerProfile.active != null ? !SessionPlayerProfile.active.m3Config.powerupsHoverHints : false)
            return;

        if ((int)pib >= shapes.Length)
            return;

        var s = shapes[(int)pib];
        if (s == null)
            return;

        var hintHover = s.GetComponent<HintHover>();
        if (hintHover == null)
            return;

        hintHover.ShowHint();
    }

    public void HideHint()
    {
        if (SessionPlayerProfile.active != null ? !SessionPlayerProfile.active.m3Config.powerupsHoverHints : false)
            return;

        if ((int)pib >= shapes.Length)
            return;

        var s = shapes[(int)pib];
        if (s == null)
            return;

        var hintHover = s.GetComponent<HintHover>();
        if (hintHover == null)
            return;

        hintHover.HideHint();
    }

    private bool IsCurrentlyHovered()
    {
        int rowTarget = GetComponent<Shape>().Row;
        int columnTarget = GetComponent<Shape>().Column;
        return board.cellHover.IsHovering(rowTarget, columnTarget);
    }

    // auto-morph logic

    float autoMorphTime;
    bool morphAllowed;

    void Update()
    {
        // Morphing needs morphPowerUps equal to exactly 1 in the active profile; with no profile
        // it never happens.
        if (morphAllowed && SessionPlayerProfile.active != null && SessionPlayerProfile.active.m3Config.morphPowerUps == 1)
        {
            // The timer advances only while the cell is not hovered and hovering does not reset
            // it, so hovering pauses it. Example: with morphSpeed 2, a power-up left alone changes
            // form on the first frame after more than 2 seconds have built up, and the timer
            // restarts at 0.
            if (!IsCurrentlyHovered())
            {
                autoMorphTime += Time.deltaTime;
                bool goingToMorph = autoMorphTime > (SessionPlayerProfile.active.m3Config.morphSpeed * 1f);
                if (goingToMorph)
                {
                    PIBChange();
                    autoMorphTime = 0f;
                }
            }
        }
    }
}
