/*
 * Describes one puzzle level as an editor-created asset: board size, per-cell features given as
 * row and column pairs, buttons, goals, and the optional clear-board and battle modes. The small
 * serializable classes let each array element carry a position together with its own type or
 * setting.
 */
using System;
using TMPro;
using UnityEngine;

[Serializable]
public class RowCol
{
    [SerializeField]
    public int Row;
    [SerializeField]
    public int Col;
}

[Serializable]
public class M3LevelButton
{
    [SerializeField]
    public int Row;

    [SerializeField]
    public int Col;

    [SerializeField]
    public ButtonActions.ButtonClick OnActivate;

    [SerializeField]
    public int ActionIndex;

    [SerializeField]
    public bool Hidden;
}

[Serializable]
public class M3LevelWall
{
    [SerializeField]
    public int Row;

    [SerializeField]
    public int Col;

    [SerializeField]
    public WallType type;
}

[Serializable]
public class M3LevelCharger
{
    [SerializeField]
    public int Row;

    [SerializeField]
    public int Col;

    [SerializeField]
    public ChargerType type;
}

[Serializable]
public class M3LevelShadow
{
    [SerializeField]
    public int Row;

    [SerializeField]
    public int Col;

    [SerializeField]
    public ShadowType type;
}

[Serializable]
public class M3LevelGoals
{
    [SerializeField]
    public int Count;

    [SerializeField]
    public GoalType type;
}

[UnityEngine.CreateAssetMenu]
public class M3Level : ScriptableObject
{
    public int Rows;
    public int Columns;
    public string Hidden;
    public RowCol[] Tintable;
    public RowCol[] Crates;
    public M3LevelWall[] Walls;
    public M3LevelButton[] Buttons;
    public M3LevelCharger[] Chargers;
    public RowCol[] Keys;
    public RowCol[] StrictKeys;
    public RowCol[] Doors;
    public RowCol[] NotFallables;
    public M3LevelShadow[] Shadows;
    public RowCol[] GoldenEggs;
    public RowCol[] GoldenEggsTargets;
    public M3LevelGoals[] Goals;
    public ClearBoardType ClearBoard = ClearBoardType.None;
    public BattleType Battle = BattleType.None;
    public int ActiveCandyPrefabsSet;

    /// <summary>
    /// Both mode checks treat None as off, so any other enum value turns the mode on.
    /// </summary>
    public bool IsClearBoard()
    {
        return ClearBoard != ClearBoardType.None;
    }

    public bool IsBattle()
    {
        return Battle != BattleType.None;
    }

    /// <summary>
    /// Column changes are forbidden exactly when a clear-board mode is set.
    /// </summary>
    public bool IsColumnChangeAllowed()
    {
        return !IsClearBoard();
    }
}
