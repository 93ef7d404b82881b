/*
 * Lets other code hide the skull's background while the skull itself stays shown.
 */
using UnityEngine;

public class BoxtrapSkull : MonoBehaviour
{
    public GameObject background;

    public void HideBackground()
    {
        background.SetActive(false);
    }
}
