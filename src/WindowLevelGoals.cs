/*
 * The level editor's goals window. A layout's goals are (goal type, count) pairs, where the type
 * is a SessionGoalManager.SessionGoalType and a count of 0 or less means every such piece on the
 * board. Activate lists them in a text field, one "TYPE count" line per goal (for example
 * "PURPLE 20"); Deactivate reads the lines back into the layout, which the board picks up at the
 * editor's next Invalidate.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WindowLevelGoals : MonoBehaviour
{
    public InputField goalsInput;

    private BoardLayout layout;

    public void Activate(BoardLayout layout)
    {
        this.layout = layout;
        List<string> lines = new List<string>();
        foreach ((int type, int count) in layout.Goals)
        {
            lines.Add((SessionGoalManager.SessionGoalType)type + " " + count);
        }
        goalsInput.SetTextWithoutNotify(string.Join("\n", lines));
    }

    public void Deactivate()
    {
        layout.Goals.Clear();
        foreach (string line in goalsInput.text.Split('\n', System.StringSplitOptions.RemoveEmptyEntries))
        {
            string[] parts = line.Trim().Split(' ');
            layout.Goals.Add(((int)System.Enum.Parse<SessionGoalManager.SessionGoalType>(parts[0]), int.Parse(parts[1])));
        }
    }
}
