/*
 * Turns a level button's activation into a board reveal. ButtonClick is a UnityEvent that carries
 * a SessionBoard and an action index, and each instance subscribes its own handler when it is
 * constructed, so invoking it always runs the built-in switch. That switch is the only place that
 * ties an index to concrete coordinates. The index stored beside the event in a level asset
 * therefore selects one fixed reveal set. Indices 0 to 2 reveal whole columns; the rest pass a
 * list of coordinate pairs to the board.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ButtonActions : MonoBehaviour
{

    /// <summary>
    /// Serializable so Unity can store it as a field on level assets and components. Listeners
    /// added in the Inspector run as well as the built-in one, because UnityEvent invokes both
    /// persistent and runtime listeners.
    /// </summary>
    [Serializable]
    public class ButtonClick : UnityEvent<SessionBoard, int>
    {
        /// <summary>
        /// Subscribing in the constructor attaches the handler to every instance built through this
        /// constructor. Without this line, a ButtonClick would do nothing unless listeners are
        /// added elsewhere.
        /// </summary>
        public ButtonClick()
        {
            AddListener(OnActivated);
        }
        /// <summary>
        /// Maps the index to a fixed reveal whatever the level's size. An index outside 0 to 38
        /// matches no case and changes nothing.
        /// </summary>
        void OnActivated(SessionBoard board, int actionIndex)
        {
            switch (actionIndex)
            {
                // Cases 0 to 2 reveal columns 6, 7 and 8, passing only the column number.
                case 0:
                    board.ButtonActionRevealColumn(6);
                    break;
                case 1:
                    board.ButtonActionRevealColumn(7);
                    break;
                case 2:
                    board.ButtonActionRevealColumn(8);
                    break;
                case 3:
                    // From here on, each case hands the board an explicit list in the order
                    // written. Cases can share cells: (7, 8) appears in cases 10, 14 and 18.
                    board.ButtonActionRevealCells(new List<(int, int)> { (8, 0), (8, 1), (9, 1) });
                    break;
                case 4:
                    board.ButtonActionRevealCells(new List<(int, int)> { (9, 10), (8, 10), (8, 11) });
                    break;
                case 5:
                    board.ButtonActionRevealCells(new List<(int, int)> { (6, 5), (5, 6), (4, 7) });
                    break;
                case 6:
                    board.ButtonActionRevealCells(new List<(int, int)> { (3, 3), (2, 4) });
                    break;
                case 7:
                    board.ButtonActionRevealCells(new List<(int, int)> { (7, 7), (6, 8) });
                    break;
                case 8:
                    board.ButtonActionRevealCells(new List<(int, int)> { (6, 7), (5, 7), (4, 7), (3, 7), (2, 7) });
                    break;
                case 9:
                    board.ButtonActionRevealCells(new List<(int, int)> { (1, 6), (1, 7), (1, 8) });
                    break;
                case 10:
                    board.ButtonActionRevealCells(new List<(int, int)> { (7, 8), (8, 8), (9, 8) });
                    break;
                case 11:
                    board.ButtonActionRevealCells(new List<(int, int)> { (2, 6), (4, 6), (6, 6) });
                    break;
                case 12:
                    board.ButtonActionRevealCells(new List<(int, int)> { (3, 6), (5, 6), (7, 6), (9, 6) });
                    break;
                case 13:
                    board.ButtonActionRevealCells(new List<(int, int)> { (2, 8), (3, 8), (4, 8), (5, 8) });
                    break;
                case 14:
                    board.ButtonActionRevealCells(new List<(int, int)> { (7, 8), (8, 8), (9, 8), (8, 7), (8, 6) });
                    break;
                case 15:
                    board.ButtonActionRevealCells(new List<(int, int)> { (3, 0), (3, 1), (3, 2) });
                    break;
                case 16:
                    board.ButtonActionRevealCells(new List<(int, int)> { (6, 8), (6, 9), (6, 10) });
                    break;
                case 17:
                    board.ButtonActionRevealCells(new List<(int, int)> { (6, 4), (6, 5), (6, 6) });
                    break;
                case 18:
                    board.ButtonActionRevealCells(new List<(int, int)> { (7, 7), (7, 8), (8, 7) });
                    break;
                case 19:
                    // Cases 19 to 22 each list the eight cells around a 3 by 3 block and leave its
                    // centre out; case 19 surrounds (1, 1) and case 22 surrounds (8, 12).
                    board.ButtonActionRevealCells(new List<(int, int)> { (0, 0), (0, 1), (0, 2), (2, 0), (2, 1), (2, 2), (1, 0), (1, 2) });
                    break;
                case 20:
                    board.ButtonActionRevealCells(new List<(int, int)> { (7, 0), (7, 1), (7, 2), (9, 0), (9, 1), (9, 2), (8, 0), (8, 2) });
                    break;
                case 21:
                    board.ButtonActionRevealCells(new List<(int, int)> { (0, 11), (0, 12), (0, 13), (2, 11), (2, 12), (2, 13), (1, 11), (1, 13) });
                    break;
                case 22:
                    board.ButtonActionRevealCells(new List<(int, int)> { (7, 11), (7, 12), (7, 13), (9, 11), (9, 12), (9, 13), (8, 11), (8, 13) });
                    break;
                case 23:
                    // Cases 23 to 34 each reveal a single cell.
                    board.ButtonActionRevealCells(new List<(int, int)> { (6, 1) });
                    break;
                case 24:
                    board.ButtonActionRevealCells(new List<(int, int)> { (8, 13) });
                    break;
                case 25:
                    board.ButtonActionRevealCells(new List<(int, int)> { (6, 5) });
                    break;
                case 26:
                    board.ButtonActionRevealCells(new List<(int, int)> { (8, 9) });
                    break;
                case 27:
                    board.ButtonActionRevealCells(new List<(int, int)> { (7, 9) });
                    break;
                case 28:
                    board.ButtonActionRevealCells(new List<(int, int)> { (7, 5) });
                    break;
                case 29:
                    board.ButtonActionRevealCells(new List<(int, int)> { (8, 1) });
                    break;
                case 30:
                    board.ButtonActionRevealCells(new List<(int, int)> { (6, 13) });
                    break;
                case 31:
                    board.ButtonActionRevealCells(new List<(int, int)> { (7, 13) });
                    break;
                case 32:
                    board.ButtonActionRevealCells(new List<(int, int)> { (6, 9) });
                    break;
                case 33:
                    board.ButtonActionRevealCells(new List<(int, int)> { (8, 5) });
                    break;
                case 34:
                    board.ButtonActionRevealCells(new List<(int, int)> { (7, 1) });
                    break;
                case 35:
                    // Cases 35 and 36 step the second coordinate by two, revealing every other
                    // cell along one line, e.g. 1, 3, 5 up to 11 here.
                    board.ButtonActionRevealCells(new List<(int, int)> { (7, 1), (7, 3), (7, 5), (7, 7), (7, 9), (7, 11) });
                    break;
                case 36:
                    board.ButtonActionRevealCells(new List<(int, int)> { (8, 0), (8, 2), (8, 4), (8, 6), (8, 8), (8, 10) });
                    break;
                case 37:
                    board.ButtonActionRevealCells(new List<(int, int)> { (1, 7), (1, 9) });
                    break;
                case 38:
                    board.ButtonActionRevealCells(new List<(int, int)> { (1, 8) });
                    break;

            }
        }
    }
    /// <summary>
    /// One event per component. Because the constructor already subscribes the handler, invoking it
    /// with a board and an index is enough to trigger a reveal.
    /// </summary>
    public ButtonClick onButtonClick = new ButtonClick();
}
