/*
 * Plays the visual and sound side of removing things from a SessionBoard and of battle attacks.
 * Where an animation ends in a board change, it also updates the board grid, goals and cell locks.
 * Almost every effect takes an object from a SuperPool, builds a DOTween Sequence, stores it as
 * the object's exitSequence (or on a BackgroundTile), and returns the object to its pool in
 * OnComplete. BuildLayout must run before any removal, because it creates the per-shape candy
 * pools and the explosion pools that GetOut and Explode index into. It also resets every other
 * pool when a layout is rebuilt. Arc-shaped flights reuse waypoint array fields that each call
 * overwrites before starting its path.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class CandyOut : MonoBehaviour
{
    /// <summary>
    /// Duration of each half of the cell highlight: the tween to HL_COLOR and the tween back to
    /// white each take this long, 0.4 s in total.
    /// </summary>
    private readonly float HL_DELAY = 0.2f;
    /// <summary>
    /// Tint the background cell's material reaches at the peak of the highlight before it tweens
    /// back to white.
    /// </summary>
    private readonly Color HL_COLOR = new Color(0.74509805f, 1f, 0f);

    public SessionBoard board;
    /// <summary>
    /// Explosion sprites, one picked at random per removed candy; each distinct entry gets its own
    /// pool in ExplosionPools, keyed by the prefab itself.
    /// </summary>
    public GameObject[] ExplosionPrefabs;
    public SessionTrails battleAttackPool;
    public SessionTrails battleBossAttackPool;
    public SessionTrails battleBossAttackShooterPool;
    public SessionTrails battleBossAttackFrontalPool;
    public AnimationCurve cannonEase;
    public SuperPool doorAnimPool;
    public SuperPool coinsPool;
    public SuperPool shockwavePool;
    public SuperPool bossBombPool;
    public SuperPool bombExplosionPool;
    public SuperPool bossFishPool;
    public SuperPool starPool;
    public SuperPool sparksPool;
    public SuperPool repairerHammerPool;

    /// <summary>
    /// Maps each explosion prefab to the pool holding its instances; an entry is added only once
    /// per prefab, so later layouts reuse the same pools.
    /// </summary>
    private readonly Dictionary<GameObject, SuperPool> ExplosionPools = new Dictionary<GameObject, SuperPool>();
    /// <summary>
    /// One holder object per shape type, indexed by the integer value of Shape.Type; each carries a
    /// SuperPool, and ExitCandy parents its candy copies under it.
    /// </summary>
    private GameObject[] tilePools;
    /// <summary>
    /// Index into board.candySets of the set the candy pools currently hold; -1 until the first
    /// BuildLayout, which forces the first load.
    /// </summary>
    private int CurrentCandySet = -1;
    /// <summary>
    /// Set while PlaySoundSingleGuaranteed is inside its 0.1 s window; any call during that window
    /// plays nothing.
    /// </summary>
    private bool singleSoundPlaying;

    /// <summary>
    /// Three control points for the cannon ball path, refilled from cbwp1, cbwp2 and cbwp3 on every
    /// shot.
    /// </summary>
    private Vector3[] cannonBallWaypoints = new Vector3[3];
    private Vector3 cbwp1;
    private Vector3 cbwp2;
    private Vector3 cbwp3;

    /// <summary>
    /// Compared against a squared distance, so the real limit on target movement is 0.1 units (0.1
    /// squared is 0.01).
    /// </summary>
    private const float MovementThresholdChange = 0.01f;

    /// <summary>
    /// Waypoints for the boss bomb arc, overwritten each time a bomb is thrown onto the board.
    /// </summary>
    private Vector3[] bombWaypoints = new Vector3[3];
    private Vector3 bombwp1;
    private Vector3 bombwp2;
    private Vector3 bombwp3;

    /// <summary>
    /// Waypoints for the boss fish arc, overwritten by each fish attack.
    /// </summary>
    private Vector3[] battleFishWaypoints = new Vector3[3];
    private Vector3 bfwp1;
    private Vector3 bfwp2;
    private Vector3 bfwp3;

    /// <summary>
    /// Prepares all pools for the current layout. Call it before any removal or attack effect, so
    /// the lookups into tilePools and ExplosionPools find their entries.
    /// </summary>
    public void BuildLayout()
    {
        // The first call creates the type holders; later calls instead return every candy copy
        // still parented under them.
        if (tilePools == null)
        {
            tilePools = new GameObject[SessionBoard.SHAPES_TYPE_COUNT];

            for (int i = 0; i < SessionBoard.SHAPES_TYPE_COUNT; i++)
            {
                // Pool names count from 1, so the pool for shape type 0 is CandyOutPool1.
                tilePools[i] = new GameObject("CandyOutPool" + (i + 1));
                tilePools[i].transform.SetParent(gameObject.transform);
                tilePools[i].AddComponent<SuperPool>();
            }
        }
        else
        {
            ReturnAllCandies();
        }

        // Prefabs are swapped only when the tile set changes. Example: set 2 followed by set 2
        // keeps the warm pools, while set 2 followed by set 3 clears each pool and points it at
        // the set-3 prefab with the same shape index.
        if (CurrentCandySet == -1 || CurrentCandySet != board.layout.TileSet)
        {
            for (int i = 0; i < SessionBoard.SHAPES_TYPE_COUNT; i++)
            {
                SuperPool pool = tilePools[i].GetComponent<SuperPool>();
                // Each pool is cleared and then given the prefab at the same index in the new
                // set's CandyPrefabs, so shape type i keeps mapping to pool i.
                pool.Clear();

                pool.SetPrefab(board.candySets[board.layout.TileSet].CandyPrefabs[i]);
            }

            CurrentCandySet = board.layout.TileSet;
        }

        BuildExplosionPools();

        // Every trail and effect pool is reset on every call, not only on the first.
        battleAttackPool.Restart();
        battleBossAttackPool.Restart();
        battleBossAttackShooterPool.Restart();
        battleBossAttackFrontalPool.Restart();

        doorAnimPool.RecollectAll();
        coinsPool.RecollectAll();
        shockwavePool.RecollectAll();
        bossBombPool.RecollectAll();
        bombExplosionPool.RecollectAll();
        bossFishPool.RecollectAll();
        starPool.RecollectAll();
        sparksPool.RecollectAll();
        repairerHammerPool.RecollectAll();
        
        // Cleared so the first wall-break sound after a rebuild plays, whatever state the previous
        // layout left the guard in.
        singleSoundPlaying = false;
    }

    /// <summary>
    /// Registers a pool for each explosion prefab not yet in ExplosionPools. A prefab that is
    /// already registered instead triggers ReturnAllExplosions, which pulls back instances of every
    /// registered prefab. New pools are numbered from 1 in the order they are created within this
    /// call.
    /// </summary>
    private void BuildExplosionPools()
    {
        int i = 0;
        foreach (GameObject e in ExplosionPrefabs)
        {
            if (!ExplosionPools.ContainsKey(e))
            {
                GameObject explosionPool = new GameObject("CandyOutExplosionPool" + ++i);
                explosionPool.transform.SetParent(gameObject.transform);
                SuperPool pool = explosionPool.AddComponent<SuperPool>();

                pool.SetPrefab(e);
                // Keyed by the prefab object, so a prefab listed twice still gets a single pool.
                ExplosionPools.Add(e, pool);
            }
            else
            {
                ReturnAllExplosions();
            }
        }
    }

    /// <summary>
    /// Returns every candy copy found as a child of the type holders; ExitCandy parents each copy
    /// there, which is what makes them findable.
    /// </summary>
    private void ReturnAllCandies()
    {
        for (int i = 0; i < SessionBoard.SHAPES_TYPE_COUNT; i++)
        {
            foreach (Transform t in tilePools[i].gameObject.transform)
            {
                t.gameObject.ReturnToSuperPool();
            }
        }
    }

    /// <summary>
    /// Same for explosion instances, found as children of each pool object, where Explode parents
    /// them.
    /// </summary>
    private void ReturnAllExplosions()
    {
        foreach (GameObject e in ExplosionPrefabs)
        {
            if (ExplosionPools.ContainsKey(e))
            {
                foreach (Transform t in ExplosionPools[e].gameObject.transform)
                {
                    t.gameObject.ReturnToSuperPool();
                }
            }
        }
    }

    /// <summary>
    /// Removal effect for a matched candy: a random explosion and a cell flash at the candy's grid
    /// cell, plus a pooled copy that jumps and fades away. The candy itself is left untouched, so
    /// the caller still owns its removal from the board. Explode and HighlightCell read its Shape
    /// Row and Column; ExitCandy reads its transform.
    /// </summary>
    public void GetOut(GameObject candy)
    {
        Explode(candy);
        HighlightCell(candy);
        ExitCandy(candy);
    }

    /// <summary>
    /// Takes a copy from the pool matching the candy's shape type and places it exactly over the
    /// original, so the copy can animate while the original is freed at once.
    /// </summary>
    private void ExitCandy(GameObject candy)
    {
        // The shape type value doubles as the index into tilePools.
        int type = (int) candy.GetComponent<Shape>().Type;
        if (type >= tilePools.Length)
        {
            Debug.Log(string.Format("CRITICAL ERROR: Out-of-bounds index type. Index: {0}, pool size: {1}, Shape Type: {2}", type, tilePools.Length, candy.GetComponent<Shape>().Type));
        }
        GameObject pool = tilePools[type];
        GameObject candyCopy = (pool.GetComponent<SuperPool>()).GetObject();
        // ShapeReturnedToPool is added only when absent, so a reused copy never gets a second one.
        if (candyCopy.GetComponent<ShapeReturnedToPool>() == null)
        {
            candyCopy.AddComponent<ShapeReturnedToPool>();
        }

        // Parenting under the type holder lets ReturnAllCandies find the copy if a layout is
        // rebuilt while it is still flying.
        candyCopy.transform.SetParent(pool.transform);
        candyCopy.transform.position = candy.transform.position;
        candyCopy.transform.rotation = candy.transform.rotation;
        candyCopy.transform.localScale = candy.transform.localScale;

        ShowExitCandy(candyCopy);
    }

    /// <summary>
    /// Sends an exiting candy copy on a single hop to a point 1 to 3 units lower and up to 1 unit
    /// to either side while it fades, then returns it to its pool. The sequence is stored as
    /// exitSequence on the copy's SessionSequentiable.
    /// </summary>
    private void ShowExitCandy(GameObject candy)
    {
        candy.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CANDY_OUT;
        candy.GetComponent<SpriteRenderer>().color = Color.white;

        Vector2 destination = candy.transform.position +
                              new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, -3f));
        Sequence sequence = DOTween.Sequence();
        candy.GetComponent<SessionSequentiable>().exitSequence = sequence;

        // Passed to DOJump as the jump power, so it sets a hop height of 1.5 units; the jump
        // itself lasts 1 s.
        float outTime = 1.5f;
        BoxCollider2D collider = candy.GetComponent<BoxCollider2D>();

        if (collider != null)
        {
            // Collider off so the exiting copy no longer takes part in 2D physics queries.
            collider.enabled = false;
        }

        // The jump and a 1 s fade run together, so the copy is fully faded and back in its pool
        // after 1 s.
        sequence.Append(candy.GetComponent<Shape>().transform.DOJump(destination, outTime, 1, 1f))
                .Join(candy.GetComponent<SpriteRenderer>().DOFade(0, 1f))
                .OnComplete(() => { candy.ReturnToSuperPool(); });

        sequence.Play();
    }

    /// <summary>
    /// Uniform pick: Random.Range with int bounds excludes the upper bound, so every index from 0
    /// to Length-1 can come out. Requires at least one prefab.
    /// </summary>
    private GameObject GetRandomExplosion()
    {
        return ExplosionPrefabs[Random.Range(0, ExplosionPrefabs.Length)];
    }

    /// <summary>
    /// explosionBase must be an entry registered by BuildExplosionPools; otherwise the dictionary
    /// indexer throws KeyNotFoundException.
    /// </summary>
    public GameObject GetExplosionInstance(GameObject explosionBase)
    {
        return ExplosionPools[explosionBase].GetObject();
    }

    /// <summary>
    /// Places a random explosion over the candy's background cell at four times the cell scale,
    /// drawn at the CANDY_OUT_EXPLOSION order. It goes back to its pool after
    /// Constants.ExplosionDuration through a coroutine rather than a tween.
    /// </summary>
    private void Explode(GameObject candy)
    {
        GameObject explosion = GetRandomExplosion();
        GameObject explosionCopy = GetExplosionInstance(explosion);

        if (explosionCopy.GetComponent<ShapeReturnedToPool>() == null)
        {
            explosionCopy.AddComponent<ShapeReturnedToPool>();
        }

        explosionCopy.transform.SetParent(ExplosionPools[explosion].gameObject.transform);

        int row = candy.GetComponent<Shape>().Row;
        int column = candy.GetComponent<Shape>().Column;
        explosionCopy.transform.position = board.GetBackground(row, column).transform.position;

        explosionCopy.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CANDY_OUT_EXPLOSION;

        explosionCopy.transform.localScale = board.GetCellScale() * 4f;
        StartCoroutine(DelayedPoolReturn(explosionCopy, Constants.ExplosionDuration));
    }

    /// <summary>
    /// Runs as a coroutine on this MonoBehaviour, so deactivating or destroying this GameObject
    /// before the wait ends also skips the pool return.
    /// </summary>
    IEnumerator DelayedPoolReturn(GameObject pooledObject, float time)
    {
        yield return new WaitForSeconds(time);
        pooledObject.ReturnToSuperPool();
    }

    /// <summary>
    /// Flashes the candy's background cell: the material tint goes to HL_COLOR in 0.2 s and back to
    /// white in 0.2 s. Reading renderer.material gives the cell its own material instance, so only
    /// that cell changes color. Cells whose shader has no _Color property are left alone, since
    /// DOColor would have no property to drive.
    /// </summary>
    private void HighlightCell(GameObject candy)
    {
        int row = candy.GetComponent<Shape>().Row;
        int column = candy.GetComponent<Shape>().Column;
        SpriteRenderer cell = board.GetBackground(row, column).GetComponent<SpriteRenderer>();

        if (!cell.material.HasProperty("_Color"))
        {
            return;
        }

        Sequence sequence = DOTween.Sequence();

        sequence.Append(cell.material.DOColor(HL_COLOR, HL_DELAY));
        sequence.Append(cell.material.DOColor(Color.white, HL_DELAY));
        sequence.Play();
        // The sequence is kept on the cell's BackgroundTile as ColorTweenSequence, replacing any
        // earlier reference there.
        board.GetBackground(row, column).GetComponent<BackgroundTile>().ColorTweenSequence = sequence;
    }

    /// <summary>
    /// Breaks every crate in the list. Goals are credited for the whole list up front. Each crate
    /// then gets its effects and sound, is removed from the board at once, and returns to its pool
    /// after 2 s. Each tuple is (row, column), and each cell must hold an object with
    /// ChildrenMemory, Explodable, ExplosionForce and SessionSequentiable.
    /// </summary>
    public void RemoveCrate(List<(int, int)> NeighborCrates)
    {
        board.goals.Conquered(NeighborCrates);


        foreach (var (currentRow, currentColumn) in NeighborCrates)
        {
            GameObject crate = board[currentRow, currentColumn];
            board.sfx1.Play(SFX1.Types.CRATE, crate);

            board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.CRATE_EXPLOSION);
            ChildrenMemory crateChildrenMemory = crate.GetComponent<ChildrenMemory>();
            // Saved before explode changes the crate, and restored from this save just before the
            // crate goes back to its pool.
            crateChildrenMemory.Save();

            crate.GetComponent<Explodable>().explode();
            crate.GetComponent<ExplosionForce>().doExplosion(crate.transform.position);

            SessionSequentiable crateSequentiable = crate.GetComponent<SessionSequentiable>();
            Sequence sequence = DOTween.Sequence();
            crateSequentiable.exitSequence = sequence;

            // The sequence animates nothing; it only delays the restore and the pool return by 2
            // s.
            sequence.AppendInterval(2f);
            sequence.OnComplete(() =>
            {
                crateChildrenMemory.Restore();
                crate.ReturnToSuperPool();
            });

            sequence.Play();

            // Removed from the board now, while the object stays in the scene until the sequence
            // ends.
            board.Remove(crate);
        }
    }

    /// <summary>
    /// Same break-apart treatment as a crate, for the single object at (row, col); FireCannonBall
    /// also calls it when a ball lands. Unlike RemoveCrate it credits no goal, and it plays
    /// EXPLODING_ROCK once the sequence has started.
    /// </summary>
    public void DestroyRock(int row, int col)
    {
        GameObject rock = board[row, col];
        board.sfx1.Play(SFX1.Types.CRATE, rock);
        ChildrenMemory rockChildrenMemory = rock.GetComponent<ChildrenMemory>();
        rockChildrenMemory.Save();

        rock.GetComponent<Explodable>().explode();
        rock.GetComponent<ExplosionForce>().doExplosion(rock.transform.position);

        SessionSequentiable rockSequentiable = rock.GetComponent<SessionSequentiable>();
        Sequence sequence = DOTween.Sequence();
        rockSequentiable.exitSequence = sequence;

        sequence.AppendInterval(2f);
        sequence.OnComplete(() =>
        {
            rockChildrenMemory.Restore();
            rock.ReturnToSuperPool();
        });
        sequence.Play();

        board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.EXPLODING_ROCK);

        board.Remove(rock);
    }

    /// <summary>
    /// Replaces a door with a pooled door animation at the same position and scale, which grows to
    /// 10.5 over 3 s and then returns to its pool. The door itself is credited to goals, returned
    /// to its pool and removed from the board immediately. Its transform is read first, so the
    /// animation starts where the door stood.
    /// </summary>
    public void RemoveDoor(int row, int col)
    {
        GameObject doorAnim = doorAnimPool.GetObject();
        doorAnim.transform.position = board[row, col].transform.position;
        doorAnim.transform.localScale = board[row, col].transform.localScale;

        Sequence sequence = DOTween.Sequence();
        doorAnim.GetComponent<SessionSequentiable>().exitSequence = sequence;

        sequence.Append(doorAnim.transform.DOScale(new Vector3(10.5f, 10.5f, 10.5f), 3f));
        sequence.OnComplete(() =>
        {
            doorAnim.ReturnToSuperPool();
        });
        sequence.Play();

        board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.DOOR);

        GameObject door = board[row, col];
        board.goals.Conquered(door);
        door.ReturnToSuperPool();
        board.Remove(door);
    }

    /// <summary>
    /// Credits goals, then lets the object jump and fade out while it is removed from the board at
    /// once.
    /// </summary>
    public void RemoveObject(int row, int col)
    {
        GameObject obj = board[row, col];
        board.goals.Conquered(obj);
        ShowExit_1(obj);
        board.Remove(obj);
    }

    /// <summary>
    /// Like RemoveObject but credits no goal, and handles objects drawn through a SortingGroup by
    /// fading every child SpriteRenderer.
    /// </summary>
    public void RemoveObjectExt(int row, int col)
    {
        GameObject obj = board[row, col];
        ShowExit_Ext(obj);
        board.Remove(obj);
    }

    /// <summary>
    /// Does nothing when the cell has no breakable wall. Otherwise the wall leaves the board first
    /// and then animates away. The sound goes through the single-play guard, so several walls
    /// broken within 0.1 s play it once.
    /// </summary>
    public void RemoveWallBreak(int row, int col)
    {
        GameObject wall = board.GetWallBreak(row, col);
        if (wall != null)
        {
            board.RemoveWallBreak(row, col);
            ShowExit_WallBreak(wall);
            StartCoroutine(PlaySoundSingleGuaranteed(SessionsAudioManager.MiscType.BREAKABLE_WALL_REMOVED));
        }
    }

    /// <summary>
    /// Plays a sound at most once per 0.1 s window. The first call sets the flag and plays; calls
    /// within the window exit at once; the flag clears after 0.1 s. Example: walls broken at 0.00 s
    /// and 0.05 s give one sound, and a third at 0.15 s gives another.
    /// </summary>
    IEnumerator PlaySoundSingleGuaranteed(SessionsAudioManager.MiscType audioType)
    {
        if (singleSoundPlaying)
        {
            yield break;
        }

        singleSoundPlaying = true;
        board.sound.PlaySoundMisc(audioType);
        yield return new WaitForSeconds(0.1f);
        singleSoundPlaying = false;
    }

    /// <summary>
    /// Hides the bomb's linked objects, shows a shockwave where it stands, sends it off with a jump
    /// and fade, and drops it from the board.
    /// </summary>
    public void RemoveBossBomb(GameObject bomb)
    {
        if (bomb.GetComponent<HideParticlesOnRemove>() != null)
        {
            foreach (GameObject link in bomb.GetComponent<HideParticlesOnRemove>().linked)
            {
                link.SetActive(false);
            }
        }

        ShowShockwave(bomb);
        ShowExit_BossBomb(bomb);

        board.Remove(bomb);
    }

    public void RemoveLeaf(int row, int col)
    {
        GameObject leaf = board.GetLeaf(row, col);
        if (leaf != null)
        {
            board.RemoveLeaf(row, col);
            ShowExit_Leaf(leaf);
        }
    }

    /// <summary>
    /// Only fades the sprite over 1.5 s; the cat is neither pooled nor removed from the board here.
    /// </summary>
    public void RemoveCatFromBattle(GameObject cat)
    {
        cat.GetComponent<SpriteRenderer>().DOFade(0, 1.5f);
    }

    /// <summary>
    /// The cell's background object is fetched before SetDefaultBackground runs, so the object
    /// animated away and whose linked objects are hidden is the one that was there.
    /// </summary>
    public void RemoveBackgroundObject(int row, int col)
    {
        GameObject background = board.GetBackground(row, col);
        board.SetDefaultBackground(row, col, false);
        ShowExit_Background(background);
        if (background.GetComponent<HideParticlesOnRemove>() != null)
        {
            foreach (GameObject link in background.GetComponent<HideParticlesOnRemove>().linked)
            {
                link.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Plays the hammer over a cell and calls onTurnipRemoved partway through. The HAMMER sound
    /// plays at once, and the callback runs after the hammer's HammerAnimationDelay. doneDelay plus
    /// 0.1 s later, the hammer returns to its pool and HAMMER_DONE plays. Example: delays of 0.5
    /// and 0.3 put the callback at 0.5 s and the end at 0.9 s.
    /// </summary>
    public void ShowTurnipRemotion(int row, int col, OnDone onTurnipRemoved)
    {
        board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.HAMMER);
        GameObject background = board.GetBackground(row, col);
        GameObject hammer = repairerHammerPool.GetObject();
        hammer.transform.position = background.transform.position;
        hammer.transform.localScale = background.transform.localScale;
        float hammerDelay = hammer.GetComponent<HammerMaster>().HammerAnimationDelay;
        float doneDelay = hammer.GetComponent<HammerMaster>().SFXDoneDelay;
        
        hammer.GetComponent<HammerMaster>().Activate();

        Sequence sequence = DOTween.Sequence();
        hammer.GetComponent<SessionSequentiable>().exitSequence = sequence;

        sequence.AppendInterval(hammerDelay);
        sequence.AppendCallback(() => { onTurnipRemoved(); });

        sequence.AppendInterval(doneDelay + 0.1f);
        sequence.OnComplete(() => {
            hammer.ReturnToSuperPool();
            board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.HAMMER_DONE);
        });

        sequence.Play();
    }

    /// <summary>
    /// Normal stars live in the board grid and Secret stars in the background layer, so each is
    /// taken from its own store and pooled immediately; both play GOT_STAR. StarType.Other removes
    /// nothing and shows no effect; every other value gets the star effect.
    /// </summary>
    public void RemoveStar(int row, int col, StarType type)
    {
        if (type == StarType.Normal)
        {
            GameObject star = board[row, col];
            
            board.Remove(star);
            star.ReturnToSuperPool();
            
            board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.GOT_STAR);
        }
        else if (type == StarType.Secret)
        {
            GameObject star = board.GetBackground(row, col);
            
            board.SetDefaultBackground(row, col, false);
            star.ReturnToSuperPool();

            board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.GOT_STAR);
        }

        if (type != StarType.Other)
        {
            ShowStarSFX(row, col);
        }
    }
    
    /// <summary>
    /// Flies a separate pooled star from the cell. It rises two cell heights in 1 s while scaling
    /// to 2.5 with an elastic ease and turning 360 degrees in 0.7 s. A Join after AppendInterval
    /// attaches to the interval, so the 2.5 s fade starts at 1.0 s and the sequence ends at 3.5 s,
    /// returning the star. Sparks are inserted at 0.5 s, and a shockwave plays at the start.
    /// </summary>
    private void ShowStarSFX(int row, int col)
    {
        GameObject background = board.GetBackground(row, col);
        GameObject star = starPool.GetObject();
        star.transform.position = background.transform.position;
        star.transform.localRotation = Quaternion.Euler(0, 0, 0);
        star.transform.localScale = board.GetCellScale();
        star.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.ABOVE_ALL;

        if (star.GetComponent<ShapeReturnedToPool>() == null)
        {
            star.AddComponent<ShapeReturnedToPool>();
        }

        star.transform.SetParent(starPool.gameObject.transform);

        ShowShockwave(star);

        var destination = (Vector2) star.transform.position +
                          new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, -3f));
        Sequence sequence = DOTween.Sequence();
        star.GetComponent<SessionSequentiable>().exitSequence = sequence;

        // Two cell heights up: with a cell scale y of 0.8 the star rises 1.6 units.
        var gotoY = star.transform.position.y + 2f * board.GetCellScale().y;

        sequence.Append(star.transform.DOMoveY(gotoY, 1f))
            .Join(star.transform.DOScale(2.5f, 1f).SetEase(Ease.InOutElastic))
            .Join(star.transform.DORotate(new Vector3(0, 0, 360), 0.7f, RotateMode.LocalAxisAdd))
            .AppendInterval(0.2f)
            .Join(star.GetComponent<SpriteRenderer>().DOFade(0, 2.5f))
            .InsertCallback(0.5f, () =>
            {
                ShowSparks(star);
            })
            .OnComplete(() =>
            {
                star.ReturnToSuperPool();
            });

        sequence.Play();
    }
    
    /// <summary>
    /// Generic exit for board objects: drawn at the CANDY_OUT order, tint reset, collider off,
    /// attached particle systems hidden. It then makes a 1.5-unit hop lasting 1 s with a 2 s fade,
    /// and returns to its pool at 2 s, when the longer fade ends.
    /// </summary>
    private void ShowExit_1(GameObject obj)
    {
        obj.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CANDY_OUT;
        obj.GetComponent<SpriteRenderer>().color = Color.white;

        Vector2 destination = obj.transform.position +
                              new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, -3f));
        Sequence sequence = DOTween.Sequence();
        obj.GetComponent<SessionSequentiable>().exitSequence = sequence;

        float outTime = 1.5f;
        BoxCollider2D collider = obj.GetComponent<BoxCollider2D>();

        if (collider != null)
        {
            collider.enabled = false;
        }

        if (obj.GetComponent<AttachedParticles>() != null)
        {
            foreach (ParticleSystem p in obj.GetComponent<AttachedParticles>().systems)
            {
                p.gameObject.SetActive(false);
            }
        }

        sequence.Append(obj.transform.DOJump(destination, outTime, 1, 1f))
            .Join(obj.GetComponent<SpriteRenderer>().DOFade(0, 2f))
            .OnComplete(() => { obj.ReturnToSuperPool(); });

        sequence.Play();
    }

    /// <summary>
    /// The sorting path is chosen once. With a SortingGroup, the group is reordered and every child
    /// sprite fades. Otherwise the object's own SpriteRenderer is reordered, reset to white and
    /// faded. The hop is the same as in ShowExit_1.
    /// </summary>
    private void ShowExit_Ext(GameObject obj)
    {
        SortingGroup objSortingGroup = obj.GetComponent<SortingGroup>();

        if (objSortingGroup != null)
        {
            objSortingGroup.sortingOrder = SortingOrders.CANDY_OUT;
        }
        else
        {
            obj.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CANDY_OUT;
            obj.GetComponent<SpriteRenderer>().color = Color.white;
        }

        Vector2 destination = obj.transform.position +
                              new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, -3f));
        Sequence sequence = DOTween.Sequence();
        obj.GetComponent<SessionSequentiable>().exitSequence = sequence;

        float outTime = 1.5f;
        BoxCollider2D collider = obj.GetComponent<BoxCollider2D>();

        if (collider != null)
        {
            collider.enabled = false;
        }

        if (objSortingGroup != null)
        {
            sequence.Append(obj.transform.DOJump(destination, outTime, 1, 1f));

            // GetComponentsInChildren also returns a SpriteRenderer on the root object, so it
            // fades along with the children.
            foreach (SpriteRenderer spr in obj.GetComponentsInChildren<SpriteRenderer>())
            {
                sequence.Join(spr.DOFade(0, 2f));
            }
        }
        else
        {
            sequence.Append(obj.transform.DOJump(destination, outTime, 1, 1f))
                .Join(obj.GetComponent<SpriteRenderer>().DOFade(0, 2f));
        }

        sequence.OnComplete(() => { obj.ReturnToSuperPool(); });

        sequence.Play();
    }

    /// <summary>
    /// Wall exit keeps the WALL sorting order instead of CANDY_OUT; otherwise it uses the same hop
    /// and 2 s fade as ShowExit_1.
    /// </summary>
    private void ShowExit_WallBreak(GameObject obj)
    {
        obj.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.WALL;
        obj.GetComponent<SpriteRenderer>().color = Color.white;

        Vector2 destination = obj.transform.position +
                              new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, -3f));
        Sequence sequence = DOTween.Sequence();
        obj.GetComponent<SessionSequentiable>().exitSequence = sequence;

        float outTime = 1.5f;
        BoxCollider2D collider = obj.GetComponent<BoxCollider2D>();

        if (collider != null)
        {
            collider.enabled = false;
        }

        sequence.Append(obj.transform.DOJump(destination, outTime, 1, 1f))
            .Join(obj.GetComponent<SpriteRenderer>().DOFade(0, 2f))
            .OnComplete(() => { obj.ReturnToSuperPool(); });

        sequence.Play();
    }

    /// <summary>
    /// Leaf exit, also drawn at the WALL order, with the same hop and fade.
    /// </summary>
    private void ShowExit_Leaf(GameObject obj)
    {
        obj.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.WALL;
        obj.GetComponent<SpriteRenderer>().color = Color.white;

        Vector2 destination = obj.transform.position
                              + new Vector3(Random.Range(-1f, 1f),
                                  Random.Range(-1f, -3f));
        Sequence sequence = DOTween.Sequence();
        obj.GetComponent<SessionSequentiable>().exitSequence = sequence;

        float outTime = 1.5f;
        BoxCollider2D collider = obj.GetComponent<BoxCollider2D>();

        if (collider != null)
        {
            collider.enabled = false;
        }

        sequence.Append(obj.transform.DOJump(destination, outTime, 1, 1f))
            .Join(obj.GetComponent<SpriteRenderer>().DOFade(0, 2f))
            .OnComplete(() => { obj.ReturnToSuperPool(); });

        sequence.Play();
    }

    /// <summary>
    /// Background exit; stores the sequence on BackgroundTile.ExitSequence instead of a
    /// SessionSequentiable.
    /// </summary>
    private void ShowExit_Background(GameObject obj)
    {
        obj.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CANDY_OUT;
        obj.GetComponent<SpriteRenderer>().color = Color.white;

        Vector2 destination = obj.transform.position +
                              new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, -3f));
        Sequence sequence = DOTween.Sequence();
        obj.GetComponent<BackgroundTile>().ExitSequence = sequence;

        float outTime = 1.5f;
        BoxCollider2D collider = obj.GetComponent<BoxCollider2D>();

        if (collider != null)
        {
            collider.enabled = false;
        }

        sequence.Append(obj.transform.DOJump(destination, outTime, 1, 1f))
            .Join(obj.GetComponent<SpriteRenderer>().DOFade(0, 2f))
            .OnComplete(() => { obj.ReturnToSuperPool(); });

        sequence.Play();
    }

    /// <summary>
    /// Shoots a cannon ball from a source cell to a target cell along a three-point arc lasting 1
    /// s, then destroys the object at the target with DestroyRock. Logs and does nothing when the
    /// ball cannot be created or the target has no background. The source cell must hold an object
    /// with NeoCharger, whose icon gets a punch-scale as the shot leaves.
    /// </summary>
    public void FireCannonBall(int sourceRow, int sourceCol, int targetRow, int targetCol)
    {
        GameObject ball = board.CreateCannonBall(sourceRow, sourceCol);
        GameObject target = board.GetBackground(targetRow, targetCol);

        if (ball == null || target == null)
        {
            Debug.LogWarning(string.Format("Cannon ball with null source or target background. {0},{1} -> {2},{3}", sourceRow, sourceCol, targetRow, targetCol));
            if (ball != null)
            {
                ball.ReturnToSuperPool();
            }
            return;
        }
        
        board[sourceRow, sourceCol].GetComponent<NeoCharger>().Icon.transform.DOPunchScale(new Vector3(0.5f, 0.5f, 0.5f), 0.5f, 10, 1);

        Vector2 destination = target.transform.position;
        Sequence sequence = DOTween.Sequence();
        ball.GetComponent<SessionSequentiable>().exitSequence = sequence;

        cbwp1.Set(ball.transform.position.x, ball.transform.position.y, 0);

        var ballY = ball.transform.position.y;
        var destinationY = destination.y;

        // The apex sits 2 units above the higher of the two ends, halfway across. Example: a ball
        // at (0, 1) aiming at (4, 3): 1 is not above 3, so the middle point is (2, 5).
        var waypoint2 = ballY > destinationY ? ballY + 2 : destinationY + 2;
        cbwp2.Set((ball.transform.position.x + destination.x) * 0.5f, waypoint2, 0);

        cbwp3.Set(destination.x, destination.y, 0);

        cannonBallWaypoints.SetValue(cbwp1, 0);
        cannonBallWaypoints.SetValue(cbwp2, 1);
        cannonBallWaypoints.SetValue(cbwp3, 2);

        board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.CANNON);

        // SetEase is chained on the Sequence returned by Append, so cannonEase shapes the whole
        // sequence rather than only the path tween.
        sequence.Append(ball.transform.DOPath(cannonBallWaypoints, 1, PathType.CatmullRom)).SetEase(cannonEase);

        sequence.OnComplete(() =>
        {
            ball.ReturnToSuperPool();
            // The ball returns first; DestroyRock then needs an object at the target cell that
            // carries the components it uses.
            DestroyRock(targetRow, targetCol);
        });

        sequence.Play();
    }

    /// <summary>
    /// Fires a bullet from a source cell straight at a boss object over 1 s and applies the damage
    /// on arrival. The shooter attack weight is read when the shot is fired, so changes during the
    /// flight do not affect it. The target must carry SessionBoss. Logs and stops if the bullet
    /// could not be created or the target is null.
    /// </summary>
    public void FireBattleBullet(int sourceRow, int sourceCol, GameObject target, BattleBullet.BattleBulletType bulletType)
    {
        GameObject bullet = board.CreateBattleBullet(sourceRow, sourceCol);
        
        if (bullet == null || target == null)
        {
            Debug.LogWarning(string.Format("Battle bullet with null source or target. {0},{1}", sourceRow, sourceCol));
            return;
        }

        board.sfx1.Play(SFX1.Types.BULLET_FIRED, board[sourceRow, sourceCol]);
        board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.BULLET_FIRED);

        bullet.GetComponent<BattleBullet>().Activate(bulletType);
        var bulletAttack = board.player.GetShooterAttackWeight();
        
        Vector2 destination = target.transform.position;
        Sequence sequence = DOTween.Sequence();
        bullet.GetComponent<SessionSequentiable>().exitSequence = sequence;

        sequence.Append(bullet.transform.DOMove(destination, 1, false));
        sequence.OnComplete(() =>
        {
            bullet.ReturnToSuperPool();
            target.GetComponent<SessionBoss>().Damage(bulletAttack, bulletType);
        });

        sequence.Play();
    }

    /// <summary>
    /// Draws an attack trail from source to target and damages the boss when it lands. The regular
    /// attack weight is read at landing, and the hit effect plays only when Damage returns true.
    /// </summary>
    public void FireBattleRegularAttack(GameObject source, GameObject target)
    {
        battleAttackPool.ShowTrail(source, target, () =>
        {
            if (board.boss.Damage(board.player.GetRegularAttackWeight()))
            {
                board.boss.SimpleHitSFX();
            }
        });
    }

    /// <summary>
    /// Cell overload: uses the cell's background object as the trail's start.
    /// </summary>
    public void FireBattleRegularAttack(int sourceRow, int sourceCol, GameObject target)
    {
        GameObject background = board.GetBackground(sourceRow, sourceCol);
        FireBattleRegularAttack(background, target);
    }

    /// <summary>
    /// Direct boss attack: the target always takes attackPower once the trail lands, with no check
    /// of whether it moved.
    /// </summary>
    public void FireBattleEnemyAttack(GameObject target, int attackPower)
    {
        board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.BOSS_ATTACK_DIRECT);
        battleBossAttackPool.ShowTrail(board.boss.gameObject, target, 0, 0, 0, 0.5f,
            () => { target.GetComponent<SessionPlayer>().Damage(attackPower); });
    }

    /// <summary>
    /// Boss attack that can miss: the trail aims at target, but damagedTarget takes the damage only
    /// if no avatar is moving when the trail lands and target has moved less than 0.1 units since
    /// launch. Example: a move of 0.05 units gives 0.0025, under 0.01, so it hits; a move of 0.2
    /// gives 0.04 and misses. On a hit, the Effekseer emitter under target plays.
    /// </summary>
    public void FireBattleEnemyAttack(GameObject target, GameObject damagedTarget, int attackPower)
    {
        board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.BOSS_ATTACK);
        
        Vector3 originalTargetPosition = target.transform.position;
        battleBossAttackPool.ShowTrail(board.boss.gameObject, target, 0, 0, 0, 1.5f,
            () =>
            {
                if (!board.analyzer.IsMovingAvatar())
                {
                    if ((target.transform.position - originalTargetPosition).sqrMagnitude < MovementThresholdChange)
                    {
                        damagedTarget.GetComponent<SessionPlayer>().Damage(attackPower);
                        target.GetComponentInChildren<Effekseer.EffekseerEmitter>().Play();
                    }
                }
            });
    }

    /// <summary>
    /// Boss attack on a shooter: when the trail lands, its BattleShooter takes attackPower and
    /// plays its hit effect, with no miss check.
    /// </summary>
    public void FireBattleEnemyShooterAttack(GameObject target, float attackPower)
    {
        board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.BOSS_ATTACK_SHOOTER);
        battleBossAttackShooterPool.ShowTrail(board.boss.gameObject, target, () =>
        {
            target.GetComponent<BattleShooter>().Damage(attackPower);
            target.GetComponent<BattleShooter>().SimpleHitSFX();
        });
    }

    /// <summary>
    /// Boss throws a bomb onto a board cell. The target cell is locked for the 1.5 s flight and
    /// unlocked only on landing. On landing, any object in the cell is destroyed through the
    /// analyzer, and the bomb takes the cell as a fixed shape registered for after-move updates.
    /// target must be a background object with BackgroundTile.
    /// </summary>
    public void FireBattleEnemyBombAttack(GameObject source, GameObject target)
    {
        board.SetLocked(target.GetComponent<BackgroundTile>().Row, target.GetComponent<BackgroundTile>().Column, true);

        GameObject bomb = bossBombPool.GetObject();

        bomb.transform.position = source.transform.position;
        // Bomb scale comes from the target cell, so it lands at the size of a board piece.
        bomb.transform.localScale = target.transform.localScale;

        bomb.GetComponent<BossBomb>().Activate();

        if (bomb.GetComponent<ShapeReturnedToPool>() == null)
        {
            bomb.AddComponent<ShapeReturnedToPool>();
        }

        bomb.transform.SetParent(bossBombPool.gameObject.transform);

        bomb.GetComponent<BossBomb>().Activate();
        // The reused bomb's callback list is cleared before the charge callback is added, so it
        // holds exactly that one callback.
        bomb.GetComponent<CallbackInvoker>().Callback.Clear();
        bomb.GetComponent<CallbackInvoker>().Callback.Add(board.callbacks.BossBombChargedCallback);
        Sequence sequence = DOTween.Sequence();
        bomb.GetComponent<SessionSequentiable>().exitSequence = sequence;

        // Drawn above everything while flying; reset to POWER_UP_ON_BOARD once placed.
        bomb.GetComponent<SortingGroup>().sortingOrder = SortingOrders.ABOVE_ALL;
        float bombMoveDuration = 1.5f;
        bombwp1.Set(bomb.transform.position.x, bomb.transform.position.y, 0);

        Vector2 southVectorNeutralPosition = new Vector2((bomb.transform.position.x + target.transform.position.x) * 0.5f
            , (bomb.transform.position.y + target.transform.position.y) * 0.5f);
        // The middle waypoint is the midpoint pushed 2 units sideways: Vector2.Perpendicular turns
        // the start-to-midpoint vector 90 degrees counterclockwise. Example: from (0, 0) to (4,
        // 0), the midpoint is (2, 0). The vector (2, 0) turns to (0, 2), which stays (0, 2) once
        // normalized and doubled, giving (2, 2). So the bomb bows to the left of its travel
        // direction.
        southVectorNeutralPosition = Vector2.Perpendicular(southVectorNeutralPosition - new Vector2(bombwp1.x, bombwp1.y)).normalized * 2 + southVectorNeutralPosition;
        bombwp2.Set(southVectorNeutralPosition.x, southVectorNeutralPosition.y, 0);

        bombwp3.Set(target.transform.position.x, target.transform.position.y, 0);

        bombWaypoints.SetValue(bombwp1, 0);
        bombWaypoints.SetValue(bombwp2, 1);
        bombWaypoints.SetValue(bombwp3, 2);

        sequence.Append(bomb.transform.DOPath(bombWaypoints, bombMoveDuration, PathType.CatmullRom)).SetEase(Ease.Linear);

        sequence.OnComplete(() =>
        {
            int i = target.GetComponent<BackgroundTile>().Row;
            int j = target.GetComponent<BackgroundTile>().Column;
            // Cell coordinates are read from the target at landing; any occupant is destroyed
            // first so the bomb can take over the grid entry.
            if (board[i, j] != null)
            {
                board.analyzer.DestroySingleCandy(board[i, j]);
            }
            board[i, j] = bomb;
            bomb.GetComponent<SortingGroup>().sortingOrder = SortingOrders.POWER_UP_ON_BOARD;
            bomb.GetComponent<Shape>().Assign(i, j);
            bomb.GetComponent<Shape>().IsFixed = true;
            board.SetLocked(i, j, false);
            board.analyzer.RegisterAfterMoveUpdatable(bomb);
            bomb.GetComponentInChildren<Effekseer.EffekseerEmitter>().Play();
            Debug.Log(string.Format("Placed bomb with type {0}", bomb.GetComponent<Shape>().Type));
        });

        sequence.Play();
    }

    /// <summary>
    /// Player-side bomb thrown at the boss. It flies for 1.5 s with an OutCubic ease and grows to
    /// 1.5 in the first 0.375 s. It then pulses through four 0.1 s yoyo loops, ending at 1.9 s. Its
    /// counter is deactivated and its callbacks cleared, and it returns to its pool at the end
    /// instead of joining the board.
    /// </summary>
    public void ThrowBombAtBoss(GameObject source, GameObject target, int attackPower)
    {
        GameObject bomb = bossBombPool.GetObject();

        bomb.transform.position = source.transform.position;
        bomb.transform.localScale = source.transform.localScale;

        bomb.GetComponent<BossBomb>().DeactivateCounter();
        bomb.GetComponent<CallbackInvoker>().Callback.Clear();

        if (bomb.GetComponent<ShapeReturnedToPool>() == null)
        {
            bomb.AddComponent<ShapeReturnedToPool>();
        }

        bomb.transform.SetParent(bossBombPool.gameObject.transform);

        bomb.GetComponent<SortingGroup>().sortingOrder = SortingOrders.ABOVE_ALL;
        Sequence sequence = DOTween.Sequence();
        bomb.GetComponent<SessionSequentiable>().exitSequence = sequence;

        Vector3 originalTargetPosition = target.transform.position;
        float bombMoveDuration = 1.5f;

        sequence
            .Append(bomb.transform.DOMove(target.transform.position, bombMoveDuration).SetEase(Ease.OutCubic))
            .Join(bomb.transform.DOScale(1.5f, bombMoveDuration * 0.25f).SetEase(Ease.OutQuad))
            .Append(bomb.transform.DOScale(1, 0.1f).SetEase(Ease.Linear).SetLoops(4, LoopType.Yoyo));

        sequence.OnComplete(() =>
        {
            // Hits only if the boss now stands within 1 unit of where the target was at launch. A
            // successful Damage triggers the big hit, effects, screen shake and sounds, with
            // BOSS_HIT skipped once the boss is defeated. The bomb returns to its pool either way.
            if ((board.GetBossAsTarget().transform.position - originalTargetPosition).magnitude < 1f)
            {
                if (board.boss.Damage(attackPower))
                {
                    board.boss.ShowBigHit();
                    board.sfx1.Play(SFX1.Types.BATTLE_CHAIN_HIT, target);
                    ShowShockwave(target);
                    board.sfx1.ShakeScreen();
                    board.sound.PlaySoundMiscAllowOverlap(SessionsAudioManager.MiscType.BOSS_BOMB);
                    
                    if (!board.boss.IsDefeated())
                    {
                        board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.BOSS_HIT);
                    }
                }
            }

            bomb.ReturnToSuperPool();
        });

        sequence.Play();
    }

    /// <summary>
    /// Boss frontal blast over five columns, pivotColumn - 2 to pivotColumn + 2, skipping any
    /// outside the board. Each column gets a trail starting 1 unit below the boss at the column's
    /// x. A column costs the player attackPower only if it has an avatar and no avatar is moving.
    /// Example: pivot 1 on a 6-column board covers columns 0 to 3, since column -1 is skipped.
    /// </summary>
    public void FireBattleEnemyFrontalBlastAttack(int pivotRow, int pivotColumn, int attackPower)
    {

        int radius = 2;

        Vector2 target;
        target = new Vector2();

        for (int j = pivotColumn - radius; j <= pivotColumn + radius; j++)
        {
            if (j >= 0 && j < board.layout.Cols)
            {
                int tileRow = -1;
                bool hasCatAbove = false;

                // Scans from the last row toward row 0, recording each visible cell it passes, so
                // tileRow ends at the lowest-index visible cell reached. Meeting an avatar stops
                // the scan, leaving tileRow on the avatar's row if that cell is visible.
                for (int i = board.layout.Rows - 1; i >= 0; i--)
                {
                    if (board.IsVisibleCell(i, j))
                    {
                        tileRow = i;
                    }

                    if (board.IsShapeType(i, j, ShapeType.Avatar))
                    {
                        hasCatAbove = true;
                        break;
                    }
                }

                if (tileRow != -1)
                {
                    GameObject targetBackground = board.GetBackground(tileRow, j);
                    target.x = targetBackground.transform.position.x;
                    target.y = board.boss.transform.position.y - 1;

                    // Columns without an avatar, and every column while an avatar is moving, get a
                    // trail whose empty callback deals no damage.
                    if (!hasCatAbove || board.analyzer.IsMovingAvatar())
                    {
                        battleBossAttackFrontalPool.ShowTrail(target.x, target.y, targetBackground, 0, 0, 0.5f, 1.5f,
                            () => { }, 2.5f);
                        board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.BOSS_ATTACK_DIRECT);
                    }
                    else
                    {
                        // The object at tileRow; after the scan this is the avatar's cell when
                        // that cell is visible.
                        GameObject cat = board[tileRow, j];
                        battleBossAttackFrontalPool.ShowTrail(target.x, target.y, targetBackground, 0, 0, 0.5f, 1.5f,
                            () =>
                            {
                                board.player.GetComponent<SessionPlayer>().Damage(attackPower);
                                cat.GetComponentInChildren<Effekseer.EffekseerEmitter>().Play();
                            });
                        board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.BOSS_ATTACK_DIRECT);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same flight, lock and landing as the boss bomb, but with a fish. Its sprite and trail both
    /// use ABOVE_ALL in flight and POWER_UP_ON_BOARD on the board. It is registered with
    /// RegisterSmellyFish instead of as an after-move updatable, and its callbacks are not touched.
    /// </summary>
    public void FireBattleEnemyFishAttack(GameObject source, GameObject target)
    {
        board.SetLocked(target.GetComponent<BackgroundTile>().Row, target.GetComponent<BackgroundTile>().Column, true);

        GameObject fish = bossFishPool.GetObject();

        fish.transform.position = source.transform.position;
        fish.transform.localScale = target.transform.localScale;

        if (fish.GetComponent<ShapeReturnedToPool>() == null)
        {
            fish.AddComponent<ShapeReturnedToPool>();
        }

        if (fish.GetComponent<AttachedParticles>() != null)
        {
            fish.GetComponent<AttachedParticles>().Hajimete(SortingOrders.BACKGROUND_TILE);
        }

        fish.transform.SetParent(bossFishPool.gameObject.transform);

        Sequence sequence = DOTween.Sequence();
        fish.GetComponent<SessionSequentiable>().exitSequence = sequence;

        fish.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.ABOVE_ALL;
        fish.GetComponent<TrailRenderer>().sortingOrder = SortingOrders.ABOVE_ALL;

        float bombMoveDuration = 1.5f;

        bfwp1.Set(fish.transform.position.x, fish.transform.position.y, 0);
        Vector2 southVectorNeutralPosition = new Vector2((fish.transform.position.x + target.transform.position.x) * 0.5f
            , (fish.transform.position.y + target.transform.position.y) * 0.5f);
        // Middle waypoint built as in the bomb arc: the midpoint pushed 2 units counterclockwise
        // of the start-to-midpoint direction.
        southVectorNeutralPosition = Vector2.Perpendicular(southVectorNeutralPosition - new Vector2(bfwp1.x, bfwp1.y)).normalized * 2 + southVectorNeutralPosition;
        bfwp2.Set(southVectorNeutralPosition.x, southVectorNeutralPosition.y, 0);

        bfwp3.Set(target.transform.position.x, target.transform.position.y, 0);

        battleFishWaypoints.SetValue(bfwp1, 0);
        battleFishWaypoints.SetValue(bfwp2, 1);
        battleFishWaypoints.SetValue(bfwp3, 2);

        sequence.Append(fish.transform.DOPath(battleFishWaypoints, bombMoveDuration, PathType.CatmullRom)).SetEase(Ease.Linear);

        sequence.OnComplete(() =>
        {
            int i = target.GetComponent<BackgroundTile>().Row;
            int j = target.GetComponent<BackgroundTile>().Column;
            if (board[i, j] != null)
            {
                board.analyzer.DestroySingleCandy(board[i, j]);
            }
            board[i, j] = fish;

            fish.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.POWER_UP_ON_BOARD;
            fish.GetComponent<TrailRenderer>().sortingOrder = SortingOrders.POWER_UP_ON_BOARD;
            fish.GetComponent<Shape>().Assign(i, j);
            fish.GetComponent<Shape>().IsFixed = true;
            board.SetLocked(i, j, false);
            fish.GetComponentInChildren<Effekseer.EffekseerEmitter>().Play();
            board.analyzer.RegisterSmellyFish(fish);
            Debug.Log(string.Format("Placed fish with type {0}", fish.GetComponent<Shape>().Type));
        });

        sequence.Play();
    }

    /// <summary>
    /// Swaps the objects of two cells in the grid at once, then slides each to the other cell over
    /// 1 s after a 0.1 s pause. The target may be empty, in which case only the source moves. Both
    /// cells are locked at the start, and each moving object's destination is unlocked when that
    /// object arrives. The source cell's background object is removed as part of the jump.
    /// </summary>
    public void Teleport(int sourceRow, int sourceCol, int targetRow, int targetCol)
    {
        GameObject teleportedSource = board[sourceRow, sourceCol];
        GameObject teleportedTarget = board[targetRow, targetCol];

        if (teleportedSource == null)
        {
            Debug.LogWarning(string.Format("No teleportable object at source {0}, {1}", sourceRow, sourceCol));
            return;
        }

        GameObject sourceBg = board.GetBackground(sourceRow, sourceCol);
        if (sourceBg == null)
        {
            Debug.LogWarning(string.Format("No teleportable source background at {0}, {1}", sourceRow, sourceCol));
            return;
        }

        GameObject targetBg = board.GetBackground(targetRow, targetCol);
        if (targetBg == null)
        {
            Debug.LogWarning(string.Format("No teleportable destination background at {0}, {1}", targetRow, targetCol));
            return;
        }

        // -100 marks that the object has no SpriteRenderer, so no order is restored at the end.
        int originalSourceOrder = -100;
        if (teleportedSource.GetComponent<SpriteRenderer>() != null)
        {
            originalSourceOrder = teleportedSource.GetComponent<SpriteRenderer>().sortingOrder;
            // The source sorts one above the target, so it draws on top where the two cross.
            teleportedSource.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.TELEPORTED + 1;
        }

        int originalTargetOrder = -100;
        if (teleportedTarget != null && teleportedTarget.GetComponent<SpriteRenderer>() != null)
        {
            originalTargetOrder = teleportedTarget.GetComponent<SpriteRenderer>().sortingOrder;
            teleportedTarget.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.TELEPORTED;
        }
            
        // Grid entries and Shape coordinates are swapped before the tweens start, so board logic
        // sees the new layout while both objects are still moving.
        board[targetRow, targetCol] = teleportedSource;
        board[sourceRow, sourceCol] = teleportedTarget;

        if (teleportedSource.GetComponent<Shape>() != null)
        {
            teleportedSource.GetComponent<Shape>().Assign(targetRow, targetCol);
        }

        if (teleportedTarget != null && teleportedTarget.GetComponent<Shape>() != null)
        {
            teleportedTarget.GetComponent<Shape>().Assign(sourceRow, sourceCol);
        }

        // Both cells stay locked until the move into them ends.
        board.SetLocked(sourceRow, sourceCol, true);
        board.SetLocked(targetRow, targetCol, true);

        RemoveBackgroundObject(sourceRow, sourceCol);

        Vector2 sourcePosition = sourceBg.transform.position;
        Vector2 targetPosition = targetBg.transform.position;

        board.sfx1.Play(SFX1.Types.TELEPORT_IN, sourceBg);
        board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.TELEPORT_IN);

        Sequence sequence = DOTween.Sequence();
        teleportedSource.GetComponent<SessionSequentiable>().exitSequence = sequence;
        
        sequence.AppendInterval(0.1f).
            Append(teleportedSource.transform.DOMove(targetPosition, 1f, false));
        sequence.OnComplete(() =>
        {
            if (originalSourceOrder > -100)
            {
                teleportedSource.GetComponent<SpriteRenderer>().sortingOrder = originalSourceOrder;
            }
            board.SetLocked(targetRow, targetCol, false);
            if (teleportedTarget == null)
            {
                board.SetLocked(sourceRow, sourceCol, false);
            }
        });
        sequence.Play();

        if (teleportedTarget == null)
        {
            return;
        }

        Sequence sequence2 = DOTween.Sequence();
        teleportedTarget.GetComponent<SessionSequentiable>().exitSequence = sequence2;

        sequence2.AppendInterval(0.1f).
            Append(teleportedTarget.transform.DOMove(sourcePosition, 1f, false));
        sequence2.OnComplete(() =>
        {
            if (originalTargetOrder > -100)
            {
                teleportedTarget.GetComponent<SpriteRenderer>().sortingOrder = originalTargetOrder;
            }
            board.SetLocked(sourceRow, sourceCol, false);
        });
        sequence2.Play();
    }

    /// <summary>
    /// Boss bomb exit: the counter is stopped, then only the icon sprite is brought to CANDY_OUT,
    /// reset to white and faded while the whole object hops. It returns to its pool at 2 s.
    /// </summary>
    private void ShowExit_BossBomb(GameObject obj)
    {
        SpriteRenderer bombIconSprite = obj.GetComponent<BossBomb>().Icon.GetComponent<SpriteRenderer>();
        bombIconSprite.sortingOrder = SortingOrders.CANDY_OUT;
        bombIconSprite.color = Color.white;

        obj.GetComponent<BossBomb>().DeactivateCounter();

        Vector2 destination = obj.transform.position +
                              new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, -3f));
        Sequence sequence = DOTween.Sequence();
        obj.GetComponent<SessionSequentiable>().exitSequence = sequence;

        float outTime = 1.5f;

        sequence.Append(obj.transform.DOJump(destination, outTime, 1, 1f))
            .Join(bombIconSprite.DOFade(0, 2f))
            .OnComplete(() => { obj.ReturnToSuperPool(); });

        sequence.Play();
    }

    /// <summary>
    /// Exit for NeoCharger objects: hides the charger's background and fill, then hops away fading
    /// only the icon, and returns to its pool at 2 s.
    /// </summary>
    private void ShowExit_Chargable(GameObject obj)
    {
        SpriteRenderer bombIconSprite = obj.GetComponent<NeoCharger>().Icon.GetComponent<SpriteRenderer>();
        bombIconSprite.sortingOrder = SortingOrders.CANDY_OUT;
        bombIconSprite.color = Color.white;

        obj.GetComponent<NeoCharger>().Background.SetActive(false);
        obj.GetComponent<NeoCharger>().Fill.SetActive(false);

        Vector2 destination = obj.transform.position +
                              new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, -3f));
        Sequence sequence = DOTween.Sequence();
        obj.GetComponent<SessionSequentiable>().exitSequence = sequence;

        float outTime = 1.5f;
        BoxCollider2D collider = obj.GetComponent<BoxCollider2D>();

        if (collider != null)
        {
            collider.enabled = false;
        }

        sequence.Append(obj.transform.DOJump(destination, outTime, 1, 1f))
            .Join(bombIconSprite.DOFade(0, 2f))
            .OnComplete(() => { obj.ReturnToSuperPool(); });

        sequence.Play();
    }

    /// <summary>
    /// Pooled particle burst at the object's position and scale. Stop(true) followed by Play(true)
    /// restarts the system and its children from the beginning on a reused instance. The fixed 5 s
    /// interval decides when it returns to the pool.
    /// </summary>
    public void ShowShockwave(GameObject obj)
    {
        GameObject shockwave = shockwavePool.GetObject();

        shockwave.transform.position = obj.transform.position;
        shockwave.transform.localScale = obj.transform.localScale;

        Sequence sequence = DOTween.Sequence();
        shockwave.GetComponent<SessionSequentiable>().exitSequence = sequence;

        shockwave.GetComponent<ParticleSystem>().Stop(true);
        shockwave.GetComponent<ParticleSystem>().Play(true);

        sequence.AppendInterval(5f);

        sequence.OnComplete(() => { shockwave.ReturnToSuperPool(); });

        sequence.Play();
    }

    /// <summary>
    /// Spark burst with the same restart and 5 s return as ShowShockwave, taken from sparksPool.
    /// </summary>
    public void ShowSparks(GameObject obj)
    {
        GameObject shockwave = sparksPool.GetObject();

        shockwave.transform.position = obj.transform.position;
        shockwave.transform.localScale = obj.transform.localScale;

        Sequence sequence = DOTween.Sequence();
        shockwave.GetComponent<SessionSequentiable>().exitSequence = sequence;

        shockwave.GetComponent<ParticleSystem>().Stop(true);
        shockwave.GetComponent<ParticleSystem>().Play(true);

        sequence.AppendInterval(5f);

        sequence.OnComplete(() => { shockwave.ReturnToSuperPool(); });

        sequence.Play();
    }

    /// <summary>
    /// Bomb explosion burst with the same restart and 5 s return pattern.
    /// </summary>
    public void ShowBombExplosion(GameObject obj)
    {
        GameObject explosion = bombExplosionPool.GetObject();

        explosion.transform.position = obj.transform.position;
        explosion.transform.localScale = obj.transform.localScale;

        Sequence sequence = DOTween.Sequence();
        explosion.GetComponent<SessionSequentiable>().exitSequence = sequence;

        explosion.GetComponent<ParticleSystem>().Stop(true);
        explosion.GetComponent<ParticleSystem>().Play(true);

        sequence.AppendInterval(5f);

        sequence.OnComplete(() => { explosion.ReturnToSuperPool(); });

        sequence.Play();
    }

    /// <summary>
    /// Pops a globe fish in this order: shockwave, goal credit, charger-style exit, board removal
    /// and the FISH_OUT sound.
    /// </summary>
    public void RemoveGlobeFish(GameObject fish)
    {
        ShowShockwave(fish);
        board.goals.Conquered(fish);
        ShowExit_Chargable(fish);
        board.Remove(fish);
        board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.FISH_OUT);
    }

    /// <summary>
    /// The pseudo fish fades through a UI Image; it hops and fades but is neither returned to a
    /// pool nor removed from the board here.
    /// </summary>
    public void RemovePseudoGlobeFish(GameObject fish)
    {
        ShowExit_Pseudo(fish);
    }

    private void ShowExit_Pseudo(GameObject obj)
    {
        Vector2 destination = obj.transform.position +
                              new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, -3f));
        Sequence sequence = DOTween.Sequence();
        obj.GetComponent<SessionSequentiable>().exitSequence = sequence;

        float outTime = 1.5f;

        sequence.Append(obj.transform.DOJump(destination, outTime, 1, 1f))
            .Join(obj.GetComponent<Image>().DOFade(0, 2f));
        sequence.Play();
    }

    /// <summary>
    /// Power-up exit: the object must carry PowerUpBasicShape or PowerUpBasicBattle. The active
    /// visual child of that component supplies the SpriteRenderer that fades while the whole object
    /// hops. The object returns to its pool at 2 s.
    /// </summary>
    public void ShowExit_PowerUp(GameObject obj)
    {
        obj.GetComponent<SortingGroup>().sortingOrder = SortingOrders.CANDY_OUT;

        Vector2 destination = obj.transform.position +
                              new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, -3f));
        Sequence sequence = DOTween.Sequence();
        obj.GetComponent<SessionSequentiable>().exitSequence = sequence;

        float outTime = 1.5f;
        GameObject renderer = null;

        if (obj.GetComponent<PowerUpBasicShape>() != null)
        {
            renderer = obj.GetComponent<PowerUpBasicShape>().GetActiveObject();
        }
        else if (obj.GetComponent<PowerUpBasicBattle>() != null)
        {
            renderer = obj.GetComponent<PowerUpBasicBattle>().GetActiveObject();
        }

        BoxCollider2D collider = obj.GetComponent<BoxCollider2D>();

        if (collider != null)
        {
            collider.enabled = false;
        }

        sequence.Append(obj.transform.DOJump(destination, outTime, 1, 1f))
            .Join(renderer.GetComponent<SpriteRenderer>().DOFade(0, 2f))
            .OnComplete(() => { obj.ReturnToSuperPool(); });

        sequence.Play();
    }

    /// <summary>
    /// Animated removal: the power-up leaves the board immediately while its exit plays.
    /// </summary>
    public void RemovePowerUp(GameObject pib)
    {
        ShowExit_PowerUp(pib);
        board.Remove(pib);
    }

    /// <summary>
    /// Removal with no animation: the power-up is pooled and removed from the board at once.
    /// </summary>
    public void RemovePowerUpSilent(GameObject pib)
    {
        pib.ReturnToSuperPool();
        board.Remove(pib);
    }

    /// <summary>
    /// Coin particle burst with the same restart and 5 s return pattern as ShowShockwave.
    /// </summary>
    public void ShowCoins(GameObject obj)
    {
        GameObject coins = coinsPool.GetObject();

        coins.transform.position = obj.transform.position;
        coins.transform.localScale = obj.transform.localScale;

        Sequence sequence = DOTween.Sequence();
        coins.GetComponent<SessionSequentiable>().exitSequence = sequence;

        coins.GetComponent<ParticleSystem>().Stop(true);
        coins.GetComponent<ParticleSystem>().Play(true);

        sequence.AppendInterval(5f);

        sequence.OnComplete(() => { coins.ReturnToSuperPool(); });

        sequence.Play();
    }

    /// <summary>
    /// Callback type for ShowTurnipRemotion, invoked once partway through the hammer animation.
    /// </summary>
    public delegate void OnDone();
}
