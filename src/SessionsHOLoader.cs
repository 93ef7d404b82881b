/*
 * Loader of the hidden-object minigame scene. RequestedLevel is the 1-based level that the
 * scene is asked to load, set before the scene is entered.
 */
using UnityEngine;

public class SessionsHOLoader : MonoBehaviour
{
    public static int RequestedLevel = 0;
}
