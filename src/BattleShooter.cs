/*
 * A shooter piece on the battle board. Its NeoCharger fills with play and, when full, fires the
 * loaded bullet at the boss through SessionCallbacks.BattleShooterCallback, which then loads the
 * next bullet type. The shooter keeps a health between 0 and 1 that boss attacks lower and
 * power-ups restore. At zero it is killed: its charger stops, it shows its killed look and
 * OnKilledCallback runs, until Resurrect brings it back.
 */
using DG.Tweening;
using UnityEngine;

public class BattleShooter : MonoBehaviour
{
    const int BULLET_TYPES = 3;

    public CallbackInvoker OnKilledCallback;
    public SessionFillBar healthBar;
    public GameObject killedLook;
    /// <summary>
    /// Shows the loaded bullet with bulletSprites, one sprite per bullet type in enum order.
    /// </summary>
    public SpriteRenderer bullet;
    public Sprite[] bulletSprites;

    float health = 1f;
    BattleBullet.BattleBulletType bulletType;
    Sequence seqHit;

    /// <summary>
    /// A pooled shooter comes back alive, with full health.
    /// </summary>
    void OnEnable()
    {
        healthBar.Activate();
        SetHealth(1f);
        killedLook.SetActive(false);
    }

    void SetHealth(float value)
    {
        health = Mathf.Clamp01(value);
        healthBar.SetFill(health);
    }

    public bool IsKilled()
    {
        return health <= 0f;
    }

    /// <summary>
    /// Hits on a killed shooter change nothing, so it is killed only once.
    /// </summary>
    public void Damage(float damage)
    {
        if (IsKilled())
            return;

        SetHealth(health - damage);
        if (IsKilled())
        {
            GetComponent<NeoCharger>().Deactivate();
            killedLook.SetActive(true);
            OnKilledCallback.Invoke();
        }
    }

    public void Recover(float amount)
    {
        SetHealth(health + amount);
    }

    /// <summary>
    /// Full health and an empty, working charger again.
    /// </summary>
    public void Resurrect()
    {
        SetHealth(1f);
        killedLook.SetActive(false);
        NeoCharger charger = GetComponent<NeoCharger>();
        charger.Activate();
        charger.SetCharge(0f);
    }

    /// <summary>
    /// Fills the charger, which fires the loaded bullet at once.
    /// </summary>
    public void Recharge()
    {
        GetComponent<NeoCharger>().SetCharge(1f);
    }

    public BattleBullet.BattleBulletType GetBulletType()
    {
        return bulletType;
    }

    void LoadBullet(BattleBullet.BattleBulletType type)
    {
        bulletType = type;
        bullet.sprite = bulletSprites[(int)type];
    }

    public void ActivateRandom()
    {
        LoadBullet((BattleBullet.BattleBulletType)Random.Range(0, BULLET_TYPES));
    }

    /// <summary>
    /// Types follow each other in turn: TYPE_3 is followed by TYPE_1.
    /// </summary>
    public void ActivateNextBullet()
    {
        LoadBullet((BattleBullet.BattleBulletType)(((int)bulletType + 1) % BULLET_TYPES));
    }

    /// <summary>
    /// Effect and sound of a hit, and a short shake of the piece; a hit during the shake does not
    /// restart it, and the piece's own scale is put back when it ends.
    /// </summary>
    public void SimpleHitSFX()
    {
        SessionBoard board = GetComponentInParent<SessionBoard>();
        board.sfx1.PlayRandomOffset(SFX1.Types.BATTLE_HIT_PLAYER, gameObject, 0.5f);
        board.sound.PlaySoundPlayerWasHit();

        if (seqHit == null)
        {
            Vector3 scale = transform.localScale;
            seqHit = DOTween.Sequence();
            seqHit.Append(transform.DOShakeScale(0.5f, 0.2f, 10, 90, true));
            seqHit.OnKill(() =>
            {
                transform.localScale = scale;
                seqHit = null;
            });
            seqHit.Play();
        }
    }
}
