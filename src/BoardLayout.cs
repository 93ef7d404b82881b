/*
 * Holds one level's board size, set indices and rule switches, plus one list of cell coordinates
 * per tile feature, with helpers that keep those lists free of duplicate cells. On/off features go
 * through ToggleProperty, SetProperty and HasProperty, which all reach their backing list through
 * GetPropertyList. Features that carry extra data have their own Has, Get, Add and Remove methods,
 * which find entries by a linear scan on row and column: walls with a WallType, electrical walls
 * with two end cells, absorbers with a direction, buttons with an action, group ids, stars and
 * teleport links. The Set methods for these remove the old entry before adding, because the Add
 * methods ignore a cell that already has one. The lists are public fields, so code that writes to
 * them directly skips these duplicate checks.
 */
using System;
using System.Collections.Generic; 

public class BoardLayout 
{   
    public List<(int row, int col)> Goals = new List<(int row, int col)> ();

    public int Rows;
    public int Cols;
    public int TileSet;
    public int BackgroundSet;
    public int ExtraSet;
    public ColumnChange columnChange;
    public Tutorial.TutorialType tutorial;
    public SessionBoss.Type boss;
    public AllowedPowerUps allowedPowerUps;

    public enum ColumnChange
    {
        ALLOWED,
        NONE
    }

    public enum AllowedPowerUps
    {
        ALL,
        NONE
    }

    public int Offset_X;
    public int Offset_Y;

    public CatAcademy.Lesson catAcademyLesson;

    #region Properties

    /// <summary>
    /// Each value maps to exactly one list in GetPropertyList. A new value needs a case there too,
    /// or the lookup returns null and SetProperty and HasProperty throw when they call Contains on
    /// it.
    /// </summary>
    public enum Property
    {
        VISIBLE,
        CRATE,
        SIMPLE_KEY,
        DYN_KEY,
        SIMPLE_KEY_EXT,
        EGG,
        DOOR,
        EGG_TARGET,
        TINTABLE,
        FREE_SWAPPER,
        FREE_SWAPPER_MATCH_RESTRICTED,
        SMELLY_FISH,
        AVATAR,
        NO_SMELLY,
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
        GLOBE_FISH,
        GLOBE_FISH2,
        BATTLE_SHOOTER,
        ROYAL_AVATAR,
        ROYAL_PATH,
        ROYAL_GOAL,
        ROYAL_ATTRACTOR,
        ROYAL_TURNIP,
        ROYAL_TURNIP_TARGET,
        ROYAL_JUMPER,
        GLOBE_FISH3,
        GLOBE_FISH4,
        BOSS_BOMB,
    }

    /// <summary>
    /// Backing list for Property.VISIBLE, so HasProperty with VISIBLE is true exactly when the cell
    /// is listed here.
    /// </summary>
    public List<(int row, int col)> Hidden = new List<(int row, int col)>();
    public List<(int row, int col)> Crate = new List<(int row, int col)>();

    public List<(int row, int col)> SimpleKey = new List<(int row, int col)>();
    public List<(int row, int col)> DynKey = new List<(int row, int col)>();
    public List<(int row, int col)> SimpleKeyExt = new List<(int row, int col)>();

    public List<(int row, int col)> Egg = new List<(int row, int col)>();
    public List<(int row, int col)> Door = new List<(int row, int col)>();
    public List<(int row, int col)> EggTarget = new List<(int row, int col)>();

    public List<(int row, int col)> Tintable = new List<(int row, int col)>();

    /// <summary>
    /// Entries are matched on the whole (row, col, wall) triple, so one cell can hold several
    /// WallType entries at once, each toggled on its own.
    /// </summary>
    public List<(int row, int col,WallType wall)> Wall = new List<(int row, int col,WallType wall)>();
    public List<(int row, int col,WallType wall)> WallBreakable = new List<(int row, int col,WallType wall)>();

    public List<(int row, int col)> FreeSwapper = new List<(int row, int col)>();
    public List<(int row, int col)> FreeSwapperMR = new List<(int row, int col)>();

    public List<(int row, int col)> SmellyFish = new List<(int row, int col)>();

