/*
 * The selection state of the board's swap input: IDLE with nothing picked, SelectionStarted once
 * a first piece is picked and the second is awaited.
 */
public enum GameState
{
    IDLE,
    SelectionStarted
}
