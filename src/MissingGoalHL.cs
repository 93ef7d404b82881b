/*
 * Points the player at level goals still left on the board. HighlightAll asks the goal manager for
 * the pending goals and, for each one, finds the matching shapes, tinted tiles or the boss. It
 * plays spark and shockwave effects on them and places a bobbing marker from hlPool above each
 * visible one. Markers are tracked in allHL so that a cell is never marked twice while its marker
 * is active, and each marker returns itself to the pool after its bob ends. Goals under bushes get
 * no marker; a helper box slides up instead, and CancelHighlight tears down all markers and the
 * box at once.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MissingGoalHL : MonoBehaviour
{
    public SessionBoard board;
    public GameObject detonatorSparks;
    public GameObject detonatorShockwave;
    public SuperPool hlPool;
    public GameObject helperBox;

    /// <summary>
    /// Filled by the goal manager on each HighlightAll and cleared by CancelHighlight.
    /// </summary>
    private List<SessionGoal> missingGoals = new List<SessionGoal>();
    /// <summary>
    /// Markers currently out of the pool; their PendingGoalHL row and column serve as the keys for
    /// duplicate checks.
    /// </summary>
    private List<GameObject> allHL = new List<GameObject>();

    public void Highlight(SessionGoal goal, bool allowedSounds)
    {
        bool needSound = false;

        List<GameObject> targets = null;

        switch (goal.type)
        {
            case SessionGoalManager.SessionGoalType.BOSS:
                GameObject boss = board.GetBossAsTarget();
                // The boss has no cell, so row and column -1 serve as its key in allHL.
                bool alreadyHighlighted = IsAlreadyHighlighted(-1, -1);
                Highlight(boss, Vector3.one, -1, -1, alreadyHighlighted);

                // This sound depends only on whether the boss was already marked, not on
                // allowedSounds.
                if (!alreadyHighlighted)
                    board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.FIND_GOALS);
                return;

            case SessionGoalManager.SessionGoalType.CRATE:
                targets = board.GetAllShapes(ShapeType.Crate);
                break;

            case SessionGoalManager.SessionGoalType.ROYAL_GOAL:
                targets = board.GetAllShapes(ShapeType.RoyalGoal);
                break;

            case SessionGoalManager.SessionGoalType.FISH:
                targets = board.GetAllShapes(ShapeType.SmellyFish);
                break;

            case SessionGoalManager.SessionGoalType.DOOR:
                targets = board.GetAllShapes(ShapeType.Door);
                break;

            case SessionGoalManager.SessionGoalType.GLOBE_FISH_1:
                targets = board.GetAllShapes(ShapeType.GlobeFish);
                break;

            case SessionGoalManager.SessionGoalType.GLOBE_FISH_2:
                targets = board.GetAllShapes(ShapeType.GlobeFish2);
                break;

            case SessionGoalManager.SessionGoalType.GLOBE_FISH_3:
                targets = board.GetAllShapes(ShapeType.GlobeFish3);
                break;

            case SessionGoalManager.SessionGoalType.GLOBE_FISH_4:
                targets = board.GetAllShapes(ShapeType.GlobeFish4);
                break;

            case SessionGoalManager.SessionGoalType.GOLDEN_EGG:
                targets = board.GetAllShapes(ShapeType.GoldenEgg);
                break;

            case SessionGoalManager.SessionGoalType.TINTABLE:
                targets = board.GetAllBackgrounds(BackgroundTileType.Tinted);
                break;
        }

        // Goal types without a case leave targets null and go straight to the sound check, which
        // then has nothing to play.
        if (targets != null && targets.Count > 0)
        {
            bool needHelper = false;

            foreach (GameObject target in targets)
            {
                // A target with neither a Shape nor a BackgroundTile keeps row -1 and is skipped.
                int row=-1, col=-1;
                if (target.GetComponent<Shape>() != null)
                {
                    row = target.GetComponent<Shape>().Row;
                    col = target.GetComponent<Shape>().Column;
                }
                else if (target.GetComponent<BackgroundTile>() != null)
                {
                    row = target.GetComponent<BackgroundTile>().Row;
                    col = target.GetComponent<BackgroundTile>().Column;
                }

                if (row > -1)
                {
                    // only shape on a non-bushed board is highlighted
                    if (!board.IsLeaf(row, col))
                    {
                        Debug.Log(string.Format("Pending goal {0} at {1}, {2}", goal.type, row, col));
                        GameObject bk = board.GetBackground(row, col);
                        bool alreadyHighlighted = IsAlreadyHighlighted(row, col);
                        // The background tile, not the shape itself, gives the marker its
                        // position, scaled to the board's cell size.
                        Highlight(bk, board.GetCellScale(), row, col, alreadyHighlighted);

                        // One sound covers every newly marked cell of this goal; cells that were
                        // already marked stay silent.
                        if (!alreadyHighlighted)
                            needSound = true;
                    }
                    // normal goal highlights only if they are visible
                    else
                    {
                        needHelper = true;
                    }
                }
            }

            // The helper box shows only when sounds are allowed, so silent refreshes never pop it
            // up.
            if (needHelper && allowedSounds)
            {
                Debug.Log("Some goals are hidden by bushes");
                ShowHelperBox();
            }
        }

        if (needSound && allowedSounds)
            board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.FIND_GOALS);
    }

    /// <summary>
    /// Inactive pool objects are skipped, so a marker that has finished and gone back to the pool
    /// no longer blocks a new one at its cell.
    /// </summary>
    private bool IsAlreadyHighlighted(int row, int col)
    {
        foreach (GameObject hl in allHL)
        {
            if (!hl.activeSelf)
                continue;

            if (hl.GetComponent<PendingGoalHL>().Row == row &&
                hl.GetComponent<PendingGoalHL>().Col == col)
                return true;
        }

        return false;
    }

    public void ShowHelperBox()
    {
        float posBottom = -4.68f;
        float duration = 1f;
        // Starts the box 5 units below its resting height, at y -9.68, then slides it up to -4.68
        // over one second while keeping its x.
        helperBox.transform.position = new Vector2(helperBox.transform.position.x, posBottom - 5f);
        helperBox.transform.DOMove(new Vector3(helperBox.transform.position.x, posBottom, 0f), duration);

        helperBox.SetActive(true);
    }

    private void HighlightAny(SessionGoal goal)
    {
        GameObject target = null;
        int row = -1;
        int col = -1;

        switch (goal.type)
        {
            case SessionGoalManager.SessionGoalType.CRATE:
                target = board.GetAnyShape(ShapeType.Crate);
                break;

            case SessionGoalManager.SessionGoalType.ROYAL_GOAL:
                target = board.GetAnyShape(ShapeType.RoyalGoal);
                break;

            case SessionGoalManager.SessionGoalType.FISH:
                target = board.GetAnyShape(ShapeType.SmellyFish);
                break;
        }

        if (target != null)
        {
            row = target.GetComponent<Shape>().Row;
            col = target.GetComponent<Shape>().Column;
            Debug.Log(string.Format("Missing goal {0} at {1}, {2}", goal.type, row, col));
        }
    }

    public void CancelHighlight()
    {
        missingGoals.Clear();

        // return all highlighted cells
        foreach (GameObject cell in allHL)
        {
            // Killing the bob first keeps its completion callback from later returning this object
            // to the pool again or editing allHL during this loop.
            SessionSequentiable sequentiable = cell.GetComponent<SessionSequentiable>();

            if (sequentiable != null && sequentiable.exitSequence != null)
            {
                sequentiable.exitSequence.Kill();
            }

            cell.ReturnToSuperPool();
        }

        // Cleared after the loop, because removing entries while iterating would throw.
        allHL.Clear();

        helperBox.SetActive(false);
    }

    public void HighlightAll()
    {
        HighlightAll(true);
    }

    /// <summary>
    /// With allowedSounds false the board is still marked, but the helper box stays hidden and only
    /// the boss case can still play a sound.
    /// </summary>
    public void HighlightAll(bool allowedSounds)
    {
        board.goals.LoadAllMissingGoals(missingGoals);
        foreach (SessionGoal goal in missingGoals)
        {
            Highlight(goal, allowedSounds);
        }
    }

    public void Highlight(GameObject bk, Vector3 scale, int row, int col, bool alreadyHighlighted)
    {
        // The spark and shockwave play on every call, even for a cell that is already marked;
        // their size follows the cell's x scale, so scale 0.8 gives sparks 4.8 and shockwave 1.6.
        GameObject spark = (GameObject)Instantiate(detonatorSparks, bk.transform.position, Quaternion.identity);
        spark.GetComponent<Detonator>().size = scale.x * 6f;
        spark.GetComponent<Detonator>().Explode();

        GameObject blast = (GameObject)Instantiate(detonatorShockwave, bk.transform.position, Quaternion.identity);
        blast.GetComponent<Detonator>().size = scale.x * 2f;
        blast.GetComponent<Detonator>().Explode();

        if (!alreadyHighlighted)
        {
            GameObject hlIcon = hlPool.GetObject();
            hlIcon.GetComponent<PendingGoalHL>().Row = row;
            hlIcon.GetComponent<PendingGoalHL>().Col = col;
            // A reused pool object may still carry tweens from an earlier use, so they are killed
            // before it is repositioned.
            hlIcon.transform.DOKill();
            hlIcon.transform.localScale = scale * 1.5f;
            // Raises the marker three quarters of a scaled cell height above the cell's center.
            float offset = SessionBoard.CELL_HEIGHT * scale.y * 0.75f;
            hlIcon.transform.position = new Vector2(bk.transform.position.x, bk.transform.position.y + offset);
            allHL.Add(hlIcon);

            SessionSequentiable exitable = hlIcon.GetComponent<SessionSequentiable>();

            Sequence sequence = DOTween.Sequence();
            exitable.exitSequence = sequence;
            float endY = hlIcon.transform.position.y - 0.1f * scale.y;
            // Twenty 0.2-second yoyo loops bob the marker 0.1 scaled units down and back for 4
            // seconds; with the 0.3-second pause, the marker leaves after 4.3 seconds.
            sequence.Append(hlIcon.transform.DOMoveY(endY, .2f).SetEase(Ease.Linear).SetLoops(20, LoopType.Yoyo));
            sequence.AppendInterval(0.3f);
            sequence.OnComplete(() =>
                {
                    hlIcon.ReturnToSuperPool();
                    allHL.Remove(hlIcon);
                }); 
            sequence.Play();
            // DOTween also kills a sequence after it completes, so exitSequence is cleared both on
            // a normal end and on cancellation.
            sequence.OnKill(() =>
                {
                    exitable.exitSequence = null;
                });
        }
    }
}
