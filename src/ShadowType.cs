/*
 * Kind of a shadow cell in an old-generation M3Level asset (M3LevelShadow.type).
 */
public enum ShadowType
{
    None
}
