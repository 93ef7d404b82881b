/*
 * Prefills and focuses a name field for a new player, keeps its text in upper case, and lets Enter
 * stand in for the OK button.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class NewPlayersWindowController : MonoBehaviour
{
    public TMP_InputField inputField;
    public Button buttonOK;
    public SessionPlayersManager manager;

    private bool allowEnter = false;

    private void Start()
    {
        inputField.text = manager.GetDefaultPlayerName();
        inputField.ActivateInputField();
    }

    private void OnEnable()
    {
        // OnEnable runs every time the window is shown, so the field is reset to the default name
        // and refocused on each reopening.
        if (gameObject.activeSelf)
        {
            inputField.text = manager.GetDefaultPlayerName();
            inputField.ActivateInputField();
        }
    }

    void Update()
    {
        if (inputField.text != "")
            inputField.text = inputField.text.ToUpper();

        if (allowEnter && inputField.text.Length > 0)
        {
            if (Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter))
            {
                OnSubmit();
                allowEnter = false;
                return;
            }
        }

        // Recorded after the Enter check, so Enter submits only when the field was focused on the
        // previous frame and holds text.
        allowEnter = inputField.isFocused;
    }

    private void OnSubmit()
    {
        // Clicking OK in code keeps Enter and the button on one path.
        buttonOK.onClick.Invoke();
    }
}
