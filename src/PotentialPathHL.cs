/*
 * Highlights the open cells around a path made of the FishPath tiles plus the Avatar and
 * SmellyFish shapes. Update discards and rebuilds all highlights every frame, so they follow the
 * board without any change tracking. A neighbour is highlighted only if it is matchable and is not
 * itself a path tile, the avatar or the fish.
 */
using System.Collections.Generic;
using UnityEngine;

public class PotentialPathHL : MonoBehaviour
{
    public SessionBoard board;
    public SuperPool hlPool;

    List<GameObject> allHL = new List<GameObject>();
    List<GameObject> foundShapes = new List<GameObject>();

    public void Hajimete()
    {
        Cancel();
    }

    public void Cancel()
    {
        foreach (var go in allHL)
        {
            go.ReturnToSuperPool();
        }
        allHL.Clear();
        foundShapes.Clear();
    }

    public void Activate()
    {
        foundShapes.Clear();
        // Background tiles and shapes share foundShapes. Each item's row and column come from its
        // Shape component when it has one, and from its BackgroundTile otherwise.
        foreach (var go in board.GetAllBackgrounds(BackgroundTileType.FishPath))
        {
            foundShapes.Add(go);
        }        
        var avatar = board.GetAnyShape(ShapeType.Avatar);
        if (avatar != null)
        {
            foundShapes.Add(avatar);
        }
        var fish = board.GetAnyShape(ShapeType.SmellyFish);
        if (fish != null)
        {
            foundShapes.Add(fish);
        }
        foreach (var go in foundShapes)
        {
            int row = go.GetComponent<Shape>() != null ? go.GetComponent<Shape>().Row : go.GetComponent<BackgroundTile>().Row;
            int column = go.GetComponent<Shape>() != null ? go.GetComponent<Shape>().Column : go.GetComponent<BackgroundTile>().Column;
            int r = row;
            int c = column + 1;
            // Checks the column+1, column-1, row+1 and row-1 neighbours in turn. A cell bordering
            // two path items is highlighted twice.
            if (board.IsMatchableCell(r, c) && !board.IsBackgroundType(r, c, BackgroundTileType.FishPath) && !board.IsShapeType(r, c, ShapeType.Avatar) && !board.IsShapeType(r, c, ShapeType.SmellyFish))
            {
                ActivateOnCell(r, c);
            }
            r = row;
            c = column - 1;
            if (board.IsMatchableCell(r, c) && !board.IsBackgroundType(r, c, BackgroundTileType.FishPath) && !board.IsShapeType(r, c, ShapeType.Avatar) && !board.IsShapeType(r, c, ShapeType.SmellyFish))
            {
                ActivateOnCell(r, c);
            }
            r = row + 1;
            c = column;
            if (board.IsMatchableCell(r, c) && !board.IsBackgroundType(r, c, BackgroundTileType.FishPath) && !board.IsShapeType(r, c, ShapeType.Avatar) && !board.IsShapeType(r, c, ShapeType.SmellyFish))
            {
                ActivateOnCell(r, c);
            }
            r = row - 1;
            c = column;
            if (board.IsMatchableCell(r, c) && !board.IsBackgroundType(r, c, BackgroundTileType.FishPath) && !board.IsShapeType(r, c, ShapeType.Avatar) && !board.IsShapeType(r, c, ShapeType.SmellyFish))
            {
                ActivateOnCell(r, c);
            }
        }
    }

    public void ActivateOnCell(int row, int col)
    {
        var bg = board.GetBackground(row, col);
        if (bg == null)
        {
            return;
        }
        // Only scale and position are set here; the pooled object is not reparented.
        var go = hlPool.GetObject();
        go.transform.localScale = board.GetCellScale();
        go.transform.position = bg.transform.position;
        allHL.Add(go);
    }

    private void Update()
    {
        // Cancel runs first so the previous frame's highlights go back to the pool before new ones
        // are taken.
        Cancel();
        Activate();
    }
}
