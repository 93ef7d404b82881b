/*
 * Decoration effects of the session board. After each electrical-wall update it flashes the
 * electrified tiles once, so the player sees the current run along the walls.
 */
using DG.Tweening;
using UnityEngine;

public class DecoExt : MonoBehaviour
{
    public SessionBoard board;
    public Color flashColor = new Color(1f, 1f, 0.5f);
    public float flashDuration = 0.15f;

    /// <summary>
    /// Nothing is kept per layout: the flashes run on the tiles themselves.
    /// </summary>
    public void BuildLayout()
    {
    }

    public void UpdateElectricalWalls()
    {
        foreach (GameObject tile in board.GetAllBackgrounds(BackgroundTileType.ElectricalPath))
        {
            SpriteRenderer spriteRenderer = tile.GetComponent<SpriteRenderer>();
            spriteRenderer.DOKill();
            spriteRenderer.color = Color.white;
            spriteRenderer.DOColor(flashColor, flashDuration).SetLoops(2, LoopType.Yoyo);
        }
    }
}
