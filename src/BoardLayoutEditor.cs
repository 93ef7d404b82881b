/*
 * Holds one BoardLayout, loads it from a level store, edits it through UI callbacks and writes it
 * back, pushing every change to the board through Invalidate. Start uses the active player profile
 * to choose between the academy level and the regular level. ReadLevel and ReadAcademyLevel set
 * the edit mode and the oracle's level before loading, and Write and Read use the oracle's level
 * as the save slot. Each dropdown or input handler changes one layout field and then calls
 * Invalidate. Invalidate reassigns the layout, refreshes the info text and controls, clears the
 * pending electrical wall point and teleport, and in normal mode records the level in the player
 * profile. While the edit panel is shown, Update maps the KEY_* keys to the panels, saving,
 * reloading and the cell tools, and paints currentItem on the clicked cell.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using System.Globalization;

public class BoardLayoutEditor : MonoBehaviour
{
    public enum BoardItem
    {
        NONE,
        CRATE,
        SIMPLE_KEY,
        SIMPLE_KEY_EXT,
        DYN_KEY,
        DOOR,
        EGG,
        EGG_TARGET,
        TINTABLE,
        WALL,
        WALL_BREAKABLE,
        WALL_CLEAR,
        FREE_SWAPPER,
        FREE_SWAPPER_MR,
        FISH,
        CAT,
        NO_FISH_PATH,
        ELECTRICAL_BARRIER,
        ABSORBER,
        REPELLER,
        ABSORBABLE,
        PADLOCK,
        EMPTY_START,
        LEAVES,
        STRIPE,
        STRIPE_SOURCE,
        ROCK,
        CANNON,
        TELEPORT_SOURCE,
        TELEPORT_DESTINATION,
        TELEPORT_LINK,
        BUTTON_BASIC,
        GLOBE_FISH,
        GLOBE_FISH_2,
        BATTLE_SHOOTER,
        ROYAL_AVATAR,
        ROYAL_PATH,
        ROYAL_GOAL,
        ROYAL_ATTRACTOR,
        ROYAL_TURNIP,
        ROYAL_TURNIP_TARGET,
        ROYAL_JUMPER,
        BUTTON_DORMANT,
        GLOBE_FISH_3,
        GLOBE_FISH_4,
        STAR,
        BOSS_BOMB,
    }

    private enum EditMode
    {
        NORMAL,
        ACADEMY,
    }

    public static KeyCode KEY_DEBUG_1 = KeyCode.F10;
    public static KeyCode KEY_DEBUG_2 = KeyCode.F11;

    public static KeyCode KEY_RESET = KeyCode.R;
    public static KeyCode KEY_SAVE = KeyCode.F2;
    public static KeyCode KEY_TOGGLE_EDIT_PANEL = KeyCode.F3;
    public static KeyCode KEY_TOGGLE_SAVE_LOAD_LEVEL = KeyCode.F4;
    public static KeyCode KEY_TOGGLE_EDIT_GOALS = KeyCode.F5;
    public static KeyCode KEY_TOGGLE_EDIT_LEVEL = KeyCode.F6;
    public static KeyCode KEY_TOGGLE_TOOLS_PANEL = KeyCode.F8;

    public static KeyCode KEY_SINGLE_DESTROYER = KeyCode.X;
    public static KeyCode KEY_TOGGLE_CELL_VISIBLE = KeyCode.V;
    public static KeyCode KEY_CELL_INFO = KeyCode.LeftShift;
    public static KeyCode KEY_REMOVE_LAST_WALL_ELECTRICAL = KeyCode.Backspace;

    public static KeyCode KEY_FORCE_VICTORY = KeyCode.F;
    public static KeyCode KEY_FORCE_DEFEAT = KeyCode.D;

    public static KeyCode KEY_PLACE_POWER_UP = KeyCode.F12;

    public static KeyCode KEY_MISSING_GOALS = KeyCode.M;

    public SessionBoard board;

    public Oracle oracle;

    public GameObject EditPanel;
    public GameObject EditToolsPanel;
    public GameObject SaveLoadLevelPanel;
    public GameObject SaveLoadAcademyLevelPanel;
    public GameObject GoalsLevelPanel;
    public GameObject LevelItemsPanel;
    public Button LevelItemButton;

    public Text InfoText;
    public Text CurrentItemText;
    public Dropdown TilesetDropdown;
    public Dropdown BackgroundDropdown;
    public Dropdown ExtraSetDropdown;
    public Dropdown ColumnChangeDropdown;
    public Dropdown TutorialDropdown;
    public Dropdown BossDropdown;
    public Dropdown PowerUpsDropdown;
    public InputField OffsetXInput;
    public InputField OffsetYInput;
    public Dropdown AcademyDropdown;

    public MissingGoalHL missingGoalHL;

    public Button[] ResizeButtons;
    /// <summary>
    /// Every assignment also refreshes CurrentItemText through UpdateCurrentItem, so writing
    /// _currentItem directly would leave the label stale.
    /// </summary>
    public BoardItem currentItem
    {
        get => _currentItem; set
        {
            _currentItem = value;
            UpdateCurrentItem();
        }
    }

    private BoardLayout layout;

    private EditMode editMode;

    private BoardItem _currentItem;


    /// <summary>
    /// The board's Hajimete call comes before any read, because every read ends in Invalidate,
    /// which assigns the layout to the board.
    /// </summary>
    private void Start()
    {
        EditToolsPanel.gameObject.SetActive(false);

        // One button per item in the level-items panel; a click on it picks the item to paint.
        foreach (BoardItem item in System.Enum.GetValues(typeof(BoardItem)))
        {
            Button button = Instantiate(LevelItemButton, LevelItemsPanel.transform);
            button.GetComponentInChildren<Text>(true).text = GetItemCaption(item);
            button.onClick.AddListener(() => currentItem = item);
        }
        
        board.Hajimete();

        // A level or lesson with no file yet is read over this empty layout and keeps it.
        CreateEmptyLayout();
        if (SessionPlayerProfile.active != null && SessionPlayerProfile.active.inTutorialMode)
        {
            editMode = EditMode.ACADEMY;
            ReadAcademyLevel(SessionPlayerProfile.active.lastTutorial);
        }
        else
        {
            editMode = EditMode.NORMAL;
            ReadLevel(GetLevelToPlay());
        }
    }
   

    /// <summary>
    /// F3 shows or hides the edit panel. Every other key and the board clicks act only while it is
    /// shown, so a player's keys and clicks in a level edit nothing. The cell keys and the clicks
    /// act on the board cell under the pointer.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KEY_TOGGLE_EDIT_PANEL))
            ToggleEditPanel();

        if (!EditPanel.activeSelf)
            return;

        if (Input.GetKeyDown(KEY_TOGGLE_SAVE_LOAD_LEVEL))
        {
            if (editMode == EditMode.ACADEMY)
                ToggleSaveLoadAcademyLevel();
            else
                ToggleSaveLoadLevel();
        }

        if (Input.GetKeyDown(KEY_TOGGLE_EDIT_GOALS))
            ToggleGoalsLevel();

        if (Input.GetKeyDown(KEY_TOGGLE_EDIT_LEVEL))
            ToggleEditLevelItems();

        if (Input.GetKeyDown(KEY_TOGGLE_TOOLS_PANEL))
            ToggleToolsPanel();

        if (Input.GetKeyDown(KEY_SAVE))
        {
            if (editMode == EditMode.ACADEMY)
                WriteAcademyLevel(academyLevel);
            else
                Write();
        }

        if (Input.GetKeyDown(KEY_RESET))
        {
            if (editMode == EditMode.ACADEMY)
                ReadAcademyLevel();
            else
                Read();
        }

        if (Input.GetKeyDown(KEY_FORCE_VICTORY))
            oracle.OnVictory();

        if (Input.GetKeyDown(KEY_FORCE_DEFEAT))
            oracle.OnDefeat(Oracle.DefeatType.Moves);

        if (Input.GetKeyDown(KEY_MISSING_GOALS))
            missingGoalHL.HighlightAll();

        if (Input.GetKeyDown(KEY_REMOVE_LAST_WALL_ELECTRICAL))
        {
            layout.RemoveWallElectrical(lastElectricalWall.Item1, lastElectricalWall.Item2, lastElectricalWall.Item3, lastElectricalWall.Item4);
            Invalidate();
        }

        // Up and down add and remove a row, right and left a column.
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            AddRow();
            Invalidate();
        }

        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            RemoveRow();
            Invalidate();
        }

        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            AddCol();
            Invalidate();
        }

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            RemoveCol();
            Invalidate();
        }

        // The first of the board's own tiles and pieces under the pointer names the cell. Other
        // objects there may carry a tile too, as the cell selector does, and are passed over.
        int row = -1, col = -1;
        foreach (RaycastHit2D hit in Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero))
        {
            GameObject cell = hit.collider.gameObject;
            GetCellRowCol(cell, out row, out col);
            if (row != -1 && (board[row, col] == cell || board.GetBackground(row, col) == cell))
                break;
            row = col = -1;
        }

        if (row == -1)
            return;

        if (Input.GetKeyDown(KEY_PLACE_POWER_UP))
        {
            if (board[row, col] != null)
                board[row, col].ReturnToSuperPool();
            board[row, col] = board.powerUpsInBoard.CreatePowerUp(PowerUpsInBoard.PIB.BASIC, row, col);
        }

        if (Input.GetKeyDown(KEY_SINGLE_DESTROYER) && board[row, col] != null)
            board.powerUps.ActivateImmediate(PowerUps.Power.DESTROYER_SINGLE_CELL, board[row, col]);

        if (Input.GetKeyDown(KEY_TOGGLE_CELL_VISIBLE))
        {
            layout.ToggleProperty(row, col, BoardLayout.Property.VISIBLE);
            Invalidate();
        }

        // For example "Cell 2, 3: Blue on Basic, walls: up, breakable: --".
        if (Input.GetKeyDown(KEY_CELL_INFO))
        {
            string piece = board[row, col] != null ? board[row, col].GetComponent<Shape>().Type.ToString() : "--";
            string tile = board.GetBackground(row, col).GetComponent<BackgroundTile>().Type.ToString();
            InfoText.text = string.Format("Cell {0}, {1}: {2} on {3}, walls:{4}, breakable:{5}", row, col, piece, tile, GetWallSolidList(row, col), GetWallBreakList(row, col));
        }

        if (IsMouseButtonDown(0))
            PaintItem(row, col, false);
        else if (IsMouseButtonDown(1))
            PaintItem(row, col, true);
    }

    /// <summary>
    /// Returns the profile's last regular level clamped into 1..OracleData.MAX_LEVELS, or 1 when no
    /// profile is active; for example a stored 0 becomes 1.
    /// </summary>
    private int GetLevelToPlay()
    {
        int level = 1;

        if (SessionPlayerProfile.active != null)
        {
            level = Mathf.Clamp(SessionPlayerProfile.active.lastM3level, 1, OracleData.MAX_LEVELS);
        }
        return level;
    }
    
    /// <summary>
    /// Starts a fresh 1x1 layout, so resizing never carries items or settings over from the
    /// previous layout object.
    /// </summary>
    private void CreateEmptyLayout()
    {
        layout = new BoardLayout();
        layout.Rows = 1;
        layout.Cols = 1;
    }


    /// <summary>
    /// Lists the solid walls on the cell's sides in the fixed order down, up, right, left, each
    /// with a leading space, or " --" when there are none; a cell walled below and on the left
    /// gives " down left".
    /// </summary>
    private string GetWallSolidList(int row, int col)
    {
        string str = "";

        if (board.HasWallSolid(row, col, WallType.Down))
            str += " down";

        if (board.HasWallSolid(row, col, WallType.Up))
            str += " up";

        if (board.HasWallSolid(row, col, WallType.Right))
            str += " right";

        if (board.HasWallSolid(row, col, WallType.Left))
            str += " left";

        if (str == "")
            str = " --";

        return str;
    }

    /// <summary>
    /// Same scheme as GetWallSolidList, but for breakable walls.
    /// </summary>
    private string GetWallBreakList(int row, int col)
    {
        string str = "";

        if (board.HasWallBreak(row, col, WallType.Down))
            str += " down";

        if (board.HasWallBreak(row, col, WallType.Up))
            str += " up";

        if (board.HasWallBreak(row, col, WallType.Right))
            str += " right";

        if (board.HasWallBreak(row, col, WallType.Left))
            str += " left";

        if (str == "")
            str = " --";

        return str;
    }


    /// <summary>
    /// Fixed en-US casing rules, so item captions do not change with the machine's culture.
    /// </summary>
    private static TextInfo myTI = new CultureInfo("en-US", false).TextInfo;

    /// <summary>
    /// Replaces underscores with spaces before title-casing, so WALL_BREAKABLE is cased as two
    /// words.
    /// </summary>
    public static string GetItemCaption(BoardItem item)
    {
        string caption = item.ToString().Replace("_", " ");
        return myTI.ToTitleCase(caption.ToLowerInvariant());
    }
    
    private void UpdateCurrentItem()
    {
        CurrentItemText.text = _currentItem.ToString();
    }
    
    /// <summary>
    /// Scans Alpha0 through Alpha9 in order and returns true for the first held key, with alphakey
    /// set to its digit (holding 3 gives 3). If no key is held it returns false and alphakey ends
    /// at 10.
    /// </summary>
    private bool GetAlpha(out int alphakey)
    {
        int last_alpha = (int)KeyCode.Alpha9;
        alphakey = 0;

        for (int i = (int)KeyCode.Alpha0; i <= last_alpha; i++)
        {
            if (Input.GetKey((KeyCode)i))
                return true;
            alphakey++;
        }
        return false;
    }

    /// <summary>
    /// (-1, -1) means nothing is pending; Invalidate resets the point and the teleport cell but not
    /// lastElectricalWall.
    /// </summary>
    private (int, int) lastElectricalWallPoint = (-1, -1);
    private (int, int, int, int) lastElectricalWall = (-1, -1, -1, -1);

    private (int, int) lastTeleport = (-1, -1);

    /// <summary>
    /// Reads the position from a BackgroundTile first and a Shape second; a null object or one with
    /// neither component yields row and col of -1.
    /// </summary>
    void GetCellRowCol(GameObject cell, out int row, out int col)
    {
        if (cell != null)
        {
            BackgroundTile bt = cell.GetComponent<BackgroundTile>();
            if (bt != null)
            {
                row = bt.Row;
                col = bt.Column;
                return;
            }

            Shape sh = cell.GetComponent<Shape>();
            if (sh != null)
            {
                row = sh.Row;
                col = sh.Column;
                return;
            }
        }

        row = col = -1;
    }

    /// <summary>
    /// A click counts only when the pointer is not over UI, so clicks on the editor panels do not
    /// reach the board.
    /// </summary>
    private bool IsMouseButtonDown(int button)
    {
        return Input.GetMouseButtonDown(button) && !Utilities.IsPointerOverUIObject();
    }

    /// <summary>
    /// The on/off property that paints each plain item; the other items have members of their own.
    /// </summary>
    private static readonly Dictionary<BoardItem, BoardLayout.Property> ItemProperties = new Dictionary<BoardItem, BoardLayout.Property>
    {
        { BoardItem.CRATE, BoardLayout.Property.CRATE },
        { BoardItem.SIMPLE_KEY, BoardLayout.Property.SIMPLE_KEY },
        { BoardItem.SIMPLE_KEY_EXT, BoardLayout.Property.SIMPLE_KEY_EXT },
        { BoardItem.DYN_KEY, BoardLayout.Property.DYN_KEY },
        { BoardItem.DOOR, BoardLayout.Property.DOOR },
        { BoardItem.EGG, BoardLayout.Property.EGG },
        { BoardItem.EGG_TARGET, BoardLayout.Property.EGG_TARGET },
        { BoardItem.TINTABLE, BoardLayout.Property.TINTABLE },
        { BoardItem.FREE_SWAPPER, BoardLayout.Property.FREE_SWAPPER },
        { BoardItem.FREE_SWAPPER_MR, BoardLayout.Property.FREE_SWAPPER_MATCH_RESTRICTED },
        { BoardItem.FISH, BoardLayout.Property.SMELLY_FISH },
        { BoardItem.CAT, BoardLayout.Property.AVATAR },
        { BoardItem.NO_FISH_PATH, BoardLayout.Property.NO_SMELLY },
        { BoardItem.ABSORBABLE, BoardLayout.Property.ABSORBABLE },
        { BoardItem.PADLOCK, BoardLayout.Property.PADLOCK },
        { BoardItem.EMPTY_START, BoardLayout.Property.EMPTY_START },
        { BoardItem.LEAVES, BoardLayout.Property.LEAVES },
        { BoardItem.STRIPE, BoardLayout.Property.STRIPE },
        { BoardItem.STRIPE_SOURCE, BoardLayout.Property.STRIPE_SOURCE },
        { BoardItem.ROCK, BoardLayout.Property.ROCK },
        { BoardItem.CANNON, BoardLayout.Property.CANNON },
        { BoardItem.TELEPORT_SOURCE, BoardLayout.Property.TELEPORT_SOURCE },
        { BoardItem.TELEPORT_DESTINATION, BoardLayout.Property.TELEPORT_DESTINATION },
        { BoardItem.GLOBE_FISH, BoardLayout.Property.GLOBE_FISH },
        { BoardItem.GLOBE_FISH_2, BoardLayout.Property.GLOBE_FISH2 },
        { BoardItem.GLOBE_FISH_3, BoardLayout.Property.GLOBE_FISH3 },
        { BoardItem.GLOBE_FISH_4, BoardLayout.Property.GLOBE_FISH4 },
        { BoardItem.BATTLE_SHOOTER, BoardLayout.Property.BATTLE_SHOOTER },
        { BoardItem.ROYAL_AVATAR, BoardLayout.Property.ROYAL_AVATAR },
        { BoardItem.ROYAL_PATH, BoardLayout.Property.ROYAL_PATH },
        { BoardItem.ROYAL_GOAL, BoardLayout.Property.ROYAL_GOAL },
        { BoardItem.ROYAL_ATTRACTOR, BoardLayout.Property.ROYAL_ATTRACTOR },
        { BoardItem.ROYAL_TURNIP, BoardLayout.Property.ROYAL_TURNIP },
        { BoardItem.ROYAL_TURNIP_TARGET, BoardLayout.Property.ROYAL_TURNIP_TARGET },
        { BoardItem.ROYAL_JUMPER, BoardLayout.Property.ROYAL_JUMPER },
        { BoardItem.BOSS_BOMB, BoardLayout.Property.BOSS_BOMB },
    };

    /// <summary>
    /// Paints currentItem on the cell, or takes it away when remove is set, then shows the change.
    /// The items that carry a number take it from the digit held (a wall's side as a WallType, an
    /// absorber's direction, a button's action, a star's type) and are not painted without one.
    /// The electrical barrier and the teleport link take two clicks: the first only records its
    /// cell, which Invalidate would drop.
    /// </summary>
    private void PaintItem(int row, int col, bool remove)
    {
        bool digit = GetAlpha(out int alpha);

        if (ItemProperties.TryGetValue(currentItem, out BoardLayout.Property property))
            layout.SetProperty(row, col, !remove, property);

        switch (currentItem)
        {
            case BoardItem.NONE:
                return;

            case BoardItem.WALL:
                if (remove)
                    layout.ClearWalls(row, col);
                else if (digit)
                    layout.ToggleWall(row, col, (WallType)alpha);
                break;

            case BoardItem.WALL_BREAKABLE:
                if (remove)
                    layout.ClearWalls(row, col);
                else if (digit)
                    layout.ToggleWallBreakable(row, col, (WallType)alpha);
                break;

            case BoardItem.WALL_CLEAR:
                layout.ClearWalls(row, col);
                break;

            case BoardItem.ELECTRICAL_BARRIER:
                if (remove)
                {
                    var wall = layout.GetWallElectrical(row, col);
                    layout.RemoveWallElectrical(wall.Item1, wall.Item2, wall.Item3, wall.Item4);
                }
                else if (lastElectricalWallPoint == (-1, -1))
                {
                    lastElectricalWallPoint = (row, col);
                    return;
                }
                else
                {
                    lastElectricalWall = (lastElectricalWallPoint.Item1, lastElectricalWallPoint.Item2, row, col);
                    layout.AddWallElectrical(lastElectricalWall.Item1, lastElectricalWall.Item2, row, col);
                }
                break;

            case BoardItem.TELEPORT_LINK:
                if (remove)
                {
                    layout.UnlinkTeleport(row, col);
                }
                else if (lastTeleport == (-1, -1))
                {
                    lastTeleport = (row, col);
                    return;
                }
                else
                {
                    layout.LinkTeleport(lastTeleport.Item1, lastTeleport.Item2, row, col);
                }
                break;

            case BoardItem.ABSORBER:
                if (remove)
                    layout.RemoveAbsorber(row, col);
                else if (digit)
                    layout.AddAbsorber(row, col, alpha);
                break;

            case BoardItem.REPELLER:
                if (remove)
                    layout.RemoveAbsorberInv(row, col);
                else if (digit)
                    layout.AddAbsorberInv(row, col, alpha);
                break;

            case BoardItem.BUTTON_BASIC:
                if (remove)
                    layout.RemoveButton(row, col);
                else if (digit)
                    layout.SetButtonAction(row, col, alpha);
                break;

            case BoardItem.BUTTON_DORMANT:
                if (remove)
                    layout.RemoveButtonDormant(row, col);
                else if (digit)
                    layout.SetButtonDormantAction(row, col, alpha);
                break;

            case BoardItem.STAR:
                if (remove)
                    layout.RemoveStar(row, col);
                else if (digit)
                    layout.SetStarType(row, col, alpha);
                break;
        }

        Invalidate();
    }

    private void AddRow()
    {
        layout.Rows++;
    }

    /// <summary>
    /// The row count never falls below 1.
    /// </summary>
    private void RemoveRow()
    {
        layout.Rows--;
        if (layout.Rows <= 0)
            layout.Rows = 1;
    }

    private void AddCol()
    {
        layout.Cols++;
    }

    /// <summary>
    /// The column count never falls below 1.
    /// </summary>
    private void RemoveCol()
    {
        layout.Cols--;
        if (layout.Cols <= 0)
            layout.Cols = 1;
    }

    private void Invalidate()
    {
        // Only regular levels touch the profile; academy editing leaves it alone.
        if (SessionPlayerProfile.active != null && editMode == EditMode.NORMAL)
        {
            int level = oracle.GetLevel();
            int level_max = SessionPlayerProfile.active.maxM3levelVisited;

            // Keeps the highest level seen: a stored max of 12 with current level 15 stores 15,
            // while current level 9 keeps 12.
            if (oracle.GetLevel() > SessionPlayerProfile.active.maxM3levelVisited)
            {
                level_max = oracle.GetLevel();
            }

            // level and level_max are taken before ReadActivePlayer runs, then set on the active
            // profile and written.
            SessionPlayerProfile.ReadActivePlayer();
            SessionPlayerProfile.active.lastM3level = level;
            SessionPlayerProfile.active.maxM3levelVisited = level_max;
            SessionPlayerProfile.WriteActivePlayer();
        }

        board.AssignLayout(layout);

        // A level of 0 or below, as academy mode sets, shows "*" instead of a number, for example
        // "Lv * : 9 x 9".
        string level_str = oracle.GetLevel() <= 0 ? "*" : string.Format("{0}", oracle.GetLevel());
        InfoText.text = string.Format("Lv {0} : {1} x {2}", level_str, layout.Rows, layout.Cols);

        // The WithoutNotify setters sync the controls without firing change events back into the
        // handlers that call Invalidate.
        ColumnChangeDropdown.SetValueWithoutNotify((int)layout.columnChange);
        TutorialDropdown.SetValueWithoutNotify((int)layout.tutorial);
        BossDropdown.SetValueWithoutNotify((int)layout.boss);
        PowerUpsDropdown.SetValueWithoutNotify((int)layout.allowedPowerUps);

        OffsetXInput.SetTextWithoutNotify(string.Format("{0}", layout.Offset_X));
        OffsetYInput.SetTextWithoutNotify(string.Format("{0}", layout.Offset_Y));

        AcademyDropdown.SetValueWithoutNotify((int)layout.catAcademyLesson);

        // Pending electrical wall and teleport picks are dropped whenever the layout is reapplied.
        lastElectricalWallPoint = (-1, -1);
        lastTeleport = (-1, -1);

        oracle.Hajimete();
    }


    
    private void ToggleEditPanel()
    {
        EditPanel.SetActive(!EditPanel.activeSelf);
    }


    /// <summary>
    /// The window's Activate runs only when the toggle has just shown it.
    /// </summary>
    private void ToggleSaveLoadLevel()
    {
        SaveLoadLevelPanel.SetActive(!SaveLoadLevelPanel.activeSelf);

        if (SaveLoadLevelPanel.activeSelf)
            SaveLoadLevelPanel.GetComponent<WindowLevelEdit>().Activate();
    }

    private void ToggleSaveLoadAcademyLevel()
    {
        SaveLoadAcademyLevelPanel.SetActive(!SaveLoadAcademyLevelPanel.activeSelf);

        if (SaveLoadAcademyLevelPanel.activeSelf)
            SaveLoadAcademyLevelPanel.GetComponent<WindowAcademyLevelEdit>().Activate();
    }

    private void ToggleEditLevelItems()
    {
        LevelItemsPanel.SetActive(!LevelItemsPanel.activeSelf);
    }

    /// <summary>
    /// The goals window receives the current layout when shown and Deactivate when hidden.
    /// </summary>
    private void ToggleGoalsLevel()
    {
        GoalsLevelPanel.SetActive(!GoalsLevelPanel.activeSelf);

        if (GoalsLevelPanel.activeSelf)
            GoalsLevelPanel.GetComponent<WindowLevelGoals>().Activate(layout);
        else
            GoalsLevelPanel.GetComponent<WindowLevelGoals>().Deactivate();

    }
    
    private void ToggleToolsPanel()
    {
        EditToolsPanel.SetActive(!EditToolsPanel.activeSelf);
    }


    

    public void OnTilesetChanged(int value)
    {
        layout.TileSet = value;
        Invalidate();
    }

    public void OnBKsetChanged(int value)
    {
        layout.BackgroundSet = value;
        Invalidate();
    }

    public void OnExtraSetChanged(int value)
    {
        layout.ExtraSet = value;
        Invalidate();
    }

    /// <summary>
    /// These handlers cast the dropdown index straight to the enum, so the option order in each
    /// dropdown must match the enum order.
    /// </summary>
    public void OnColumnChangeChanged(int value)
    {
        layout.columnChange = (BoardLayout.ColumnChange)value;
        Invalidate();
    }
    public void OnTutorialChanged(int value)
    {
        layout.tutorial = (Tutorial.TutorialType)value;
        Invalidate();
    }

    public void OnBossChanged(int value)
    {
        layout.boss = (SessionBoss.Type)value;
        Invalidate();
    }

    public void OnAllowedPowerUpsChanged(int value)
    {
        layout.allowedPowerUps = (BoardLayout.AllowedPowerUps)value;
        Invalidate();
    }

    public void OnAcademyChanged(int value)
    {
        layout.catAcademyLesson = (CatAcademy.Lesson)value;
        Invalidate();
    }

    /// <summary>
    /// Text that does not parse leaves the offset unchanged, but Invalidate still runs and writes
    /// the stored value back into the field, so the bad input is reverted on screen.
    /// </summary>
    public void OnEditedOffsetX()
    {
        string value = OffsetXInput.text;
        
        Debug.Log(value);

        if (int.TryParse(value, out int val))
        {
            layout.Offset_X = val;

            Debug.Log(val);
        }
        
        Invalidate();
    }

    public void OnEditedOffsetY()
    {
        if (int.TryParse(OffsetYInput.text, out int val))
        {
            layout.Offset_Y = val;
        }

        Invalidate();
    }

    /// <summary>
    /// The caption "Random" gives each side an integer from 7 to 24, because Random.Range excludes
    /// its maximum for ints. Any other caption must split on 'x' into two parts, so "9 x 11" gives
    /// 9 rows and 11 columns. A part that does not parse becomes 0, and ResizeBoard then clamps it
    /// to 1.
    /// </summary>
    public void ResizeBoard(Button button)
    {
        Text text = button.GetComponentInChildren<Text>();
        if (text == null)
            return;

        if (text.text == "Random")
        {
            CreateEmptyLayout();
            ResizeBoard(UnityEngine.Random.Range(7, 25), UnityEngine.Random.Range(7, 25));
            return;
        }

        string[] parts = text.text.Split('x');
        if (parts.Length != 2)
        {
            Debug.LogWarning("Button needs caption like this: ROWS x COLS");
            return;
        }

        int.TryParse(parts[0], out int rows);
        int.TryParse(parts[1], out int cols);

        CreateEmptyLayout();
        ResizeBoard(rows, cols);
    }

    /// <summary>
    /// Clamps each side into 1..the board maximum, so a request for 0 rows becomes 1, then applies
    /// the layout.
    /// </summary>
    public void ResizeBoard(int rows, int cols)
    {
        layout.Rows = Mathf.Clamp(rows, 1, SessionBoard.MAX_ROWS);
        layout.Cols = Mathf.Clamp(cols, 1, SessionBoard.MAX_COLS);
        Invalidate();
    }


    /// <summary>
    /// Saves to the oracle's current level and refuses level 0 or below, which is what academy
    /// reads set.
    /// </summary>
    public void Write()
    {
        int level = oracle.GetLevel();
        if (level <= 0)
        {
            Debug.LogWarning("Select a level to save");
            return;
        }

        LevelGateway.Write(layout, level);
        Debug.Log(string.Format("Wrote level {0}", level));

        Invalidate();
    }
    /// <summary>
    /// If the store returns null, the current layout stays loaded and is reapplied. Teleport links
    /// are logged as four-number tuples.
    /// </summary>
    public void Read()
    {
        int level = oracle.GetLevel();
        if (level <= 0)
        {
            Debug.LogWarning("Select a level to load");
            return;
        }

        BoardLayout levelLayout = LevelGateway.Read(level);

        if (levelLayout != null)
        {
            layout = levelLayout;
        }

        Debug.Log(string.Format("Read level {0}", level));

        if (layout.TeleportLink.Count > 0)
        {
            string txt = "";
            foreach (var item in this.layout.TeleportLink)
            {
                txt += string.Format("({0}, {1}, {2}, {3}) ", item.Item1, item.Item2, item.Item3, item.Item4);
            }

            Debug.Log("Links: " + txt);
        }


        Invalidate();
    }
   

    /// <summary>
    /// Only levels above OracleData.MAX_LEVELS are ignored here; 0 and below still reach Read,
    /// which rejects them after the oracle level is set and the electrical walls are cleared.
    /// </summary>
    public void ReadLevel(int level)
    {
        if (level > OracleData.MAX_LEVELS)
            return;


        editMode = EditMode.NORMAL;
        oracle.SetLevel(level);

        board.ClearElectricalWalls();

        Read();
    }

    /// <summary>
    /// No range check is done here; Write rejects levels of 0 and below.
    /// </summary>
    public void WriteLevel(int level)
    {
        
        oracle.SetLevel(level);
        Write();
    }

    /// <summary>
    /// Last academy level read or written, -1 until then; the parameterless ReadAcademyLevel
    /// reloads it.
    /// </summary>
    private int academyLevel = -1;

    public void ReadAcademyLevel()
    {
        ReadAcademyLevel(academyLevel);
    }

    /// <summary>
    /// Setting the oracle level to 0 makes Write and Read refuse regular saves and loads, and makes
    /// the info text show "*".
    /// </summary>
    public void ReadAcademyLevel(int level)
    {
        if (level > CatAcademy.MAX_LEVELS)
            return;

        editMode = EditMode.ACADEMY;

        academyLevel = level;

        board.ClearElectricalWalls();

        oracle.SetLevel(0);

        BoardLayout levelLayout = LevelGatewayAcademy.Read(level);

        if (levelLayout != null)
        {
            layout = levelLayout;
        }

        Debug.Log(string.Format("Read ACADEMY level {0}", level));

        Invalidate();
    }
    
    /// <summary>
    /// Academy saves ignore the oracle and use the given level, which must be 1 or more.
    /// </summary>
    public void WriteAcademyLevel(int level)
    {
        if (level <= 0)
        {
            Debug.LogWarning("Select a level to save");
            return;
        }

        academyLevel = level;

        LevelGatewayAcademy.Write(layout, level);
        Debug.Log(string.Format("Wrote ACADEMY level {0}", level));
        
        Invalidate();
    }

}
