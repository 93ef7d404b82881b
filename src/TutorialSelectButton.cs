/*
 * Toggles the completed marker image on a tutorial selection button.
 */
using UnityEngine.UI;
using UnityEngine;

public class TutorialSelectButton : MonoBehaviour
{
    public Image completed;

    public void SetCompleted(bool val)
    {
        completed.gameObject.SetActive(val);
    }

}
