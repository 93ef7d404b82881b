/*
 * Runs one level's tutorial. BuildLayout reads the layout's tutorial type and asks the oracle
 * whether to show it, then either opens an intro window or waits two seconds and calls Activate.
 * Activate turns on the dimming fill, turns the type into integer highlight codes and a message
 * type, and shows that message. Each code resolves to a board object through the Highlight
 * overloads, and all of them end in the coordinate overload that tweens a pooled mask over the
 * target. DeactivateAll removes masks, fill, messages and intro windows together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Tutorial : MonoBehaviour
{
    /// <summary>
    /// One value per level tutorial, taken from the layout. Types with no entry in GetShapes, such
    /// as SWAPPABLE_EXT or the ACADEMY values, get the fill and a message but no masks. NONE gets
    /// nothing.
    /// </summary>
    public enum TutorialType
    {
        NONE,
        CRATES,
        FISH_PATH,
        ABSORBER,
        TINTABLE,
        CANNON,

        BATTLE_1,

        ELECTRICAL_WALL,
        STRIPE,
        GLOBE_FISH,
        GOLDEN_EGG,
        REPELLER,
        NON_FISH_PATH,
        TELEPORT,

        LEAF,
        BUTTON,

        BATTLE_2,

        GLOBE_FISH_2,

        KEY,

        BATTLE_3,

        BREAKABLE_WALLS,
        SWAPPABLE,
        SWAPPABLE_EXT,
        TIP_FISH,
        TIP_BATTLE_6,
        TIP_BATTLE_7,

        MOON,
        JUMPER,
        ROBOTURNIP,
        JUMPER_TIP,
        PADLOCK,
        GLOBE_FISH_4,
        GLOBE_FISH_3,
        BUTTON_DORMANT,

        HIDDEN_STAR_1,
        HIDDEN_STAR_2,
        HIDDEN_STAR_3,

        BATTLE_SM2_1,
        HIDDEN_BUTTON_BUSH,
        ACADEMY_1,
        ACADEMY_2,
        ACADEMY_3,
        ACADEMY_4
    }

    /// <summary>
    /// How a Highlight overload picks which matching object to mask. The ShapeType overload handles
    /// every value. The BackgroundTileType overload handles only FIRST_FOUND, MIDDLE_OF_BOARD and
    /// WITH_INDEX.
    /// </summary>
    public enum ShapeSearchType
    {
        FIRST_FOUND,
        MIDDLE_OF_BOARD,
        ROW_ALIGNED,
        COL_ALIGNED,
		DIFFERENT_TO_REFERENCE,

        WITH_INDEX
    }

    public SessionBoard board;
    public GameObject FillScreen;
    /// <summary>
    /// Masks are taken from this pool, tracked in ActiveMasks and handed back in DeactivateMasks.
    /// </summary>
    public SuperPool MaskPool;
    public TutorialMessages messages;
    public GameObject ShowTutorialButton;
    /// <summary>
    /// BuildLayout indexes this with 0, 1 and 2 through ShowIntroduction, so it needs at least
    /// three entries.
    /// </summary>
    public GameObject[] introWindows;
    List<GameObject>        ActiveMasks = new List<GameObject> ();

    /// <summary>
    /// BuildLayout sets this from the layout. Activate may later downgrade a hidden-star type, and
    /// the changed value stays.
    /// </summary>
    public TutorialType currentTutorialType {get; set;}

    /// <summary>
    /// Codes at or above this are background tiles: the code minus 1000 is cast to
    /// BackgroundTileType, so 1008 becomes (BackgroundTileType)8. Codes below it are cast straight
    /// to ShapeType.
    /// </summary>
    private const int HL_OFFSET = 1000;

    /// <summary>
    /// Highlight(int[]) tests these codes before the offset rule, so they run dedicated routines
    /// instead of being cast to a background type.
    /// </summary>
    private const int HL_CODE_LEAF = 2000;
    private const int HL_CODE_BOSS_WEAKNESS = 2001;
    private const int HL_CODE_BOSS_WEAKNESS_2 = 2002;
    private const int HL_CODE_BREAKABLE_WALLS = 2003;
    private const int HL_CODE_PADLOCK = 2004;
    private const int HL_FAIRY_1 = 2005;
    private const int HL_FAIRY_2 = 2006;
    private const int HL_BOSS = 2007;
    private const int HL_TIM_ENERGY = 2008;

    /// <summary>
    /// Objects already masked during the current Highlight(int[]) call, grouped by highlight code.
    /// Later codes in the same array read it to choose their targets.
    /// </summary>
    private Dictionary<int, List<GameObject>> HighlightedObjects = new Dictionary<int, List<GameObject>>();

    private const bool USE_TUTORIAL_BUTTON = false;

    /// <summary>
    /// Entry point after a layout loads. It takes at most one of two paths: a delayed intro window
    /// for three tutorial types, or the delayed Activate.
    /// </summary>
    public void BuildLayout()
    {
        StopAllCoroutines();
        // Removes masks, fill, messages and intro windows left over from a previous layout.
        DeactivateAll();

        currentTutorialType = board.layout.tutorial;
        ShowTutorialButton.SetActive(false);

        // When the oracle reports no tutorial, nothing further starts and the button stays hidden.
        if (!board.analyzer.oracle.HasToShowTutorial()) {
            DeactivateAll();
            ShowTutorialButton.SetActive(false);
            return;
        }

        // The intro is shown only when a player profile exists and the given level is not
        // completed. With a null profile, the normal delayed path runs instead.
        if (currentTutorialType == TutorialType.MOON &&
            SessionPlayerProfile.active != null &&
            !SessionPlayerProfile.active.IsLevelCompleted(0)) {
            // Activate is not reached on this path; ShowAfterIntroduction has to run it
            // afterwards.
            StartCoroutine(ShowIntroduction(0));
            return;
        }

        if (currentTutorialType == TutorialType.GLOBE_FISH_4 &&
            SessionPlayerProfile.active != null &&
            !SessionPlayerProfile.active.IsLevelCompleted(15)) {
            StartCoroutine(ShowIntroduction(1));
            return;
        }

        if (currentTutorialType == TutorialType.BATTLE_SM2_1 &&
            SessionPlayerProfile.active != null &&
            !SessionPlayerProfile.active.IsLevelCompleted(9)) {
            StartCoroutine(ShowIntroduction(2));
            return;
        }

        StartCoroutine(ActivateWithDelay());
    }

    /// <summary>
    /// Waits two seconds, turns on the oracle overlay, then opens the intro window at index. It
    /// places no masks and no fill.
    /// </summary>
    private IEnumerator ShowIntroduction(int index) {
        yield return new WaitForSeconds(2);
        board.analyzer.oracle.ActivateOverlay();
        introWindows[index].SetActive(true);
    }

    /// <summary>
    /// Second half of the intro path. It runs the same Activate as the delayed path, without the
    /// two-second wait.
    /// </summary>
    public void ShowAfterIntroduction() {
        Activate();
    }

    public void DeactivateIntroduction() {
        foreach (var x in introWindows)
            x.SetActive(false);
    }

    GameObject GetMask ()
    {
        return MaskPool.GetObject ();
    }

    /// <summary>
    /// Turns on the fill through its ClickCloseTutorial component, with an argument of 2f.
    /// </summary>
    public void ActivateFill ()
    {
        FillScreen.GetComponent<ClickCloseTutorial>().Activate(2f);
    }

    public void DeactivateFill()
    {
        FillScreen.SetActive(false);
    }

    /// <summary>
    /// Each mask is deactivated and returned to the pool. The list is then emptied so the next
    /// tutorial starts with no tracked masks.
    /// </summary>
    public void DeactivateMasks()
    {
        foreach(var x in ActiveMasks)
        {
            x.SetActive(false);
            x.ReturnToSuperPool ();
        }
        ActiveMasks.Clear();
    }

    public void DeactivateMessages()
    {
        messages.HideAll ();
    }

    /// <summary>
    /// Resets every visible element but leaves currentTutorialType and HighlightedObjects as they
    /// are.
    /// </summary>
    public void DeactivateAll()
    {
        DeactivateFill();
        DeactivateMasks();
        DeactivateMessages();
        DeactivateIntroduction();
    }

    public void NotifyTutorialDone() {
        board.analyzer.oracle.NotifyTutorialDone();
    }

    /// <summary>
    /// All other Highlight overloads end here. It takes a pooled mask, scales it uniformly in x and
    /// y, and tweens it to (x, y, 0) over half a second with an out-cubic ease.
    /// </summary>
    public void Highlight(float x, float y, float scale)
    {
        var mask = GetMask();
        
        mask.transform.localScale = new Vector3(scale, scale, 1f);

        float highlightTime = 0.5f;

        // Every mask starts from (0, -10, 0), so all masks slide in from that point rather than
        // appearing in place.
        mask.transform.position = new Vector3(0, -10, 0);
        mask.transform.DOMove(new Vector3(x, y, 0f), highlightTime).SetEase(Ease.OutCubic);
        ActiveMasks.Add(mask);
    }

    /// <summary>
    /// Finds a background tile and masks its cell; referenceObjects is not read. It returns the
    /// tile, or null with no mask when nothing matched or the search type has no case here.
    /// </summary>
    public GameObject Highlight(BackgroundTileType type, ShapeSearchType sst = ShapeSearchType.MIDDLE_OF_BOARD, List<GameObject> referenceObjects = null, int selectIndex = 0) {
        GameObject targetObject = null;
        switch (sst) {
            case ShapeSearchType.FIRST_FOUND:
                targetObject = board.GetAnyBackground(type);
                break;
            case ShapeSearchType.MIDDLE_OF_BOARD:
                targetObject = board.GetBackgroundNearMiddle(type);
                break;
            case ShapeSearchType.WITH_INDEX:
                targetObject = board.GetAnyBackground(type, selectIndex);
                break;
        }
        if (targetObject == null)
            return null;

        int row = targetObject.GetComponent<BackgroundTile>().Row;
        int col = targetObject.GetComponent<BackgroundTile>().Column;
        Highlight(row, col);
        return targetObject;
    }

    /// <summary>
    /// Finds a shape by the search rule and masks its cell. It returns the shape, or null with no
    /// mask.
    /// </summary>
    public GameObject Highlight(ShapeType type, ShapeSearchType sst = ShapeSearchType.MIDDLE_OF_BOARD, List<GameObject> referenceObjects = null, int selectIndex = 0) {
        GameObject targetObject = null;
        switch (sst) {
            case ShapeSearchType.FIRST_FOUND:
                targetObject = board.GetAnyShape(type);
                break;
            case ShapeSearchType.MIDDLE_OF_BOARD:
                targetObject = board.GetAnyShapeNearMiddle(type);
                break;
            case ShapeSearchType.ROW_ALIGNED:
                // ROW_ALIGNED and COL_ALIGNED read only the first reference, so referenceObjects
                // must be non-null and non-empty for them.
                targetObject = board.GetAnyShapeInRow(type, referenceObjects[0].GetComponent<Shape>().Row);
                break;
            case ShapeSearchType.COL_ALIGNED:
                targetObject = board.GetAnyShapeInColumn(type, referenceObjects[0].GetComponent<Shape>().Column);
                break;
            case ShapeSearchType.DIFFERENT_TO_REFERENCE:
                targetObject = board.GetAnyShape2(type, referenceObjects);
                break;
            case ShapeSearchType.WITH_INDEX:
                // WITH_INDEX indexes straight into GetAllShapes, so selectIndex must be below the
                // count of that shape type.
                targetObject = board.GetAllShapes(type)[selectIndex];
                break;
        }
        if (targetObject == null)
            return null;

        int row = targetObject.GetComponent<Shape>().Row;
        int col = targetObject.GetComponent<Shape>().Column;
        Highlight(row, col);
        return targetObject;
    }

    /// <summary>
    /// Masks the background at (row, col) at 1.5 times the cell scale. For example, a cell scale x
    /// of 0.8 gives a mask scale of 1.2.
    /// </summary>
    public void Highlight(int row, int col)
    {
        GameObject target = board.GetBackground(row, col);

        float highlightScale = board.GetCellScale().x * 1.5f;
        Highlight(target.transform.position.x, target.transform.position.y, highlightScale);
    }

    public void HighlightLeaf()
    {
        GameObject leaf = board.GetAnyLeafNearMiddle();
        if (leaf != null) {
            Highlight(leaf.GetComponent<Shape>().Row, leaf.GetComponent<Shape>().Column);
        }
    }

    /// <summary>
    /// The boss's transform is read without a null check. The mask sits 1.5 units below the boss's
    /// position.
    /// </summary>
    public void HighlightBossWeakness() {
        float highlightScale = board.GetCellScale().x * 1.5f;
        GameObject boss = board.GetBossAsTarget();
        Highlight(boss.transform.position.x, boss.transform.position.y - 1.5f, highlightScale);
    }

    /// <summary>
    /// Masks up to six board entries, [6, 9] through [6, 14], each 0.4 units below its position.
    /// Empty entries are skipped.
    /// </summary>
    public void HighlightBreakableWall() {
        float highlightScale = board.GetCellScale().x * 1.5f;

        int fourWalls = 6;
        for (int i = 0; i < fourWalls; i++) {
            GameObject obj = board[6, 9 + i];
            if (obj != null)
                Highlight(obj.transform.position.x, obj.transform.position.y - 0.4f, highlightScale);
        }
    }

    public void HighlightPadlock() {
        GameObject padlock = board.GetAnyPadlockNearMiddle();
        if (padlock != null) {
            Highlight(padlock.GetComponent<Shape>().Row, padlock.GetComponent<Shape>().Column);
        }
    }

    /// <summary>
    /// Uses a fixed scale of 3, independent of cell scale. GetBattleAux must return an object for
    /// index.
    /// </summary>
    public void HighlightBattleAux(int index) {
        float highlightScale = 3;
        GameObject aux = board.GetBattleAux(index);
        Highlight(aux.transform.position.x, aux.transform.position.y, highlightScale);
    }

    /// <summary>
    /// Boss and player masks use a fixed scale of 2, centred on the object.
    /// </summary>
    public void HighlightBoss() {
        float highlightScale = 2;
        GameObject boss = board.GetBossAsTarget();
        Highlight(boss.transform.position.x, boss.transform.position.y, highlightScale);
    }

    public void HighlightTimEnergy() {
        float highlightScale = 2;
        GameObject tim = board.GetPlayerAsTarget();
        Highlight(tim.transform.position.x, tim.transform.position.y, highlightScale);
    }

    /// <summary>
    /// Places masks code by code in array order, so a later code can depend on objects recorded for
    /// earlier ones. Special 2000-range codes are never recorded. Any other code that finds a
    /// target is recorded under that code.
    /// </summary>
    public void Highlight(int[] shapes)
	{
        // Records from a previous call are dropped, so references never carry over between
        // tutorials.
        HighlightedObjects.Clear();

		foreach (var shape in shapes)
		{
            GameObject target = null;
			if (shape == HL_CODE_LEAF)
			{
				HighlightLeaf();
			}
            else if (shape == HL_CODE_BOSS_WEAKNESS)
            {
                HighlightBossWeakness();
            }
			else if (shape == HL_CODE_BOSS_WEAKNESS_2)
			{
				HighlightBossWeakness();
			}
            else if (shape == HL_CODE_BREAKABLE_WALLS) {
                HighlightBreakableWall();
            }
            else if (shape == HL_CODE_PADLOCK) {
                HighlightPadlock();
            }
            else if (shape == HL_FAIRY_1) {
                HighlightBattleAux(0);
            }
            else if (shape == HL_FAIRY_2) {
                HighlightBattleAux(1);
            }
            else if (shape == HL_BOSS) {
                HighlightBoss();
            }
            else if (shape == HL_TIM_ENERGY) {
                HighlightTimEnergy();
            }
            else
            {
                if (shape < HL_OFFSET)
                {
                    var shapeType = (ShapeType)shape;
                    // SmellyFish takes the shape at index 3 when the layout's boss is Kraken (the
                    // first boss, TYPE_1, met on level 10), and otherwise the first one found.
                    if (shapeType == ShapeType.SmellyFish) {
                        if (board.layout.boss == SessionBoss.Type.TYPE_1)
                            target = Highlight(shapeType, ShapeSearchType.WITH_INDEX, null, 3);
                        else
                            target = Highlight(shapeType, ShapeSearchType.FIRST_FOUND);
                    } else if (shapeType == ShapeType.Absorbable) {
                        // If code 17 was already placed, Absorbable searches the column of the
                        // first object recorded under 17. Otherwise, if 18 was placed, it uses
                        // FIRST_FOUND. Failing both, it uses the middle-of-board search.
                        if (HighlightedObjects.ContainsKey(17))
                            target = Highlight(shapeType, ShapeSearchType.COL_ALIGNED, HighlightedObjects[17]);
                        else if (HighlightedObjects.ContainsKey(18))
                            target = Highlight(shapeType, ShapeSearchType.FIRST_FOUND, HighlightedObjects[18]);
                        else
                            target = Highlight(shapeType);
                    } else {
                        // The first occurrence of a code uses the middle-of-board search. Repeats
                        // pass that code's records with DIFFERENT_TO_REFERENCE. For example, {23,
                        // 23, 23, 23} gives one default search, then searches with one, two and
                        // three references when each succeeds.
                        if (!HighlightedObjects.ContainsKey(shape))
                            target = Highlight(shapeType);
                        else
                            target = Highlight(shapeType, ShapeSearchType.DIFFERENT_TO_REFERENCE, HighlightedObjects[shape]);
                    }
                }
                else
                {
                    // Code 1001 is looked up as (BackgroundTileType)1.
                    var backgroundType = (BackgroundTileType) (shape - HL_OFFSET);
                    if (backgroundType == BackgroundTileType.Tinted) {
                        target = Highlight(backgroundType);
                    } else if (backgroundType == BackgroundTileType.ElectricalPath) {
                        // ElectricalPath masks the tile at index 3. Button, below, masks index 0,
                        // the WITH_INDEX default.
                        target = Highlight(backgroundType, ShapeSearchType.WITH_INDEX, null, 3);
                    } else if (backgroundType == BackgroundTileType.Button) {
                        target = Highlight(backgroundType, ShapeSearchType.WITH_INDEX);
                    } else if (backgroundType == BackgroundTileType.ForbidFishPath) { // usage of WITH_INDEX is different here as we want to highlight every instance of the selected background tile
                        // Masks every ForbidFishPath tile; only the last one found is kept in
                        // target and recorded.
                        int count = board.GetAllBackgrounds(backgroundType).Count;
                        for (int i = 0; i < count; i++)
                            target = Highlight(BackgroundTileType.ForbidFishPath, ShapeSearchType.WITH_INDEX, null, i);
                    } else if (backgroundType == BackgroundTileType.StripeSource) {
                        // Masks every StripeSource tile, then every Stripe tile. target ends as
                        // the last tile found.
                        int sources = board.GetAllBackgrounds(BackgroundTileType.StripeSource).Count;
                        int stripes = board.GetAllBackgrounds(BackgroundTileType.Stripe).Count;
                        for (int i = 0; i < sources; i++)
                            target = Highlight(BackgroundTileType.StripeSource, ShapeSearchType.WITH_INDEX, null, i);
                        for (int i = 0; i < stripes; i++)
                            target = Highlight(BackgroundTileType.Stripe, ShapeSearchType.WITH_INDEX, null, i);
                    } else {
                        if (!HighlightedObjects.ContainsKey(shape))
                            target = Highlight(backgroundType);
                        else
                            target = Highlight(backgroundType, ShapeSearchType.DIFFERENT_TO_REFERENCE, HighlightedObjects[shape]);
                    }
                }
                // A null result records nothing, so later repeats of that code see fewer
                // references.
                if (target != null) {
                    if (!HighlightedObjects.ContainsKey(shape))
                        HighlightedObjects.Add(shape, new List<GameObject>() {target});
                    else
                        HighlightedObjects[shape].Add(target);
                }
            }
		}
	}

    IEnumerator ActivateWithDelay()
    {
        yield return new WaitForSeconds (2.0f);
        Activate();
    }

    /// <summary>
    /// First adjusts hidden-star types to the stars the level has. Unless the type ends as NONE, it
    /// then shows the fill, places the masks and shows the message. Masks and message are each
    /// skipped when their lookup reports no entry.
    /// </summary>
    public void Activate()
    {
        // HIDDEN_STAR_1 becomes NONE when there are no secret stars. HIDDEN_STAR_2 becomes NONE
        // without another-type star. HIDDEN_STAR_3 becomes NONE at zero secret stars, or
        // HIDDEN_STAR_1 at exactly one.
        if (currentTutorialType == TutorialType.HIDDEN_STAR_1) {
            if (board.analyzer.GetSecretStarCount() == 0)
                currentTutorialType = TutorialType.NONE;
        } else if (currentTutorialType == TutorialType.HIDDEN_STAR_2) {
            if (!board.analyzer.HasOtherTypeStar())
                currentTutorialType = TutorialType.NONE;
        } else if (currentTutorialType == TutorialType.HIDDEN_STAR_3) {
            var secret = board.analyzer.GetSecretStarCount();
            if (secret == 0)
                currentTutorialType = TutorialType.NONE;
            else if (secret == 1)
                currentTutorialType = TutorialType.HIDDEN_STAR_1;
            // else TutorialType.HIDDEN_STAR_3 support both hidden stars
        }

        // The fill appears even when no masks follow. HIDDEN_STAR_1, for example, has no entry in
        // GetShapes, so it gets only the fill and its message.
        if (currentTutorialType != TutorialType.NONE) {
            ActivateFill();

            bool stepOneSuccess;
            int[] shapes = GetShapes(currentTutorialType, out stepOneSuccess);
            if (stepOneSuccess)
            {
                Highlight(shapes);
            }

            bool stepTwoSuccess;
            TutorialMessages.MessageType messageType = GetMessage(currentTutorialType, out stepTwoSuccess);
            if (stepTwoSuccess)
            {
                messages.ShowMessage(messageType);
            }
        }
    }

    /// <summary>
    /// Maps a type to highlight codes: ShapeType values below 1000, background types plus 1000, and
    /// HL_ constants for special routines. A code repeated n times asks for n targets of that kind.
    /// </summary>
    private int[] GetShapes (TutorialType tutorialType, out bool success)
    {
        success = true;
        switch (tutorialType)
        {
            case TutorialType.CRATES:
                return new int[]{ 5 };
            case TutorialType.FISH_PATH:
                return new int[]{ 16, 15 };
            case TutorialType.ABSORBER:
                return new int[]{ 17, 19 };
            case TutorialType.TINTABLE:
                return new int[]{ 1001 };
            case TutorialType.CANNON:
                return new int[]{ 21, 20 };

            case TutorialType.BATTLE_1:
                return new int[]{ 25, 25 };

            case TutorialType.ELECTRICAL_WALL:
                return new int[]{ 1008, 19 };
            case TutorialType.STRIPE:
                return new int[] { 1010, 1010 };
            case TutorialType.GLOBE_FISH:
                return new int[]{ 23, 23, 23, 23 };
            case TutorialType.GOLDEN_EGG:
                return new int[]{ 11, 11, 11 };
            case TutorialType.REPELLER:
                return new int[]{ 18, 19 };
            case TutorialType.NON_FISH_PATH:
                return new int[]{ 1007 };
            case TutorialType.TELEPORT:
                return new int[] { 1011, 1012 };

            case TutorialType.LEAF:
                return new int[]{ HL_CODE_LEAF };
            case TutorialType.BUTTON:
                return new int[] { 1004 };

            case TutorialType.BATTLE_2:
                return new int[]{ 25, 25, 25, 25, HL_CODE_BOSS_WEAKNESS };

            case TutorialType.GLOBE_FISH_2:
                return new int[]{ 24, 24, 24, 24 };

            case TutorialType.KEY:
                return new int[]{ 8, 10 };

            case TutorialType.BATTLE_3:
                return new int[]{ HL_CODE_BOSS_WEAKNESS_2 };

            case TutorialType.BREAKABLE_WALLS:
                return new int[]{ HL_CODE_BREAKABLE_WALLS };

            case TutorialType.SWAPPABLE:
                return new int[]{ 12 };

            case TutorialType.MOON:
                return new int[]{ 16, 29, 5 };

            case TutorialType.JUMPER:
                return new int[]{ 31, 1014 };

            case TutorialType.ROBOTURNIP:
                return new int[]{ 30, 1015 };
            case TutorialType.JUMPER_TIP:
                return new int[] { 31 };
            case TutorialType.PADLOCK:
                return new int[] { HL_CODE_PADLOCK };
            case TutorialType.GLOBE_FISH_4:
                return new int[] { 33, 33, 33, 33, 33, 33 };
            case TutorialType.GLOBE_FISH_3:
                return new int[] { 32 };
            case TutorialType.BUTTON_DORMANT:
                return new int[] { 1016 };
            case TutorialType.HIDDEN_STAR_2:
                return new int[]{ 29, 29, 29, 29 };
            case TutorialType.BATTLE_SM2_1:
                return new int[]{ 34, 34, 15, 16, HL_FAIRY_1, HL_FAIRY_2, HL_BOSS, HL_TIM_ENERGY };
            // A type with no entry reports failure, and Activate then ignores the returned array.
            default:
                success = false;
                return new int[1];
        }
    }

    /// <summary>
    /// Every type except NONE has a message entry.
    /// </summary>
    private TutorialMessages.MessageType GetMessage (TutorialType tutorialType, out bool success)
    {
        success = true;
        switch (tutorialType)
        {
            case TutorialType.CRATES:
                return TutorialMessages.MessageType.CRATE;
            case TutorialType.FISH_PATH:
                return TutorialMessages.MessageType.FISH_PATH;
            case TutorialType.ABSORBER:
                return TutorialMessages.MessageType.ABSORBER;
            case TutorialType.TINTABLE:
                return TutorialMessages.MessageType.TINTABLE;
            case TutorialType.CANNON:
                return TutorialMessages.MessageType.CANNON;

            case TutorialType.BATTLE_1:
                return TutorialMessages.MessageType.BATTLE_1;

            case TutorialType.ELECTRICAL_WALL:
                return TutorialMessages.MessageType.ELECTRICAL_WALL;
            case TutorialType.STRIPE:
                return TutorialMessages.MessageType.STRIPE;
            case TutorialType.GLOBE_FISH:
                return TutorialMessages.MessageType.GLOBE_FISH;
            case TutorialType.GOLDEN_EGG:
                return TutorialMessages.MessageType.GOLDEN_EGG;
            case TutorialType.REPELLER:
                return TutorialMessages.MessageType.REPELLER;
            case TutorialType.NON_FISH_PATH:
                return TutorialMessages.MessageType.NON_FISH_PATH;
            case TutorialType.TELEPORT:
                return TutorialMessages.MessageType.TELEPORT;

            case TutorialType.LEAF:
                return TutorialMessages.MessageType.LEAF;
            case TutorialType.BUTTON:
                return TutorialMessages.MessageType.BUTTON;

            case TutorialType.BATTLE_2:
                return TutorialMessages.MessageType.BATTLE_2;

            case TutorialType.GLOBE_FISH_2:
                return TutorialMessages.MessageType.GLOBE_FISH_2;

            case TutorialType.KEY:
                return TutorialMessages.MessageType.KEY;

            case TutorialType.BATTLE_3:
                return TutorialMessages.MessageType.BATTLE_3;

            case TutorialType.BREAKABLE_WALLS:
                return TutorialMessages.MessageType.BREAKABLE_WALLS;
            case TutorialType.SWAPPABLE:
                return TutorialMessages.MessageType.SWAPPABLE;
            case TutorialType.SWAPPABLE_EXT:
                return TutorialMessages.MessageType.SWAPPABLE_EXT;
            case TutorialType.TIP_FISH:
                return TutorialMessages.MessageType.TIP_FISH;
            case TutorialType.TIP_BATTLE_6:
                return TutorialMessages.MessageType.TIP_BATTLE_6;
            case TutorialType.TIP_BATTLE_7:
                return TutorialMessages.MessageType.TIP_BATTLE_7;

            case TutorialType.MOON:
                return TutorialMessages.MessageType.MOON;

            case TutorialType.JUMPER:
                return TutorialMessages.MessageType.JUMPER;

            case TutorialType.ROBOTURNIP:
                return TutorialMessages.MessageType.ROBOTURNIP;
            case TutorialType.JUMPER_TIP:
                return TutorialMessages.MessageType.JUMPER_TIP;
            case TutorialType.PADLOCK:
                return TutorialMessages.MessageType.PADLOCK;
            case TutorialType.GLOBE_FISH_4:
                return TutorialMessages.MessageType.GLOBE_FISH_4;
            case TutorialType.GLOBE_FISH_3:
                return TutorialMessages.MessageType.GLOBE_FISH_3;
            case TutorialType.BUTTON_DORMANT:
                return TutorialMessages.MessageType.BUTTON_DORMANT;
            case TutorialType.HIDDEN_STAR_1:
                return TutorialMessages.MessageType.HIDDEN_STAR_1;
            case TutorialType.HIDDEN_STAR_2:
                return TutorialMessages.MessageType.HIDDEN_STAR_2;
            case TutorialType.HIDDEN_STAR_3:
                return TutorialMessages.MessageType.HIDDEN_STAR_3;
            case TutorialType.BATTLE_SM2_1:
                return TutorialMessages.MessageType.BATTLE_SM2_1;
            case TutorialType.HIDDEN_BUTTON_BUSH:
                return TutorialMessages.MessageType.HIDDEN_BUTTON_BUSH;
            case TutorialType.ACADEMY_1:
                return TutorialMessages.MessageType.ACADEMY_1;
            case TutorialType.ACADEMY_2:
                return TutorialMessages.MessageType.ACADEMY_2;
            case TutorialType.ACADEMY_3:
                return TutorialMessages.MessageType.ACADEMY_3;
            case TutorialType.ACADEMY_4:
                return TutorialMessages.MessageType.ACADEMY_4;
            // Reached only for NONE or values outside the enum. success is false, so Activate
            // shows nothing and ignores CRATE.
            default:
                success = false;
                return TutorialMessages.MessageType.CRATE;
        }
    }
}
