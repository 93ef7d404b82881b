/*
 * Plays a rival's attack in the old battle: a projectile flies from the attacker's icon to the
 * target's icon in speed seconds, and a defeat explosion can burst on the target. Restart hides
 * both.
 */
using DG.Tweening;
using UnityEngine;

public class RivalAttackSFX : MonoBehaviour
{
    /// <summary>
    /// Flight time in seconds; BattleManager waits this long before the hit lands.
    /// </summary>
    public float speed = 1f;
    public GameObject projectile;
    public Transform source;
    public Transform target;
    public GameObject defeatExplosion;

    public void Fire()
    {
        projectile.transform.DOKill();
        projectile.transform.position = source.position;
        projectile.SetActive(true);
        projectile.transform.DOMove(target.position, speed).OnComplete(() => projectile.SetActive(false));
    }

    public void ExplodeDefeat()
    {
        defeatExplosion.transform.position = target.position;
        defeatExplosion.SetActive(true);
    }

    public void Restart()
    {
        projectile.transform.DOKill();
        projectile.SetActive(false);
        defeatExplosion.SetActive(false);
    }
}
