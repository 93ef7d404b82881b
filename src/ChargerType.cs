/*
 * Kind of a charger in an old-generation M3Level asset (M3LevelCharger.type). PowerUpManager counts
 * the single-use chargers on the board.
 */
public enum ChargerType
{
    SingleUse
}
