/*
 * Pops a tutorial tip box in and out with DOTween. Activate places the box at a point and slides
 * it up by a vertical displacement over half a second; if it is already showing, it is moved
 * straight to the raised spot without animating. The deactivate methods either slide it down 3
 * units before disabling it or disable it at once. All of them set DeactivatedOnce, which
 * TutorialManager reads to know that a tip was dismissed.
 */
using DG.Tweening;
using UnityEngine;

public class TutorialBox : MonoBehaviour
{
    /// <summary>
    /// Shared default rise for every box; TutorialManager also uses it to offset its bottom-left
    /// placement.
    /// </summary>
    public static float ActivateVerticalDisplacement = 5.0f;
    public bool DeactivatedOnce { get; set; }
    public bool IsActivated()
    {
        return gameObject.activeSelf;
    }

    /// <summary>
    /// Example: the default call starts the box at (0, -9.5) and ends it at (0, -4.5) after the
    /// 5-unit rise.
    /// </summary>
    public void Activate()
    {
        Activate(0, -9.5f);
    }
    public void Activate(float x, float y)
    {
        Activate(x, y, ActivateVerticalDisplacement);
    }
    public void Activate(float x, float y, float VerticalDisplacement)
    {
        gameObject.transform.DOKill();
        if (!gameObject.activeSelf)
        {
            gameObject.transform.position = new Vector3(x, y, 0);
            gameObject.SetActive(true);
            gameObject.transform
                .DOMoveY(gameObject.transform.position.y + VerticalDisplacement, 0.5f)
                .SetEase(Ease.OutCirc);
        } else
        {
            //Nao fazer a animacao se a tutorial box nao foi totalmente fechada
            gameObject.transform.position = new Vector3(x, y + ActivateVerticalDisplacement, 0);
        }
    }

    /// <summary>
    /// The drop target is taken from the position at call time, not after the delay, and the box
    /// stays visible throughout the delay.
    /// </summary>
    public void DeactivateDelayed(float delay)
    {
        DeactivatedOnce = true;
        gameObject.transform
            .DOMoveY(gameObject.transform.position.y - 3.0f, 0.5f)
            .SetDelay(delay)
            .SetEase(Ease.InCirc)
            .OnComplete(() =>
            {
                gameObject.SetActive(false);
            });
    }

    public void DeactivateDelayed()
    {
        DeactivateDelayed(4);
    }

    public void Deactivate()
    {
        DeactivatedOnce = true;
        gameObject.transform
            .DOMoveY(gameObject.transform.position.y - 3.0f, 0.5f)
            .SetEase(Ease.InCirc)
            .OnComplete(() =>
            {
                gameObject.SetActive(false);
            });
    }

    public void DeactivateImmediate()
    {
        DeactivatedOnce = true;
        gameObject.SetActive(false);
    }
}
