/*
 * Lists the game's scene states that SceneManager moves between. Profiles save a scene as its
 * number, so the values must keep their order; Logo is 0, the value a new profile holds, and means
 * "no saved scene".
 */
public enum Scene
{
    Logo = 0,
    Boot = 1,
    Splashes = 2,
    CalreVikLogo = 3,
    MainMenu = 4,
    ModeSelect = 5,
    Story = 6,
    M3 = 7,
    Half = 8,
    HO = 9,
    BoxPuzzle = 10,
    Store = 11,
    ThanksForPlaying = 12
}