    public List<(int row, int col)> Avatar = new List<(int row, int col)>();
    /// <summary>
    /// Backing list for Property.NO_SMELLY.
    /// </summary>
    public List<(int row, int col)> ForbidFishPath = new List<(int row, int col)>();
    /// <summary>
    /// Each entry joins a start cell to an end cell. Has, Add and Remove match the exact tuple in
    /// that order, so (1,2,1,3) and (1,3,1,2) count as different walls.
    /// </summary>
    public List<(int row, int col,int endRow,int endCol)> WallElectrical = new List<(int row, int col,int endRow,int endCol)>();

    /// <summary>
    /// AddAbsorber allows at most one entry per cell and maps any direction above 3 to 0.
    /// </summary>
    public List<(int row, int col, int dir)> Absorber = new List<(int row, int col, int dir)>();
    public List<(int row, int col, int dir)> AbsorberInv = new List<(int row, int col, int dir)>();
    public List<(int row, int col)> Absorbable = new List<(int row, int col)>();

    public List<(int row, int col)> Padlock = new List<(int row, int col)>();

    public List<(int row, int col)> EmptyStart = new List<(int row, int col)>();

    public List<(int row, int col)> Leaves = new List<(int row, int col)>();

    public List<(int row, int col)> Stripe = new List<(int row, int col)>();
    public List<(int row, int col)> StripeSource = new List<(int row, int col)>();

    public List<(int row, int col)> Rock = new List<(int row, int col)>();

    public List<(int row, int col)> Cannon = new List<(int row, int col)>();

    public List<(int row, int col)> TeleportSource = new List<(int row, int col)>();
    public List<(int row, int col)> TeleportDestination = new List<(int row, int col)>();
    /// <summary>
    /// Each entry runs from a teleport source cell to a teleport destination cell. LinkTeleport
    /// keeps at most one link per source, while a destination can be the target of several sources.
    /// </summary>
    public List<(int rowS, int colS, int rowD, int colD)> TeleportLink = new List<(int rowS, int colS, int rowD, int colD)>();

    public List<(int row, int col,int action)> ButtonBasic = new List<(int row, int col,int action)>();
    /// <summary>
    /// A cell may appear several times with different group ids. AddToGroup stops the same (row,
    /// col, group) triple from being stored twice.
    /// </summary>
    public List<(int row, int col, int group)> Group = new List<(int row, int col,int group)>();

    public List<(int row, int col)> GlobeFish = new List<(int row, int col)>();
    public List<(int row, int col)> GlobeFish2 = new List<(int row, int col)>();
    public List<(int row, int col)> GlobeFish3 = new List<(int row, int col)>();
    public List<(int row, int col)> GlobeFish4 = new List<(int row, int col)>();

    public List<(int row, int col)> BattleShooter = new List<(int row, int col)>();

    public List<(int row, int col)> RoyalAvatar = new List<(int row, int col)>();
    public List<(int row, int col)> RoyalPath = new List<(int row, int col)>();
    public List<(int row, int col)> RoyalGoal = new List<(int row, int col)>();
    public List<(int row, int col)> RoyalAttractor = new List<(int row, int col)>();
    public List<(int row, int col)> RoyalTurnip = new List<(int row, int col)>();
    public List<(int row, int col)> RoyalTurnipTarget = new List<(int row, int col)>();
    public List<(int row, int col)> RoyalJumper = new List<(int row, int col)>();

    public List<(int row, int col, int action)> ButtonDormant = new List<(int row, int col, int action)>();

    /// <summary>
    /// AddStar allows at most one star per cell. The Set methods below rewrite one field and keep
    /// the other.
    /// </summary>
    public List<(int row, int col, int type, int openSide)> Star = new List<(int row, int col, int type, int openSide)> ();  
    
    public List<(int row, int col)> BossBomb = new List<(int row, int col)>();
    
    public void ToggleProperty (int row, int col, Property property)
    {
        // For example, if (4,2) is not in Crate, HasProperty returns false and SetProperty adds
        // it; a second toggle removes it again.
        SetProperty (row, col, !HasProperty (row, col, property), property);
    }
    
