/*
 * The level editor's save/load window for academy lessons (1 to CatAcademy.MAX_LEVELS): a lesson
 * number field, filled with the player's current lesson when the window opens, and Load and Save
 * buttons that read or write that lesson through the editor.
 */
using UnityEngine;
using UnityEngine.UI;

public class WindowAcademyLevelEdit : MonoBehaviour
{
    public BoardLayoutEditor editor;
    public InputField levelInput;

    public void Activate()
    {
        levelInput.SetTextWithoutNotify(SessionPlayerProfile.active.lastTutorial.ToString());
    }

    public void Load()
    {
        editor.ReadAcademyLevel(int.Parse(levelInput.text));
    }

    public void Save()
    {
        editor.WriteAcademyLevel(int.Parse(levelInput.text));
    }
}
