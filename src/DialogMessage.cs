/*
 * One line of a character dialogue: its speaker and text, and optionally a question, the loot
 * that a correct answer awards, and the name of a sound clip played when the line appears. A line
 * made from text alone has no speaker.
 */
public class DialogMessage
{
    public DialogCharacter Character;
    public string Text;
    public DialogQuestion Question;
    public LootAction Loot;
    /// <summary>
    /// SoundManager clip name; no constructor sets it, the loader does after queueing the line.
    /// </summary>
    public string sound;

    public DialogMessage(string text) : this(DialogCharacter.NONE, text)
    {
    }

    public DialogMessage(DialogCharacter character, string text) : this(character, text, null, LootAction.NONE)
    {
    }

    public DialogMessage(DialogCharacter character, string text, DialogQuestion question, LootAction loot)
    {
        Character = character;
        Text = text;
        Question = question;
        Loot = loot;
    }

    public bool HasQuestion()
    {
        return Question != null;
    }

    public bool HasLoot()
    {
        return Loot != LootAction.NONE;
    }

    public bool HasSound()
    {
        return !string.IsNullOrEmpty(sound);
    }
}
