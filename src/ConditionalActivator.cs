/*
 * Shows the "usable" look of a piece while a condition holds: setting Activating switches the
 * target objects on or off.
 */
using UnityEngine;

public class ConditionalActivator : MonoBehaviour
{
    public GameObject[] targets;
    private bool activating;

    public bool Activating
    {
        get { return activating; }
        set
        {
            activating = value;
            foreach (GameObject t in targets)
            {
                t.SetActive(value);
            }
        }
    }
}
