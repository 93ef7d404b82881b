/*
 * Lists goal kinds as single-bit flags from 0x10 upward, so several kinds can be combined into one
 * mask and tested with a bitwise AND.
 */
using System;
using UnityEngine;

[Flags]
public enum GoalType
{
    PinchoBall = 0x10,
    Square = 0x20,
    Triangle = 0x40,
    Circle = 0x80,
    SquareWithLock = 0x100,
    Tile = 0x200,
    BackgroundToken = 0x400,
    BackgroundTokenLvl5 = 0x800,
    CratedStar = 0x1000,
    BlockStar = 0x2000,
    TileStar = 0x4000,
    GoldenEgg = 0x8000,
    StarBonus = 0x10000,
    BattleKillRival = 0x20000,
    GoldenTiles = 0x40000,
    Leaf = 0x80000,
    Wall = 0x100000,
    LeafAlt = 0x200000,
    Obstacle3 = 0x400000,
    Obstacle1 = 0x800000,
    Glass = 0x1000000,
    Ice = 0x2000000,
    Water = 0x4000000,
    LMCage = 0x8000000,
    Cannon = 0x10000000
}
