/*
 * The colours of the falling-balls minigame's balls. A ball's type is the index of its prefab in
 * PinchoSpawner.Balls, so the prefabs follow this order.
 */
public enum PinchoBallType
{
    PURPLE,
    GREEN,
    PINK,
    BLUE,
    ORANGE
}
