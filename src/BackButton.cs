/*
 * Loads the scene at build index 0 when the button calls OnClick.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UnityEngine.UI.Button))]
public class BackButton : MonoBehaviour
{

    public void OnClick()
    {
        SceneManager.LoadScene(0);
    }
}