    public void SetProperty (int row, int col, bool value, Property property)
    {
        // GetPropertyList returns the live field rather than a copy, so the Add and Remove calls
        // below change the layout itself.
        List<(int row, int col)> list = GetPropertyList(property);
        
        // List.Remove deletes only the first match. That is enough here because the add branch
        // never stores a cell twice.
        if (!value)
        {
            if (list.Contains ((row, col)))
                list.Remove ((row, col));
            return;
        }

        if (value && !list.Contains ((row, col)))
            list.Add ((row, col));
    }

    public bool HasProperty (int row, int col, Property property)
    {
        List<(int row, int col)> list = GetPropertyList (property);

        return list.Contains ((row, col));
    }

    List<(int row, int col)> GetPropertyList (Property property)
    {
        List<(int row, int col)> list = null;
        
        switch (property)
        {
            case Property.VISIBLE: list = Hidden; break;
            case Property.CRATE: list = Crate; break;
            case Property.SIMPLE_KEY: list = SimpleKey; break;
            case Property.DYN_KEY: list = DynKey; break;
            case Property.SIMPLE_KEY_EXT: list = SimpleKeyExt; break;
            case Property.EGG: list = Egg; break;
            case Property.DOOR: list = Door; break;
            case Property.EGG_TARGET: list = EggTarget; break;
            case Property.TINTABLE: list = Tintable; break;
            case Property.FREE_SWAPPER: list = FreeSwapper; break;
            case Property.FREE_SWAPPER_MATCH_RESTRICTED: list = FreeSwapperMR; break;
            case Property.SMELLY_FISH: list = SmellyFish; break;
            case Property.AVATAR: list = Avatar; break;
            case Property.NO_SMELLY: list = ForbidFishPath; break;
            case Property.ABSORBABLE: list = Absorbable; break;
            case Property.PADLOCK: list = Padlock; break;
            case Property.EMPTY_START: list = EmptyStart; break;
            case Property.LEAVES: list = Leaves; break;
            case Property.STRIPE: list = Stripe; break;
            case Property.STRIPE_SOURCE: list = StripeSource; break;
            case Property.ROCK: list = Rock; break;
            case Property.CANNON: list = Cannon; break;
            case Property.TELEPORT_SOURCE: list = TeleportSource; break;
            case Property.TELEPORT_DESTINATION: list = TeleportDestination; break;
            case Property.GLOBE_FISH: list = GlobeFish; break;
            case Property.GLOBE_FISH2: list = GlobeFish2; break;
            case Property.GLOBE_FISH3: list = GlobeFish3; break;
            case Property.GLOBE_FISH4: list = GlobeFish4; break;
            case Property.BATTLE_SHOOTER: list = BattleShooter; break;
            case Property.ROYAL_AVATAR: list = RoyalAvatar; break;
            case Property.ROYAL_PATH: list = RoyalPath; break;
            case Property.ROYAL_GOAL: list = RoyalGoal; break;
            case Property.ROYAL_ATTRACTOR: list = RoyalAttractor; break;
            case Property.ROYAL_TURNIP: list = RoyalTurnip; break;
            case Property.ROYAL_TURNIP_TARGET: list = RoyalTurnipTarget; break;
            case Property.ROYAL_JUMPER: list = RoyalJumper; break;
            case Property.BOSS_BOMB: list = BossBomb; break;
        }
        
        return list;
    }
    
    /// <summary>
    /// Needs the exact wall type. A cell that has a different WallType still returns false.
    /// </summary>
    public bool HasWall (int row, int col, WallType wall)
    {
        return Wall.Contains ((row, col, wall));
    }
    
    public bool HasWallBreakable (int row, int col, WallType wall)
    {
        return WallBreakable.Contains ((row, col, wall));
    }
    
    /// <summary>
    /// Adds the triple when it is absent and removes it when present, so two calls with the same
    /// arguments leave the list unchanged.
    /// </summary>
    public void ToggleWall (int row, int col, WallType wall)
    {
        if (!HasWall (row, col, wall))
            Wall.Add ((row, col, wall));
        else
            Wall.Remove ((row, col, wall));
    }
    
    public void ToggleWallBreakable (int row, int col, WallType wall)
    {
        if (!HasWallBreakable (row, col, wall))
            WallBreakable.Add ((row, col, wall));
        else
            WallBreakable.Remove ((row, col, wall));
    }
    
