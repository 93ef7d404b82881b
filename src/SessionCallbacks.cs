/*
 * Turns board events from special pieces and switches into board changes. Most public handlers do
 * not act at once: they hand a closure to board.analyzer, and the effect runs when the analyzer
 * later invokes it, reading piece positions at that moment. Switch actions show or hide the cells
 * of a numbered group listed in board.layout.Group. Every visibility change ends with
 * board.borders.BuildLayout so the outline keeps matching the visible area. Globe fish trade
 * places through the SwapCells coroutine, which locks both cells while the pieces glide.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SessionCallbacks: MonoBehaviour
{

    /// <summary>
    /// Signature shared by the public handlers below that take the triggering piece, such as
    /// AbsorberCallback or CannonCallback.
    /// </summary>
    public delegate void SessionCallbackType( GameObject absorber );

    public SessionBoard board;
    /// <summary>
    /// Scratch list of cells hit by a charged boss bomb; it is cleared and refilled on every
    /// HideBossBombArea call, so nothing in it carries over between calls.
    /// </summary>
    List<(int, int)> bombedArea = new List<(int, int)>();

    public void BuildLayout()
    {
      
    }

    /// <summary>
    /// Defers the absorb: the closure captures the GameObject, so the Absorber component is looked
    /// up only when the analyzer runs it, not when the event fires.
    /// </summary>
    public void AbsorberCallback(GameObject absorber)
    {
        
        board.analyzer.AddCallback(() =>
        {
            absorber.GetComponent<Absorber>().Absorb(board);
        });

    }

    public void AbsorberInvCallback(GameObject absorber)
    {

        board.analyzer.AddCallback(() =>
        {
            absorber.GetComponent<AbsorberInverse>().Absorb(board);
        });

    }

    /// <summary>
    /// The rock target is chosen now, but both pieces' rows and columns are read inside the
    /// closure, so the shot uses wherever they sit when the analyzer runs it.
    /// </summary>
    public void CannonCallback(GameObject cannon)
    {
        GameObject target = board.GetRandomRock();
        // No rock means no shot: nothing is queued, and the cannon's charge is set to 0.95 before
        // returning.
        if (target == null)
        {
            cannon.GetComponent<NeoCharger>().SetCharge(0.95f);
            return;
        }
        board.analyzer.AddCallback(() =>
        {
            board.candyOut.FireCannonBall(cannon.GetComponent<Shape>().Row, cannon.GetComponent<Shape>().Column, target.GetComponent<Shape>().Row, target.GetComponent<Shape>().Column);
        });
    }

    /// <summary>
    /// Both button handlers defer their work through the analyzer; the reverse action further down
    /// runs immediately instead.
    /// </summary>
    public void ButtonActionCallback(GameObject button)
    {
        board.analyzer.AddCallback(() =>
        {
            ProcessButtonActionCallback(button);
        });
    }

    public void ButtonDormantActionCallback(GameObject button)
    {
        board.analyzer.AddCallback(() =>
        {
            ProcessButtonDormantActionCallback(button);
        });
    }

    /// <summary>
    /// Maps the button's action to a group number from 1 to 9 and reveals that group; any other
    /// action value matches no case and does nothing.
    /// </summary>
    void ProcessButtonActionCallback(GameObject button)
    {
        switch (button.GetComponent<SessionButton>().action)
        {
            case SessionButton.Action.REVEAL_INVISIBLE_GROUP_1:
                {
                    RevealCellGroup(1);
                    break;
                }
            case SessionButton.Action.REVEAL_INVISIBLE_GROUP_2:
                {
                    RevealCellGroup(2);
                    break;
                }
            case SessionButton.Action.REVEAL_INVISIBLE_GROUP_3:
                {
                    RevealCellGroup(3);
                    break;
                }
            case SessionButton.Action.REVEAL_INVISIBLE_GROUP_4:
                {
                    RevealCellGroup(4);
                    break;
                }
            case SessionButton.Action.REVEAL_INVISIBLE_GROUP_5:
                {
                    RevealCellGroup(5);
                    break;
                }
            case SessionButton.Action.REVEAL_INVISIBLE_GROUP_6:
                {
                    RevealCellGroup(6);
                    break;
                }
            case SessionButton.Action.REVEAL_INVISIBLE_GROUP_7:
                {
                    RevealCellGroup(7);
                    break;
                }
            case SessionButton.Action.REVEAL_INVISIBLE_GROUP_8:
                {
                    RevealCellGroup(8);
                    break;
                }
            case SessionButton.Action.REVEAL_INVISIBLE_GROUP_9:
                {
                    RevealCellGroup(9);
                    break;
                }
        }
    }

    /// <summary>
    /// Runs the normal action first, then puts the dormant button to sleep, so the group is
    /// revealed before GoSleep runs.
    /// </summary>
    void ProcessButtonDormantActionCallback(GameObject button)
    {
        ProcessButtonActionCallback(button);
        button.GetComponent<ButtonDormant>().GoSleep();
    }

    /// <summary>
    /// Undo of ProcessButtonActionCallback: the same REVEAL_INVISIBLE_GROUP_n values hide group n.
    /// Unlike the forward action it is public and runs at once, not through board.analyzer.
    /// </summary>
    public void ProcessButtonReverseActionCallback(GameObject button)
    {
        switch (button.GetComponent<SessionButton>().action)
        {
            case SessionButton.Action.REVEAL_INVISIBLE_GROUP_1:
                {
                    HideCellGroup(1);
                    break;
                }
            case SessionButton.Action.REVEAL_INVISIBLE_GROUP_2:
                {
                    HideCellGroup(2);
                    break;
                }
            case SessionButton.Action.REVEAL_INVISIBLE_GROUP_3:
                {
                    HideCellGroup(3);
                    break;
                }
            case SessionButton.Action.REVEAL_INVISIBLE_GROUP_4:
                {
                    HideCellGroup(4);
                    break;
                }
            case SessionButton.Action.REVEAL_INVISIBLE_GROUP_5:
                {
                    HideCellGroup(5);
                    break;
                }
            case SessionButton.Action.REVEAL_INVISIBLE_GROUP_6:
                {
                    HideCellGroup(6);
                    break;
                }
            case SessionButton.Action.REVEAL_INVISIBLE_GROUP_7:
                {
                    HideCellGroup(7);
                    break;
                }
            case SessionButton.Action.REVEAL_INVISIBLE_GROUP_8:
                {
                    HideCellGroup(8);
                    break;
                }
            case SessionButton.Action.REVEAL_INVISIBLE_GROUP_9:
                {
                    HideCellGroup(9);
                    break;
                }
        }
    }

    /// <summary>
    /// Scans every (row, column, group) entry of board.layout.Group and makes visible each matching
    /// cell that has a background and is still hidden. Cells without a background are never touched
    /// and visible cells are skipped, so a second call for the same group reveals nothing.
    /// </summary>
    void RevealCellGroup(int groupIndex)
    {
        bool revealedSomething = false;

        foreach (var tuple in board.layout.Group)
        {
            int row = tuple.Item1;
            int col = tuple.Item2;
            int id = tuple.Item3;

            if (id == groupIndex && board.GetBackground(row, col) != null && !board.IsVisibleCell(row, col) )
            {
                board.SetVisible(row, col);
                board.sfx1.Play( SFX1.Types.REVEAL_CELL, board.GetBackground(row, col));
                revealedSomething = true;

                // Pieces kept in a hidden cell are inactive (HideCellGroup deactivates non-regular
                // ones), so they are switched back on with the cell.
                if (board[row, col] != null)
                {

                    board[row, col].SetActive(true);
                }
                
            }
        }
        // The outline is rebuilt even when nothing changed; the misc sound, unlike the per-cell
        // effect, plays once per call and only if at least one cell opened.
        board.borders.BuildLayout();

        if ( revealedSomething )
        {
            board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.REVEAL_CELL);
        }
    }

    /// <summary>
    /// Mirror of RevealCellGroup for visible cells of the group, skipping any cell that holds the
    /// avatar. Regular pieces in a hidden cell are destroyed through the analyzer, while other
    /// pieces are only deactivated and stay in the board, so a later reveal shows them again.
    /// </summary>
    void HideCellGroup(int groupIndex)
    {
        bool hiddenSomething = false;

        foreach (var tuple in board.layout.Group)
        {

            int row = tuple.Item1;
            int col = tuple.Item2;
            int id = tuple.Item3;

            if (id == groupIndex && board.GetBackground(row, col) != null && board.IsVisibleCell(row, col) && !board.IsAvatar(row,col) )
            {
                if (board[row, col] != null  && board[row, col].GetComponent<Shape>() != null )
                {
                    if ( ShapeTypeUtilities.IsRegularShape(board[row, col].GetComponent<Shape>().Type))
                    {
                        board.analyzer.DestroySingleCandy(board[row, col], false);
                    }
                    else
                    {
                        board[row, col].SetActive(false);
                    }
                }
                
                // The background is reset before the cell is marked invisible, and the same reveal
                // effect plays on it.
                board.SetDefaultBackground(row, col, true);
                board.SetInvisible(row, col);
                board.sfx1.Play(SFX1.Types.REVEAL_CELL, board.GetBackground(row, col));

                hiddenSomething = true;

            }
        }
        board.borders.BuildLayout();

        if (hiddenSomething)
        {
            board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.REVEAL_CELL);
        }
    }

    /// <summary>
    /// Hides the cell under a charged boss bomb. The area list holds only the bomb's own cell, e.g.
    /// a bomb at (3, 4) gives [(3, 4)]; a cell out of range, without a background or already hidden
    /// is ignored.
    /// </summary>
    void HideBossBombArea(int bombRow, int bombCol)
    {
        bombedArea.Clear();
        bombedArea.Add( ( bombRow, bombCol ) );

        foreach (var cell in bombedArea)
        {

            int row = cell.Item1;
            int col = cell.Item2;

            if (board.IsCellInRange(row, col) &&  board.GetBackground(row, col) != null && board.IsVisibleCell(row, col) )
            {
                // The cell is hidden only if it is empty or holds a regular piece; a special piece
                // keeps its cell visible and untouched.
                if ( board[row, col] == null || ShapeTypeUtilities.IsRegularShape(board[row, col].GetComponent<Shape>().Type) )
                {
                    if (board[row, col] != null )
                    {
                        board.analyzer.DestroySingleCandy(board[row, col], false);
                    }

                    board.SetDefaultBackground(row, col, true);
                    board.SetInvisible(row, col);
                    board.sfx1.Play(SFX1.Types.REVEAL_CELL, board.GetBackground(row, col));

                    board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.BATTLE_CHAIN_HIT);

                    // The cell is registered with the analyzer only after its background and
                    // visibility have changed.
                    board.analyzer.RegisterCellUpdatable(row, col);

                }



            }
        }
        board.borders.BuildLayout();


    }

    /// <summary>
    /// Reveals one cell at once. A cell with no background returns early without rebuilding the
    /// outline; a cell already visible gets no effects, but the outline is still rebuilt.
    /// </summary>
    public void RevealCell(int row, int col)
    {
        if (board.GetBackground(row, col) == null)
        {
            return;
        }

        if ( !board.IsVisibleCell(row,col) )
        {
            board.SetVisible(row, col);
            board.sfx1.Play(SFX1.Types.REVEAL_CELL, board.GetBackground(row, col));
            board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.REVEAL_CELL);
        }

        board.borders.BuildLayout();
    }


    /// <summary>
    /// Defers removal of the globe fish to the analyzer.
    /// </summary>
    public void GlobeFishCallback( GameObject fish )
    {
        board.analyzer.AddCallback(() =>
        {
            board.candyOut.RemoveGlobeFish(fish);
        });
    }

    /// <summary>
    /// The swap partner is picked now; if there is none, nothing is queued. Both positions are read
    /// when the closure runs, and the swap animates in a coroutine on this component.
    /// </summary>
    public void GlobeFish2PartialCallback(GameObject fish)
    {
        GameObject target = board.GetRandomGlobeFishTarget();
        if (target == null)
        {
            return;
        }
        board.analyzer.AddCallback(() =>
        {
            StartCoroutine(SwapCells(( fish.GetComponent<Shape>().Row, fish.GetComponent<Shape>().Column), ( target.GetComponent<Shape>().Row, target.GetComponent<Shape>().Column )));

        });
    }

    /// <summary>
    /// Queues a swap of the fish with the given target and returns that same target; the swap
    /// itself happens later, not before this returns.
    /// </summary>
    public GameObject MoveGlobeFish3ToRandomPosition(GameObject fish, GameObject target)
    {
        board.analyzer.AddCallback(() =>
        {
            StartCoroutine(SwapCells((fish.GetComponent<Shape>().Row, fish.GetComponent<Shape>().Column), (target.GetComponent<Shape>().Row, target.GetComponent<Shape>().Column)));
        });
        return target;
    }

    /// <summary>
    /// Trades the contents of two cells. Board slots and each piece's Shape row and column change
    /// at once, before any motion, so board logic sees the new layout while the pieces are still
    /// gliding; both cells stay locked until the glide ends.
    /// </summary>
    System.Collections.IEnumerator SwapCells((int row, int col) cell1, (int row, int col) cell2 )
    {
        board.SetLocked(cell1.row, cell1.col, true);
        board.SetLocked(cell2.row, cell2.col, true);

        GameObject source = board[cell1.row, cell1.col];
        GameObject target = board[cell2.row, cell2.col];

        board[cell1.row, cell1.col] = target;
        board[cell2.row, cell2.col] = source;

        if (source != null)
        {
            source.GetComponent<Shape>().Assign( cell2.row, cell2.col );
        }
        if ( target != null )
        {
            target.GetComponent<Shape>().Assign( cell1.row, cell1.col );
        }
        // -1 stays only when neither a SpriteRenderer nor a SortingGroup was found, and in that
        // case the restore step below touches nothing.
        int sourceSortingOrder = -1;
        int targetSortingOrder = -1;

        SpriteRenderer sourceRenderer = source != null ? source.GetComponent<SpriteRenderer>() : null;
        SpriteRenderer targetRenderer = target != null ? target.GetComponent<SpriteRenderer>() : null;

        // Moving pieces are lifted to the CANDY_SWAP sorting order so they draw above the rest of
        // the board while crossing; a SpriteRenderer is used in preference to a SortingGroup.
        if (source != null)
        {
            if (sourceRenderer != null)
            {
                sourceSortingOrder = sourceRenderer.sortingOrder;
                sourceRenderer.sortingOrder = SortingOrders.CANDY_SWAP;
            }
            else if (source.GetComponent<UnityEngine.Rendering.SortingGroup>() != null)
            {
                sourceSortingOrder = source.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder;
                source.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = SortingOrders.CANDY_SWAP;
            }
        }

        if (target != null)
        {
            if (targetRenderer != null)
            {
                targetSortingOrder = targetRenderer.sortingOrder;
                targetRenderer.sortingOrder = SortingOrders.CANDY_SWAP;
            }
            else if (target.GetComponent<UnityEngine.Rendering.SortingGroup>() != null)
            {
                targetSortingOrder = target.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder;
                target.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = SortingOrders.CANDY_SWAP;
            }
        }

        // Each piece moves to the other cell's background over the standard animation time plus
        // half a second, and the coroutine waits exactly that long before restoring anything.
        float duration = Constants.AnimationDuration + 0.5f;
        GameObject sourceBkg = board.GetBackground(cell1.row, cell1.col);
        GameObject targetBkg = board.GetBackground(cell2.row, cell2.col);


        if ( source != null )
        {
            source.transform.DOMove(targetBkg.transform.position, duration);
        }
        if ( target != null )
        {
            target.transform.DOMove(sourceBkg.transform.position, duration);
        }

        yield return new WaitForSeconds(duration);

        // The saved sorting orders are restored through the same component that was raised, then
        // both cells are unlocked.
        if (source != null)
        {
            if (sourceRenderer != null)
            {
                sourceRenderer.sortingOrder = sourceSortingOrder;
            }
            else if (source.GetComponent<UnityEngine.Rendering.SortingGroup>() != null)
            {
                source.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = sourceSortingOrder;
            }
        }

        if (target != null)
        {
            if (targetRenderer != null)
            {
                targetRenderer.sortingOrder = targetSortingOrder;
            }
            else if (target.GetComponent<UnityEngine.Rendering.SortingGroup>() != null)
            {
                target.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = targetSortingOrder;
            }
        }

        board.SetLocked(cell1.row, cell1.col, false);
        board.SetLocked(cell2.row, cell2.col, false);
    }


    /// <summary>
    /// The target is chosen and the shooter's bullet type read and advanced now; only the firing is
    /// deferred, with the shooter's position read when the closure runs.
    /// </summary>
    public void BattleShooterCallback(GameObject shooter)
    {
        
        GameObject target = board.GetBattleShooterTarget(shooter);


        // No target: nothing is queued, no bullet is advanced, and the shooter's charge is set to
        // 0.95 before returning.
        if (target == null)
        {
            shooter.GetComponent<NeoCharger>().SetCharge(0.95f);
            return;
        }
        // The type is read before ActivateNextBullet, so this shot uses the current bullet rather
        // than the next one.
        var type = shooter.GetComponent<BattleShooter>().GetBulletType();
        shooter.GetComponent<BattleShooter>().ActivateNextBullet();
        board.analyzer.AddCallback(() =>
        {
            board.candyOut.FireBattleBullet( shooter.GetComponent<Shape>().Row, shooter.GetComponent<Shape>().Column, target, type );
        });
    }

    public void BattleShooterKilledCallback(GameObject shooter)
    {
        Debug.Log("Battle shooter destroyed!");
    }

    /// <summary>
    /// The bomb's position is read before it is removed, then that cell is hidden at once rather
    /// than through the analyzer.
    /// </summary>
    public void BossBombChargedCallback(GameObject bomb)
    {
        int row = bomb.GetComponent<Shape>().Row;
        int col = bomb.GetComponent<Shape>().Column;
        board.candyOut.RemoveBossBomb(bomb);
        HideBossBombArea(row, col);
    }
}
