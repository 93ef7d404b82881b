/*
 * Shows one bonus power-up after a delay. Hajimete stores the level and hides every piece;
 * Activate or ActivateRandom then picks an index and starts the reveal coroutine. The index is
 * returned at once, before anything appears, and -1 means the index was out of range and nothing
 * is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BonusPowerUp : MonoBehaviour
{
    public SessionsAudioManager audioManager;

    public ParticleSystem particles;
    public GameObject background;
    public GameObject text;
    public GameObject[] powerups;

    public int level
    {
        get;
        set;
    }

    public void Hajimete(int level)
    {
        this.level = level;
        particles.gameObject.SetActive(false);
        background.SetActive(false);
        text.SetActive(false);

        foreach (GameObject item in powerups)
        {
            item.SetActive(false);
        }
    }

    public int ActivateRandom()
    {
        int powerup = UnityEngine.Random.Range(0, powerups.Length);
        return Activate(powerup);
    }

    public int Activate(int index)
    {
        if (index >= 0 && index < powerups.Length)
        {
            StartCoroutine(ShowPowerUp(index));

            return index;
        }

        return -1;
    }

    /// <summary>
    /// After 2 seconds the particles start. 0.3 seconds later the background resets to unit scale
    /// and shakes, the text and chosen power-up appear, and the bonus sound plays.
    /// </summary>
    IEnumerator ShowPowerUp(int index)
    {
        yield return new WaitForSeconds(2f);

        particles.gameObject.SetActive(true);
        particles.Play();

        yield return new WaitForSeconds(0.3f);

        background.SetActive(true);
        background.transform.localScale = Vector3.one;
        background.transform.DOShakeScale(0.1f, 1f, 10, 90);

        text.SetActive(true);
        powerups[index].SetActive(true);

        audioManager.PlaySoundMisc(SessionsAudioManager.MiscType.GOT_VICTORY_BONUS);
    }
}