    /// <summary>
    /// Removes every wall type, regular and breakable, whose row and column match, whatever its
    /// WallType.
    /// </summary>
    public void ClearWalls (int row, int col)
    {
        Wall.RemoveAll (e => e.row == row && e.col == col);
        WallBreakable.RemoveAll (e => e.row == row && e.col == col);
    }
    
    public bool HasWallElectrical (int startRow, int startCol, int endRow, int endCol)
    {
        return WallElectrical.Contains((startRow, startCol, endRow, endCol));
    }
    
    /// <summary>
    /// The duplicate check matches only the same orientation, so the reversed pair of cells can
    /// still be added as a separate entry.
    /// </summary>
    public void AddWallElectrical (int startRow, int startCol, int endRow, int endCol)
    {
        if (HasWallElectrical(startRow, startCol, endRow, endCol))
            return;
        
        WallElectrical.Add((startRow, startCol, endRow, endCol));
    }
    
    //returns wall start and end for any of its touching tiles
    public (int, int, int, int) GetWallElectrical (int row, int col)
    {
        // Returns the first wall whose start or end lies on the cell, so if two walls touch the
        // same cell, only the earlier one in the list is found.
        foreach (var wall in WallElectrical)
        {
            if ((wall.row == row && wall.col == col) || (wall.endRow == row && wall.endCol == col))
                return (wall.row, wall.col, wall.endRow, wall.endCol);
        }
        
        //if wall doesn't exist, returns -1, -1, -1, -1
        return (-1, -1, -1, -1);
    }
    
    public void RemoveWallElectrical (int startRow, int startCol, int endRow, int endCol)
    {
        // List.Remove already does nothing when the entry is missing, so this check only returns
        // early.
        if (!HasWallElectrical(startRow, startCol, endRow, endCol))
            return;
        
        WallElectrical.Remove((startRow, startCol, endRow, endCol));
    }
    
