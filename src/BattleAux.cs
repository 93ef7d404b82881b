/*
 * Drives a helper character beside the board on boss levels. It is shown only when the layout
 * names a boss. It charges an action bar from each turn's matches, and when the bar is full it
 * throws a smelly fish or a boss bomb onto a random regular cell. BuildLayout chooses between
 * Activate and Deactivate, and after that CountTurn is expected once per turn, which calls
 * DoAction. Each successful throw resets the charge, plays the attack effect and shows a speech
 * bubble whose line depends on how many throws came before and on boss and player health.
 */
using DG.Tweening;
using UnityEngine;
using Effekseer;
using TMPro;
using UnityEngine.UI;

public class BattleAux : MonoBehaviour
{
    /// <summary>
    /// Chooses which projectile DoAction fires; the two branches differ only in shape type, launch
    /// call and dialogue keys.
    /// </summary>
    public enum OnChargedAction { THROW_FISH = 0, THROW_BOMB = 1 };

    public int index;
    public SessionBoard board;
    public GameObject avatar;
    public GameObject bg;
    public GameObject nameImage;
    public EffekseerEmitter attackSFX;

    public GameObject dialogBubble;
    public TMP_Text dialogText;

    public SessionFillBar actionBar;
    public OnChargedAction onChargedAction;


    /// <summary>
    /// Current fill of the action bar, kept between 0 and 1 and copied into actionBar after every
    /// change.
    /// </summary>
    private float actionCharge;
    /// <summary>
    /// Charge added per squared match count; set in Activate from the profile rate for this index,
    /// scaled by 0.001.
    /// </summary>
    private float actionDelta;

    /// <summary>
    /// Number of throws since Activate; zero selects the introductory line in ShowTalk.
    /// </summary>
    private int attackCount;

    public SessionBoss.Type currentBossType { get; set; } = SessionBoss.Type.NONE;

    public void BuildLayout()
    {
        // The layout's boss type decides visibility, and NONE hides the helper.
        currentBossType = board.layout.boss;

        // Only indices 0 and 1 can be shown; any other index is deactivated even on a boss level.
        bool barBrawlerNextTo = index < 2;
        if (!barBrawlerNextTo)
        {
            if (index == 0) barBrawlerNextTo = true;
        }

        if (currentBossType == SessionBoss.Type.NONE || !barBrawlerNextTo)
        {
            Deactivate();
        }
        else
        {
            Activate();
        }
    }

    private void Position()
    {
        // Index 0 sits higher than index 1 on the left edge, and a few specific levels move the
        // helper further right.
        float x = -8.25f;
        float y = 0;
        if (index == 0)
        {
            y = 0.96f;
        }
        else
        {
            y = -2.69f;
        }
        if (board.analyzer.oracle.GetLevel() == 10)
        {
            x = -7.75f;
        }
        else if (board.analyzer.oracle.GetLevel() == 21)
        {
            x = -7f;
        }
        else if (board.analyzer.oracle.GetLevel() == 35)
        {
            x = -6f;
        }
        else if (board.analyzer.oracle.GetLevel() == 61)
        {
            x = -6f;
        }

        gameObject.transform.position = new Vector3(x, y, 0);
    }

    public void Activate()
    {
        Position();

        avatar.SetActive(true);
        bg.SetActive(true);
        nameImage.SetActive(true);

        HideTalk();

        actionCharge = 0;

        // On the first battle level the bar starts at 0.8, so the first throw needs only a little
        // charging.
        if (board.analyzer.oracle.GetLevel() == OracleData.FIRST_BATTLE_LEVEL)
        {
            actionCharge = 0.8f;
        }

        // Without an active profile the default rate is used, so the helper still charges.
        actionDelta = SessionPlayerProfile.active != null ?
            SessionPlayerProfile.active.battleAuxRate[index] * 0.001f :
                SessionPlayerProfile.PlayerProfile.DEFAULT_BATTLE_AUX_RATE * 0.001f;

        actionBar.SetFill(actionCharge);
        actionBar.Activate();
        actionBar.gameObject.SetActive(true);

        // Index 0 charges twice as fast as its profile rate.
        if (index == 0)
        {
            actionDelta *= 2;
        }

        attackCount = 0;
    }

    public void Deactivate()
    {
        avatar.SetActive(false);
        bg.SetActive(false);
        nameImage.SetActive(false);

        actionBar.Deactivate();
        
        actionBar.gameObject.SetActive(false);
        attackSFX.Stop();

        HideTalk();
    }

    public bool IsActivated()
    {
        return avatar.gameObject.activeSelf;
    }

    public void CountTurn(int matchesCount)
    {
        // Holding Left Alt uses a rate of 1, so any turn with at least one match fills the bar at
        // once.
        float chargeRate = (Input.GetKey(KeyCode.LeftAlt)) ? 1f : actionDelta;
        // Charge grows with the square of the match count. At a rate of 0.04, three matches add
        // 0.04 × 9 = 0.36, and the sum is clamped to 1.
        actionCharge = Mathf.Clamp01(actionCharge + chargeRate * matchesCount * matchesCount);

        actionBar.SetFill(actionCharge);

        if (actionBar.IsMax())
        {
            DoAction();
        }
        else if (onChargedAction == OnChargedAction.THROW_BOMB)
        {
            if (board.GetShapeCount(ShapeType.BossBomb) == 0)
            {
                Debug.Log("As we have no bomb on board, forcefully throw one");
                DoAction();
            }
        }
    }

