/*
 * Models one shot at a building and works out its outcome before applying it. Setting Shooter and
 * Target snapshots the shooter's flags, the building's damage and each occupant's suppression
 * count, and each setter calls RecalculateConsequences, which fills the Consequence_ properties
 * from those snapshots and the child dice lists. DoAction rolls any dice still missing, writes the
 * consequences onto the building, occupants and shooter, then registers through the base class;
 * UndoAction writes the snapshots back. Dice live as child DiceRollList nodes: one named
 * DESTRUCTION, plus one SUPPRESSION list per occupant once the building is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Parse;
using XmlExtension;

/// <summary>
/// Represents an action of a unit firing at a building to destroy it
/// </summary>
public class BuildingDestructionAction : PlayerAction 
{
    #region Constructors

    public BuildingDestructionAction() : base()
    {
        // Created up front so DestructionDiceRolls finds a node to roll into; LoadFromXml clears
        // it and uses the saved children instead.
        AddChild(new DiceRollList() { Name = "DESTRUCTION" }, false, false);
    }
    
    #endregion

    #region Xml Properties

    private Unit shooter;

    public MapBuilding target;

    public DiceRollList[] SuppressionMarkersDiceRolls;

    private static HashSet<string> xmlChildTags = new HashSet<string>(new string[] 
    {
        "DICEROLLLIST", "DICEROLL"
    });

    public override HashSet<string> XmlChildTags
    {
        get { return xmlChildTags; }
    }

    /// <summary>
    /// Type of action
    /// </summary>
    public override PlayerActionType ActionType
    {
        get { return PlayerActionType.DESTRUCTION; }
    }

    [XmlGamePropertyAttribute]
    public UnitWeapon Weapon { get; set; }

    [XmlGamePropertyAttribute]
    public Unit Shooter
    {
        get
        {
            return shooter;
        }
        set
        {
            shooter = value;
            // Before-values are captured at assignment, so Shooter must be set before the unit's
            // flags change. RecalculateConsequences returns early here if Weapon is not yet set.
            ShooterMustStopBefore = Shooter.MustStop;
            ShooterSideBefore = Shooter.CurrentSide;
            ShooterHasFiredWithConsumablesBefore = Shooter.HasFiredWithConsumables;
            ShooterHasFiredBefore = Shooter.HasFired;
            ShooterHasFiredOnTheMoveBefore = Shooter.HasFiredOnTheMove;
            RecalculateConsequences();
        }
    }

    public override string XmlTag
    {
        get { return "B_DESTRUCTIONACTION"; }
    }

    [XmlGamePropertyAttribute]
    public MapBuilding Target
    {
        get
        {
            return target;
        }
        set
        {
            target = value;
            if (target != null)
            {
                this.GameState = target.FindAncestor<GameState>();
                TargetDamageBefore = target.Damage;
                // Reading Units here caches the occupants; UnitsSuppressedCountBefore, the
                // SUPPRESSION lists and the consequence arrays are all indexed in this order.
                UnitsSuppressedCountBefore = Units.Select(x => x.SuppressedCount).ToArray();
                RecalculateConsequences();
            }
        }
    }

    /// <summary>
    /// Square from which the shooter is shooting
    /// </summary>
    [XmlGamePropertyAttribute]
    public MapSquare ShooterSquare { get; set; }

    /// <summary>
    /// Position of the target square
    /// </summary>
    [XmlGamePropertyAttribute]
    public MapPoint TargetSquarePosition { get; set; }

    public MapSquare TargetSquare { get; set; }

    /// <summary>
    /// Units standing in the target building
    /// </summary>
    public Unit[] Units
    {
        get
        {
            // Occupants are the units on the building's squares, computed once and cached, so
            // later moves do not change the array. With no target an empty array is returned
            // without caching.
            if (units == null)
                units = Target != null ? Target .Squares.Where(x => x.Unit != null).Select(x => x.Unit).ToArray() : null;
            return units ?? new Unit[0];
        }
        set 
        { 
            units = value; 
        }
    }

    private Unit[] units;

    #endregion

    #region Working Properties

    public int TargetDamageBefore { get; set; }

    public UnitSide ShooterSideBefore { get; set; }
    public bool ShooterMustStopBefore { get; set; }
    public bool ShooterHasFiredBefore { get; set; }
    public bool ShooterHasFiredOnTheMoveBefore { get; set; }
    public bool ShooterHasFiredWithConsumablesBefore { get; set; }

    public int[] UnitsSuppressedCountBefore;

    #endregion

    #region Calculations

    public DiceRollList DestructionDiceRolls
    {
        get
        {
            return this.FindFirst<DiceRollList>(x => x.Name == "DESTRUCTION", false);
        }
    }

    public List<DiceRollList> SuppressionDiceRolls
    {
        get
        {
            return this.FindAll<DiceRollList>(x => x.Name == "SUPPRESSION", null, false);
        }
    }

    /// <summary>
    /// Rolls destruction dice to determine consequences
    /// </summary>
    public void RollDestructionDice(RecruitmentOption reasonForReroll = null)
    {
        DestructionDiceRolls.RollDice(Consequence_DiceCount, reasonForReroll);
        RecalculateConsequences();
    }

    public void RollSuppressionDice(RecruitmentOption reasonForReroll = null)
    {
        for (int i = 0; i < Units.Length; i++)
        {
            // List i belongs to Units[i], with one die per occupant.
            SuppressionDiceRolls[i].RollDice(1, reasonForReroll);
        }
        RecalculateConsequences();
    }

    public int Consequence_TargetDamage { get; private set; }

    public int Consequence_DiceCount { get; private set; }

    public int Consequence_Hits { get; private set; }
    public bool Consequence_Destroyed { get; private set; }
    public bool[] Consequence_AreUnitsSuppressed { get; set; }

    public UnitSide Consequence_ShooterSide { get; set; }
    public bool Consequence_ShooterHasFired { get; set; }
    public bool Consequence_ShooterHasFiredOnTheMove { get; set; }
    public bool Consequence_ShooterHasFiredWithConsumables { get; set; }
    public bool Consequence_ShooterMustStop { get; set; }
    public int[] Consequence_UnitsSuppressedCount;

    public bool MustRollDice { get; set; }
    public bool MustRollSuppressionDice { get; set; }

    /// <summary>
    /// A destruction die counts as a hit when it shows this value or more.
    /// </summary>
    private static int Min_DestructionDiceValue_Threshold = 4;

    /// <summary>
    /// Recalculate all action consequences
    /// </summary>
    public void RecalculateConsequences()
    {
        // The calculation needs both Shooter and Weapon; without them the previous consequences
        // are left as they were.
        if (Shooter == null || Weapon == null)
            return;
        Subject = Shooter;

        // Each run starts again from the snapshots, so the result depends only on them and the
        // current dice.
        Consequence_UnitsSuppressedCount = UnitsSuppressedCountBefore;

        // A shooter whose side was an Ambush side ends on its FrontSide; any other side is kept.
        Consequence_ShooterSide = (Shooter != null && ShooterSideBefore != null && ShooterSideBefore.Ambush == true) ? Shooter.FrontSide : ShooterSideBefore;
        Consequence_TargetDamage = TargetDamageBefore;
        Consequence_Hits = 0;
        Consequence_Destroyed = false;

        Consequence_ShooterHasFired = true;
        Consequence_ShooterHasFiredOnTheMove = ShooterHasFiredOnTheMoveBefore;
        Consequence_ShooterHasFiredWithConsumables = ShooterHasFiredWithConsumablesBefore || Weapon.IsConsumable;
        Consequence_ShooterMustStop = true;

        Consequence_DiceCount = Weapon.Destruction;
        
        // If not all dice rolls have been rolled, don't consider any consequence yet
        MustRollDice = DestructionDiceRolls == null || !DestructionDiceRolls.HasLastRoll;
        if (MustRollDice)
            return;

        // Destroy target if enough hits
        Consequence_Hits = DestructionDiceRolls.LastDiceRoll.Dice.Where(x => x.Value >= Min_DestructionDiceValue_Threshold).ToList().Count;
        // Example: dice 2, 4, 6 give two hits; with damage before at 1 the damage becomes 3, so a
        // building with DefenseValue 3 or less is destroyed.
        Consequence_TargetDamage += Consequence_Hits;
        Consequence_Destroyed = Consequence_TargetDamage >= target.DefenseValue;
        if (Consequence_Destroyed)
        {
            // Lists are added only when none exist, one per occupant, so later runs do not
            // duplicate them; an empty building gets none, and Exists then returns false.
            if (SuppressionDiceRolls.Count == 0 && Units.Length > 0)
            {
                foreach (var unit in Units)
                {
                    AddChild(new DiceRollList() { Name = "SUPPRESSION" }, false, false);
                }
            }
            MustRollSuppressionDice = SuppressionDiceRolls.Exists(x => !x.HasLastRoll);
            if (MustRollSuppressionDice)
                return;

            Consequence_UnitsSuppressedCount = new int[Units.Length];
            Consequence_AreUnitsSuppressed = new bool[Units.Length];
            for (int i = 0; i < Units.Length; i++)
            {
                // Suppressed when the best die reaches the second DefenseValues entry of the
                // unit's current side; example: best 5 against 5 raises a count of 0 to 1.
                Consequence_AreUnitsSuppressed[i] = SuppressionDiceRolls[i].LastDiceRoll.Best >= Units[i].CurrentSide.DefenseValues[1];
                Consequence_UnitsSuppressedCount[i] = UnitsSuppressedCountBefore[i] + (Consequence_AreUnitsSuppressed[i] ? 1 : 0);
            }
        }
    }

    #endregion

    /// <summary>
    /// Do the action
    /// Return true if successfull
    /// </summary>
    /// <param name="mustRegister">if the action must be registered when successful (so that it can be canceled later)</param>
    /// <returns></returns>
    public override bool DoAction(bool mustRegister)
    {
        if (HasBeenDone)
            return false;

        RecalculateConsequences();
        // RollDestructionDice recalculates, so a destroying roll creates and flags the suppression
        // lists before the next check, and both rolls can happen in one call.
        if (MustRollDice)
            RollDestructionDice();
        if (MustRollSuppressionDice)
            RollSuppressionDice();

        Target.Damage = Consequence_TargetDamage;
        DestructionDiceRolls.DoAction();
        if (Consequence_Destroyed)
        {
            // The building is detached and reset to origin while its image switches to the ruin
            // source, then reattached with its old parent, position and rotation; Cache and
            // CacheMap then refresh map data.
            Target.RemoveAll();
            var previousParent = Target.Parent;
            var previousPosition = Target.Position;
            var previousRotation = Target.Rotation;
            Target.Parent = null;
            Target.Position = new MapPoint();
            Target.Rotation = 0;
            Target.Src = Target.RuineSrc;
            Target.Parent = previousParent;
            Target.Position = previousPosition;
            Target.Rotation = previousRotation;
            Target.Cache();
            Weapon.GameState.CacheMap();

            // Written only when the building fell, the same condition under which UndoAction
            // restores them.
            for (int i = 0; i < Units.Length; i++)
            {
                Units[i].SuppressedCount = Consequence_UnitsSuppressedCount[i];
            }
        }

        // A weapon with a RecruitmentOption is not flagged as fired; instead its option count is
        // spent below, unless it is a sticky bomb.
        if (Weapon.RecruitmentOption == null)
            Weapon.HasFired = true;
        Shooter.HasFired = Consequence_ShooterHasFired;
        Shooter.HasFiredOnTheMove = Consequence_ShooterHasFiredOnTheMove;
        Shooter.HasFiredWithConsumables = Consequence_ShooterHasFiredWithConsumables;
        Shooter.MustStop = Consequence_ShooterMustStop;
        Shooter.CurrentSide = Consequence_ShooterSide;

        if (!Weapon.IsStickyBomb && Weapon.RecruitmentOption != null)
            Weapon.RecruitmentOption.Count--;

        base.DoAction(mustRegister);
        return true;
    }

    /// <summary>
    /// Undo the action
    /// </summary>
    /// <returns></returns>
    public override bool UndoAction(bool mustRegister)
    {
        // Restores the setters' snapshots; Weapon.HasFired is cleared whether or not DoAction set
        // it.
        Shooter.CurrentSide = ShooterSideBefore;
        Weapon.HasFired = false;
        Shooter.MustStop = ShooterMustStopBefore;
        Shooter.HasFired = ShooterHasFiredBefore;
        Shooter.HasFiredOnTheMove = ShooterHasFiredOnTheMoveBefore;
        Shooter.HasFiredWithConsumables = ShooterHasFiredWithConsumablesBefore;

        Target.Damage = TargetDamageBefore;
        if (Consequence_Destroyed)
        {
            for (int i = 0; i < Units.Length; i++)
            {
                Units[i].SuppressedCount = UnitsSuppressedCountBefore[i];
            }
        }

        DestructionDiceRolls.UndoAction();

        if (!Weapon.IsStickyBomb && Weapon.RecruitmentOption != null)
            Weapon.RecruitmentOption.Count++;

        return base.UndoAction(mustRegister);
    }

    public override void LoadFromXml(XmlNode rootNode, XmlGameEntity root, bool loadChildren, bool isEditMode)
    {
        // Clearing children drops the constructor's DESTRUCTION list, so the base load rebuilds
        // all dice lists from XML.
        RemoveAll();
        base.LoadFromXml(rootNode, root, loadChildren, isEditMode);

        // TargetSquare is resolved from the stored position, then consequences are rebuilt from
        // the loaded dice.
        TargetSquare = GameState.GetMapSquareAt(TargetSquarePosition);

        RecalculateConsequences();
    }
}