    /// <summary>
    /// Matches on row and column only, so an absorber counts whatever its direction.
    /// </summary>
    public bool HasAbsorber (int row, int col)
    {
        foreach (var absorber in Absorber)
        {
            if (absorber.row == row && absorber.col == col)
                return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Returns -1 when the cell has no absorber, which lets callers tell absence apart from the
    /// stored directions 0 to 3.
    /// </summary>
    public int GetAbsorberDirection (int row, int col)
    {
        foreach (var absorber in Absorber)
        {
            if (absorber.row == row && absorber.col == col)
                return absorber.dir;
        }
        
        return -1;
    }

    /// <summary>
    /// An existing absorber keeps its direction, so changing it needs RemoveAbsorber first. For
    /// example, AddAbsorber(1,1,7) on an empty cell stores (1,1,0).
    /// </summary>
    public void AddAbsorber (int row, int col, int direction)
    {
        if (HasAbsorber (row, col))
            return;
        
        //in the case of an invalid direction, just make it 0
        if (direction > 3)
            direction = 0;

        Absorber.Add ((row, col, direction));
    }
    
    /// <summary>
    /// Removes every entry for the cell, whatever its direction.
    /// </summary>
    public void RemoveAbsorber (int row, int col)
    {
        Absorber.RemoveAll (e => row == e.row && col == e.col);
    }
    
    /// <summary>
    /// AbsorberInv is a separate list and neither Add method checks the other, so one cell may hold
    /// both an Absorber and an AbsorberInv entry.
    /// </summary>
    public bool HasAbsorberInv (int row, int col)
    {
        foreach (var absorberInv in AbsorberInv)
        {
            if (absorberInv.row == row && absorberInv.col == col)
                return true;
        }
        
        return false;
    }
    
    public int GetAbsorberInvDirection (int row, int col)
    {
        foreach (var absorberInv in AbsorberInv)
        {
            if (absorberInv.row == row && absorberInv.col == col)
                return absorberInv.dir;
        }
        
        return -1;
    }

    /// <summary>
    /// Follows the same rules as AddAbsorber: no second entry for a cell, and a direction above 3
    /// becomes 0.
    /// </summary>
    public void AddAbsorberInv (int row, int col, int direction)
    {
        if (HasAbsorberInv (row, col))
            return;
        
        //in the case of an invalid direction, just make it 0
        if (direction > 3)
            direction = 0;

        AbsorberInv.Add ((row, col, direction));
    }
    
    public void RemoveAbsorberInv (int row, int col)
    {
        AbsorberInv.RemoveAll (e => row == e.row && col == e.col);
    }
    
    /// <summary>
    /// The returned tuple holds the same coordinates that were passed in, so this works as a
    /// membership test where (-1,-1) means the cell is not a teleport source.
    /// </summary>
    public (int row, int col) GetTeleportSource (int row, int col)
    {
        foreach (var telSrc in TeleportSource)
        {
            if (telSrc.row == row && telSrc.col == col)
                return telSrc;
        }

        return (-1, -1);
    }
    
    public (int row, int col) GetTeleportDestination (int row, int col)
    {
        foreach (var telDst in TeleportDestination)
        {
            if (telDst.row == row && telDst.col == col)
                return telDst;
        }

        return (-1, -1);
    }

    /// <summary>
    /// The arguments may come in either order. For example, if (5,5) is a source and (2,3) a
    /// destination, LinkTeleport(2,3,5,5) first finds no source at (2,3), then swaps roles and
    /// links (5,5) to (2,3).
    /// </summary>
    public void LinkTeleport (int row1, int col1, int row2, int col2)
    {
        var src = GetTeleportSource (row1, col1);
        var dst = GetTeleportDestination (row2, col2);
        
        // The roles are swapped only when the first cell is not a source. If (row1,col1) is a
        // source but (row2,col2) is not a destination, no swap is tried and the warning below is
        // logged.
        if (src.Item1 == -1)
        {
            src = GetTeleportSource (row2, col2);
            dst = GetTeleportDestination (row1, col1);
        }

        if (src.Item1 == -1 || dst.Item1 == -1)
        {
            UnityEngine.Debug.LogWarning ($"Cannot link {row1},{col1} and {row2},{col2}. Source-target mismatch?");
            return;
        }
        
        // Dropping any earlier link from this source first is what keeps each source at one
        // outgoing link; re-linking a source replaces its old destination.
        UnlinkTeleport (src.row, src.col);

        TeleportLink.Add ((src.row, src.col, dst.row, dst.col));

        UnityEngine.Debug.Log ($"Teleports linked: {src} -> {dst}");
    }

    /// <summary>
    /// Does nothing unless the cell is a teleport source. Calling it on a destination cell leaves
    /// the links that point to that destination in place.
    /// </summary>
    public void UnlinkTeleport (int row, int col)
    {
        var src = GetTeleportSource (row, col);
        
        if (src.Item1 == -1)
            return;

        TeleportLink.RemoveAll (e => row == e.rowS && col == e.colS);
    }

    public bool HasButton (int row, int col)
    {
        foreach (var button in ButtonBasic)
        {
            if (button.row == row && button.col == col)
                return true;
        }

        return false;
    }

    public int GetButtonAction (int row, int col)
    {
        foreach (var button in ButtonBasic)
        {
            if (button.row == row && button.col == col)
                return button.action;
        }

        return -1;
    }

    /// <summary>
    /// The old button is removed first because AddButton returns early on an occupied cell; without
    /// that step the old action would stay.
    /// </summary>
    public void SetButtonAction (int row, int col, int action)
    {
        if (HasButton (row, col))
            RemoveButton (row, col);
        
        AddButton (row, col, action);
    }

    public void AddButton (int row, int col, int action)
    {
        if (HasButton (row, col))
            return;

        ButtonBasic.Add ((row, col, action));
    }

    public void RemoveButton (int row, int col)
    {
        ButtonBasic.RemoveAll (e => row == e.row && col == e.col);
    }

    /// <summary>
    /// Shared result buffer that every GetGroup call clears and refills. Callers must copy the
    /// returned list before calling GetGroup or IsInGroup again, or its contents change under them.
    /// </summary>
    List<int> group_tmp = new List<int> ();
    /// <summary>
    /// Collects every group id stored for the cell, in list order. The result is empty when the
    /// cell is in no group.
    /// </summary>
    public List<int> GetGroup (int row, int col)
    {
        group_tmp.Clear ();
        foreach (var entry in Group)
        {
            if (entry.row != row || entry.col != col)
                continue;
            
            group_tmp.Add (entry.group);
        }
        
        return group_tmp;
    }

    /// <summary>
    /// Goes through GetGroup, so it overwrites any list that an earlier GetGroup call returned.
    /// </summary>
    public bool IsInGroup (int row, int col, int group)
    {
        return GetGroup (row, col).Contains (group);
    }

    public void AddToGroup (int row, int col, int group)
    {
        if (IsInGroup (row, col, group))
            return;
        
        Group.Add ((row, col, group));
    }

    /// <summary>
    /// Removes the cell from all of its groups at once; there is no method here to drop a single
    /// group id.
    /// </summary>
    public void RemoveFromGroups (int row, int col)
    {
        Group.RemoveAll (e => row == e.row && col == e.col);
    }

    /// <summary>
    /// Dormant buttons live in their own list, apart from ButtonBasic, so a cell can hold one of
    /// each.
    /// </summary>
    public bool HasButtonDormant (int row, int col)
    {
        foreach (var button in ButtonDormant)
        {
            if (button.row == row && button.col == col)
                return true;
        }

        return false;
    }

    public int GetButtonDormantAction (int row, int col)
    {
        foreach (var button in ButtonDormant)
        {
            if (button.row == row && button.col == col)
                return button.action;
        }

        return -1;
    }
    
    /// <summary>
    /// Works like SetButtonAction: the old entry is removed first because AddButtonDormant ignores
    /// an occupied cell.
    /// </summary>
    public void SetButtonDormantAction (int row, int col, int action)
    {
        if (HasButtonDormant (row, col))
            RemoveButtonDormant (row, col);

        AddButtonDormant (row, col, action);
    }

    public void AddButtonDormant (int row, int col, int action)
    {
        if (HasButtonDormant (row, col))
            return;

        ButtonDormant.Add ((row, col, action));
    }

    public void RemoveButtonDormant (int row, int col)
    {
        ButtonDormant.RemoveAll (e => row == e.row && col == e.col);
    }

    public bool HasStar (int row, int col)
    {
        foreach (var star in Star)
        {
            if (star.row == row && star.col == col)
                return true;
        }

        return false;
    }
    
    /// <summary>
    /// Returns -1 when the cell has no star. GetStarOpenSide below uses the same sentinel.
    /// </summary>
    public int GetStarType (int row, int col)
    {
        foreach (var star in Star)
        {
            if (star.row == row && star.col == col)
                return star.type;
        }

        return -1;
    }
    
    public int GetStarOpenSide (int row, int col)
    {
        foreach (var star in Star)
        {
            if (star.row == row && star.col == col)
                return star.openSide;
        }

        return -1;
    }

    /// <summary>
    /// Keeps the current open side when a star exists and uses 0 for a new one. For example, a star
    /// (3,4,type 1,side 2) set to type 5 becomes (3,4,5,2), and an empty cell gets (3,4,5,0).
    /// </summary>
    public void SetStarType (int row, int col, int type)
    {
        int openSide = 0;
        if (HasStar (row, col))
        {
            openSide = GetStarOpenSide (row, col);
            RemoveStar (row, col);
        }
        
        AddStar (row, col, type, openSide);
    }
    
    /// <summary>
    /// The mirror of SetStarType: it keeps the existing type, or uses type 0 when the cell had no
    /// star.
    /// </summary>
    public void SetStarOpenSide (int row, int col, int openSide)
    {
        int type = 0;
        if (HasStar (row, col))
        {
            type = GetStarType (row, col);
            RemoveStar (row, col);
        }
        
        AddStar (row, col, type, openSide);
    }
    
    /// <summary>
    /// Ignores a cell that already has a star, so changing its fields has to go through
    /// SetStarType, SetStarOpenSide or RemoveStar.
    /// </summary>
    public void AddStar (int row, int col, int type, int openSide)
    {
        if (HasStar (row, col))
            return;

        Star.Add ((row, col, type, openSide));
    }

    public void RemoveStar (int row, int col)
    {
        Star.RemoveAll (e => row == e.row && col == e.col);
    }

    #endregion // Properties
}
