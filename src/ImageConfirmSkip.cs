/*
 * The skip confirmation window: its Yes and No buttons and the container that shows or hides it.
 * SkipButton wires the buttons each time it opens the window.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageConfirmSkip : MonoBehaviour
{
    public Button ButtonYes;
    public Button ButtonNo;
    public GameObject Container;
}
