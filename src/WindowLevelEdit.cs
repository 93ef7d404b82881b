/*
 * The level editor's save/load window for story levels: a level number field, filled with the
 * level on the board when the window opens, and Load and Save buttons that read or write that
 * level through the editor.
 */
using UnityEngine;
using UnityEngine.UI;

public class WindowLevelEdit : MonoBehaviour
{
    public BoardLayoutEditor editor;
    public InputField levelInput;

    public void Activate()
    {
        levelInput.SetTextWithoutNotify(editor.oracle.GetLevel().ToString());
    }

    public void Load()
    {
        editor.ReadLevel(int.Parse(levelInput.text));
    }

    public void Save()
    {
        editor.WriteLevel(int.Parse(levelInput.text));
    }
}
