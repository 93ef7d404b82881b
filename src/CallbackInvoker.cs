/*
 * Runs every callback in the list in list order, passing this component's game object to each.
 */
using System.Collections.Generic;
using UnityEngine;

public class CallbackInvoker : MonoBehaviour
{
    public List<SessionCallbacks.SessionCallbackType> Callback = new List<SessionCallbacks.SessionCallbackType>();

    public void Invoke()
    {
        foreach (var clb in Callback)
        {
            clb.Invoke(gameObject);
        }
    }
}
