/*
 * Drives a battle power-up on a board cell: it shows one of three sprites in shapes, indexed by
 * PIB_BATTLE, together with highlight particles, and can step to the next form. When triggered,
 * PIBAction applies the current form to the board's battle shooters and then removes the power-up
 * from its own cell. DeactivateAll runs before any form is shown, so only one sprite is active and
 * GetActiveObject can find it. Hover hints are attached per form by InitializeHints and shown or
 * hidden for the current form only.
 */
using UnityEngine;

public class PowerUpBasicBattle : MonoBehaviour
{
    public GameObject HLParticles;

    public enum PIB_BATTLE
    {
        CHARGE_ALL_SHOOTERS = 0,
        HEAL_ALL_SHOOTERS,
        RESURRECT_RANDOM_SHOOTER,
        LAST
    };

    public GameObject[] shapes;
    PIB_BATTLE pib;

    public void Activate(PIB_BATTLE pib)
    {
        DeactivateAll();
        this.pib = pib;
        // shapes needs one entry per form in enum order, because the form value is used directly
        // as the index.
        GameObject blast = shapes[(int)pib];
        blast.SetActive(true);
        blast.GetComponent<SpriteRenderer>().color = Color.white;

        HLParticles.SetActive(true);
        HLParticles.GetComponent<ParticleSystem>().Play();
    }

    public void PIBAction(SessionBoard board)
    {
        // The crate effect plays at the power-up itself for every form, before the per-form
        // effects.
        board.sfx1.Play(SFX1.Types.CRATE, gameObject);

        switch (pib)
        {
            case PIB_BATTLE.HEAL_ALL_SHOOTERS:
                // Row and column are read before the shooters are touched and are used afterwards
                // to remove this power-up from its cell.
                int rowTarget1 = GetComponent<Shape>().Row;
                int columnTarget1 = GetComponent<Shape>().Column;

                foreach (GameObject go in board.GetAllShapes(ShapeType.BattleShooter))
                {
                    BattleShooter battleShooter = go.GetComponent<BattleShooter>();
                    if (!battleShooter.IsKilled())
                    {
                        board.sfx1.Play(SFX1.Types.BATTLE_SHOOTER_HEAL, go);
                        board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.BATTLE_SHOOTER_HEAL);
                        // Each living shooter gets Recover(0.1f); killed shooters are skipped.
                        battleShooter.Recover(0.1f);
                    }
                }

                board.candyOut.RemovePowerUp(board[rowTarget1, columnTarget1]);
                HLParticles.SetActive(false);
                break;

            case PIB_BATTLE.RESURRECT_RANDOM_SHOOTER:
                int rowTarget2 = GetComponent<Shape>().Row;
                int columnTarget2 = GetComponent<Shape>().Column;

                // Shuffling makes the first killed shooter met a random one, and the break means
                // at most one is resurrected; if none is killed, nothing is revived but the
                // power-up is still removed.
                foreach (GameObject go in board.GetAllShapes(ShapeType.BattleShooter).Shuffle())
                {
                    BattleShooter battleShooter = go.GetComponent<BattleShooter>();
                    if (battleShooter.IsKilled())
                    {
                        board.sfx1.Play(SFX1.Types.BATTLE_SHOOTER_RESURRECT, go);
                        board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.BATTLE_SHOOTER_RESURRECT);
                        battleShooter.Resurrect();
                        break;
                    }
                }

                board.candyOut.RemovePowerUp(board[rowTarget2, columnTarget2]);
                HLParticles.SetActive(false);
                break;

            case PIB_BATTLE.CHARGE_ALL_SHOOTERS:
                int rowTarget3 = GetComponent<Shape>().Row;
                int columnTarget3 = GetComponent<Shape>().Column;
                
                foreach (GameObject go in board.GetAllShapes(ShapeType.BattleShooter).Shuffle())
                {
                    BattleShooter battleShooter = go.GetComponent<BattleShooter>();
                    if (!battleShooter.IsKilled())
                    {
                        board.sfx1.Play(SFX1.Types.BATTLE_SHOOTER_CHARGE, go);
                        board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.BATTLE_SHOOTER_CHARGE);
                        battleShooter.Recharge();
                    }
                }

                board.candyOut.RemovePowerUp(board[rowTarget3, columnTarget3]);
                HLParticles.SetActive(false);
                break;
        }
    }

    public void PIBChange()
    {
        // DeactivateAll runs while pib still holds the old form, so it hides the old form's hint.
        DeactivateAll();

        int ipib = (int)pib;
        ipib++;
        // Cycles CHARGE_ALL_SHOOTERS, HEAL_ALL_SHOOTERS, RESURRECT_RANDOM_SHOOTER, then back to
        // CHARGE_ALL_SHOOTERS.
        if (ipib >= (int)PIB_BATTLE.LAST)
            ipib = (int)PIB_BATTLE.CHARGE_ALL_SHOOTERS;

        pib = (PIB_BATTLE)ipib;
        GameObject blast = shapes[ipib];
        blast.SetActive(true);
        blast.GetComponent<SpriteRenderer>().color = Color.white;
        HLParticles.SetActive(true);
    }

    public void DeactivateAll()
    {
        foreach (GameObject shape in shapes)
        {
            shape.SetActive(false);
        }
        HLParticles.SetActive(false);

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
        // Pairs shapes[i] with hintMessages[i] up to the shorter array; null messages and shapes
        // without HintHover are left as they are.
        for (int i = 0, e = shapes.Length; i < e && i < hintMessages.Length; ++i)
        {
            GameObject s = shapes[i];
            if (s.GetComponent<HintHover>() != null && hintMessages[i] != null)
                s.GetComponent<HintHover>().HintMessage = hintMessages[i];
        }
    }

    public void ShowHint()
    {
        // A form with no sprite entry, a null sprite or a sprite without HintHover makes the call
        // do nothing.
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
        // Same guards as ShowHint.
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
}
