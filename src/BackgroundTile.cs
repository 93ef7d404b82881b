/*
 * The data of one background tile of the board: its cell, whether it is shown, the walls stored on
 * it (only Up or Right, see WallType), a star flag, and its kind, which is set on the prefab. It
 * also holds the colour and exit sequences CandyOut runs on it, so they can be killed when the tile
 * goes back to its pool.
 */
using DG.Tweening;
using UnityEngine;

public class BackgroundTile : MonoBehaviour
{
    public BackgroundTileType Type;

    public int Row;
    public int Column;
    public bool Visible = true;
    public WallType Wall;
    public WallType WallBreak;
    public StarType Star;

    public Sequence ColorTweenSequence { get; set; }
    public Sequence ExitSequence { get; set; }
}
