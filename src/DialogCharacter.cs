/*
 * The speakers of a character dialogue. Each speaker's value is the index of its portrait in
 * PopupText.CharacterObjects, in the order PopupText.GetDialogCharacter names them. NONE is a line
 * without a speaker, and has no portrait.
 */
public enum DialogCharacter
{
    NONE = -1,
    MADISON,
    ARKADIUSZ,
    AVRIL,
    JAKE,
    LEWIS,
    MEDUSSA,
    THELMA
}
