/*
 * Maps a one-based level number to a fixed move count held in a static table ordered world by
 * world. Get subtracts one to turn the level number into an array index, so Get(1) returns 20 and
 * Get(28) returns 4, the first world-two entry.
 */
using UnityEngine;

static class LevelStarMoves {

    /// <summary>
    /// Valid input runs from 1 to 100, the table length; 0, negatives or anything above 100 throw
    /// IndexOutOfRangeException instead of returning a default.
    /// </summary>
    public static int Get (int index) {
        return moves[index-1];
    }

    /// <summary>
    /// Entries stay in play order and the trailing comments label each slot; world one has two
    /// entries for level six, so from there on the label and the position differ, with 1-7 at
    /// position 8 and 2-1 at position 28.
    /// </summary>
    private static int[] moves = new int[] {
         20 //1-1
        ,30 //1-2
        ,38 //1-3
        ,25 //1-4
        ,50 //1-5
        ,14 //1-6A
        ,45 //1-6B
        ,30 //1-7
        ,30 //1-8
        ,30 //1-9
        ,20 //1-10
        ,25 //1-11
        ,15 //1-12
        ,55 //1-13
        ,50 //1-14
        ,10 //1-15
        ,35 //1-16
        ,50 //1-17
        ,50 //1-18
        ,100 //1-19
        ,50 //1-20
        ,12 //1-21
        ,16 //1-22
        ,35 //1-23
        ,30 //1-24
        ,60 //1-25
        ,28 //1-26

        ,4 //2-1
        ,3 //2-2
        ,4 //2-3
        ,4 //2-4

        ,5    //2-5
        ,24 //2-6
        ,18 //2-7
        ,24 //2-8
        ,25 //2-9
        ,35   //2-10
        ,50   //2-11
        ,44   //2-12
        ,56 //2-13
        ,90   //2-14
        ,78   //2-15
        ,100  //2-16
        ,65 //2-17
        ,30 //2-18
        ,30 //2-19
        ,25 //2-20
        ,50 //2-21
        ,40 //2-22
        ,95 //2-23
        ,40 //2-24
        ,40 //2-25
        ,70 //2-26
        ,55 //2-27
        ,14 //2-28
        ,20 //2-29
        ,90 //2-30
        ,18 //2-31
        ,20 //2-32
        ,20 //2-33
        ,24 //2-34
        ,96 //2-35
        ,27 //2-36
        ,20 //2-37
        ,60 //2-38
        ,38 //2-39
        ,100 //2-40

        ,4 //3-1
        ,3 //3-2
        ,3 //3-3
        ,7 //3-4
        ,8 //3-5
        ,42 //3-6
        ,20 //3-7
        ,20 //3-8
        ,42 //3-9
        ,30 //3-10
        ,75 //3-11
        ,70 //3-12
        ,90 //3-13
        ,45 //3-14
        ,74 //3-15
        ,65 //3-16
        ,33 //3-17
        ,60 //3-18
        ,37 //3-19
        ,54 //3-20
        ,50 //3-21
        ,90 //3-22
        ,35 //3-23
        ,30 //3-24
        ,15 //3-25
        ,45 //3-26
        ,60 //3-27
        ,42 //3-28
        ,52 //3-29
        ,68 //3-30
        ,40 //3-31
        ,60 //3-32
        ,100 //3-33
    };
}
