/*
 * Exposes a method that fires the HajimeteEvent listeners set in the inspector.
 */
using UnityEngine;
using UnityEngine.Events;

public class SuperInitializer : MonoBehaviour
{
    public UnityEvent HajimeteEvent;

    public void Hajimete() {
        HajimeteEvent.Invoke();
    }
}