    public void DoAction()
    {
        Debug.Log(string.Format("Action {0}. Index {1}.", onChargedAction, index));
        switch (onChargedAction)
        {
            case OnChargedAction.THROW_FISH:
            {
                // At seven or more fish nothing is thrown and the charge is kept, so a full bar
                // tries again on the next CountTurn.
                if (board.GetShapeCount(ShapeType.SmellyFish) >= 7)
                {
                    HideTalk();
                    return;
                }

                GameObject target = board.GetRandomRegularShapeTarget();
                // With no regular cell to target, the charge and attack count stay unchanged.
                if (target != null)
                {
                    GameObject targetBg = board.GetBackground(target.GetComponent<Shape>().Row, target.GetComponent<Shape>().Column);
                    board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.FAIRY_ATTACK);
                    board.candyOut.FireBattleEnemyFishAttack(avatar.gameObject, targetBg);

                    actionCharge = 0;
                    actionBar.SetFill(actionCharge);

                    DoAttackSFX();
                    ShowTalk(onChargedAction);

                    attackCount++;
                }

                break;
            }
            case OnChargedAction.THROW_BOMB:
            {
                if (board.GetShapeCount(ShapeType.BossBomb) >= 7)
                {
                    HideTalk();
                    return;
                }

                GameObject target = board.GetRandomRegularShapeTarget();
                if (target != null)
                {
                    GameObject targetBg = board.GetBackground(target.GetComponent<Shape>().Row, target.GetComponent<Shape>().Column);
                    board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.FAIRY_ATTACK);
                    board.candyOut.FireBattleEnemyBombAttack(avatar.gameObject, targetBg);

                    actionCharge = 0;
                    actionBar.SetFill(actionCharge);

                    DoAttackSFX();
                    ShowTalk(onChargedAction);

                    attackCount++;
                }
                    
                break;
            }
        }
    }

    private void DoAttackSFX()
    {
        if (attackSFX != null)
        {
            attackSFX.Play();
        }

    }

    private void ShowTalk(string text, bool autoHide = true)
    {
        dialogText.text = text;
        dialogBubble.SetActive(true);
        dialogText.gameObject.SetActive(true);

        // Snapping alpha to 0 before the 0.3 s fade makes the text fade in even if it was already
        // visible; the bubble image gets the same treatment.
        dialogText.DOKill();
        dialogText.DOFade(0, 0);
        dialogText.DOFade(1, 0.3f);

        Image img = dialogBubble.GetComponent<Image>();
        img.DOKill();
        img.DOFade(0, 0);
        img.DOFade(1, 0.3f);


        // Auto-hide fades the text and bubble out after 8 seconds but leaves both objects active;
        // only HideTalk deactivates them.
        if (autoHide)
        {
            dialogText.DOFade(0, 0.3f).SetDelay(8f);
            img.DOFade(0, 0.3f).SetDelay(8f);
        }
    }

    /// <summary>
    /// Defeat lines pass autoHide false, so they stay on screen.
    /// </summary>
    public void ShowDefeatTalk()
    {
        switch (onChargedAction)
        {
            case OnChargedAction.THROW_FISH:
                {
                    ShowTalk(MiscStrings.Get("battle-fish-7"), false);
                    break;
                }
            case OnChargedAction.THROW_BOMB:
                {
                    ShowTalk(MiscStrings.Get("battle-bomb-7"), false);
                    break;
                }
        }
    }

    /// <summary>
    /// Picks the line after a throw. The first throw always speaks, and later throws speak only
    /// when Random.value exceeds 0.7. When a later throw speaks, a boss-near-defeat line comes
    /// first, then a player-near-defeat line, then one of three random lines.
    /// </summary>
    private void ShowTalk(OnChargedAction action)
    {
        switch (action)
        {
            case OnChargedAction.THROW_FISH:
            {
                if (attackCount == 0)
                {
                    ShowTalk(MiscStrings.Get("battle-fish-1"));
                }
                else if (Random.value > 0.7f)
                {
                    if (board.boss.IsAlmostDefeated())
                    {
                        ShowTalk(MiscStrings.Get("battle-fish-2"));
                    }
                    else if (board.player.IsAlmostDefeated())
                    {
                        ShowTalk(MiscStrings.Get("battle-fish-3"));
                    }
                    else
                    {
                        // Random.Range with int bounds excludes 3, giving 0, 1 or 2.
                        switch (Random.Range(0, 3))
                        {
                            case 0: ShowTalk(MiscStrings.Get("battle-fish-4")); break;
                            case 1: ShowTalk(MiscStrings.Get("battle-fish-5")); break;
                            case 2: ShowTalk(MiscStrings.Get("battle-fish-6")); break;
                        }
                    }

                }

                break;
            }
            case OnChargedAction.THROW_BOMB:
            {
                if (attackCount == 0)
                {
                    ShowTalk(MiscStrings.Get("battle-bomb-1"));
                }
                else if (Random.value > 0.7f)
                {
                    if (board.boss.IsAlmostDefeated())
                    {
                        ShowTalk(MiscStrings.Get("battle-bomb-2"));
                    }
                    else if (board.player.IsAlmostDefeated())
                    {
                        ShowTalk(MiscStrings.Get("battle-bomb-3"));
                    }
                    else
                    {
                        switch (Random.Range(0, 3))
                        {
                            case 0: ShowTalk(MiscStrings.Get("battle-bomb-4")); break;
                            case 1: ShowTalk(MiscStrings.Get("battle-bomb-5")); break;
                            case 2: ShowTalk(MiscStrings.Get("battle-bomb-6")); break;
                        }
                    }
                }

                break;
            }
        }
    }

    private void HideTalk()
    {
        dialogBubble.SetActive(false);
        dialogText.gameObject.SetActive(false);
    }
}
