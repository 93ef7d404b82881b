/*
 * Loads the scene at the build index set in the inspector when the button calls OnClick.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class SceneButton : MonoBehaviour
{
    [SerializeField]
    private int _sceneIndex;

    public void OnClick()
    {
        SceneManager.LoadScene(_sceneIndex);
    }
}
