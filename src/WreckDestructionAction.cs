using System.Collections.Generic;
using System.Linq;
using System.Xml;

/// <summary>
/// This action shoots at a wreck. Each die of at least 4 adds one wreck damage, and reaching the
/// side's WreckDefenseValue removes the wreck from the board.
/// </summary>
public class WreckDestructionAction : PlayerAction
{
    //------------------------------------
    //constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="WreckDestructionAction"/> class.
    /// </summary>
    #region ANNOTATION

    public WreckDestructionAction()
    {
        // DestructionDiceRolls finds this list by the name "DESTRUCTION", so the two names must
        // match.
        this.AddChild(new DiceRollList() { Name = "DESTRUCTION" }, false, false);
    }
    #endregion

    //------------------------------------
    //properties - inherited

    #region ANNOTATION

    //---------------------
    //inherited properties

    /// <summary>The set of all xml tags that can be possible children to this xml element.</summary>
    private static HashSet<string> xmlChildTags = new HashSet<string>() { 
        "DICEROLLLIST", 
        "DICEROLL" 
    };

    /// <summary>The minimum die value that counts as a destruction hit.</summary>
    private static int Min_DestructionDiceValue_Threshold = 4;

    /// <summary>The set of all xml tags that can be possible children to this xml element.</summary>
    public override HashSet<string> XmlChildTags { get { return xmlChildTags; } }

    /// <summary>The xml tag that is used to identify this type of entity.</summary>
    public override string XmlTag { get { return "W_DESTRUCTIONACTION"; } }

    /// <summary>
    /// Returns the action type for this player action.
    /// </summary>
    public override PlayerActionType ActionType { get { return PlayerActionType.DESTRUCTION; } }

    #endregion
    //------------------------------------
    //properties - xml funtions

    #region ANNOTATION

    /// <summary>
    /// Gets or sets the weapon used for shooting.
    /// </summary>
    [XmlGameProperty]
    public UnitWeapon Weapon { get; set; }

    /// <summary>
    /// Gets or sets the shooter.
    /// </summary>
    [XmlGameProperty]
    public Unit Shooter { get; set; }

    /// <summary>
    /// Gets or sets the target that is shot.
    /// </summary>
    [XmlGameProperty]
    public Unit Target
    {
        get
        {
            return target;
        }
        set
        {
            // Assigning a target snapshots its before-state. Consequences are only computed here
            // if Weapon and Shooter are already set, so those must be assigned first.
            target = value;

            if (target != null)
            {
                this.GameState = target.GameState;
                TargetSquareBefore = target.Square;
                TargetSideBefore = target.CurrentSide;
                TargetSuppressedCountBefore = target.SuppressedCount;
                TargetWreckDamageBefore = target.CurrentSide.WreckDamage;

                if (Weapon != null && Shooter != null)
                {
                    ShooterMustStopBefore = Shooter.MustStop;
                    RecalculateConsequences();
                }
            }
        }
    }
    /// <summary>
    /// Writing this field directly skips the snapshot taken by the Target setter.
    /// </summary>
    public Unit target;

    /// <summary>
    /// Gets or sets the starting square of the shooter
    /// </summary>
    [XmlGameProperty]
    public MapSquare ShooterSquare { get; set; }

    /// <summary>
    /// Gets or sets the target square.
    /// </summary>
    [XmlGameProperty]
    public MapSquare TargetSquare { get; set; }

    /// <summary>
    /// Gets or sets the target's square before the action.
    /// </summary>
    public MapSquare TargetSquareBefore { get; set; }

    /// <summary>
    /// Gets or sets the target's side before the action.
    /// </summary>
    public UnitSide TargetSideBefore { get; set; }

    /// <summary>
    /// Gets or sets the target's wreck damage before the action.
    /// </summary>
    public int TargetWreckDamageBefore { get; set; }

    /// <summary>
    /// Gets or sets the target's suppress markers before the action.
    /// </summary>
    public int TargetSuppressedCountBefore { get; set; }

    /// <summary>
    /// Gets or sets the shooter's side before the action.
    /// </summary>
    public UnitSide ShooterSideBefore { get; set; }

    /// <summary>
    /// Gets or sets the shooter's must stop value before the action.
    /// </summary>
    public bool ShooterMustStopBefore { get; set; }

    /// <summary>
    /// Gets or sets the shooter's fired marker before the action.
    /// </summary>
    public bool ShooterHasFiredBefore { get; set; }

    /// <summary>
    /// Gets or sets the shooter's fired on the move marker before the action.
    /// </summary>
    public bool ShooterHasFiredOnTheMoveBefore { get; set; }

    /// <summary>
    /// Gets or sets the shooter's fired with consumables marker before the action.
    /// </summary>
    public bool ShooterHasFiredWithConsumablesBefore { get; set; }

    /// <summary>
    /// Gets or sets the target's stick bomb markers.
    /// </summary>
    public UnitWeapon[] TargetStickyBombsBefore { get; set; }

    /// <summary>
    /// The side on the target that the player has managed to shoot.
    /// </summary>
    [XmlGameProperty]
    public int ShotSide { get; set; }

    public DiceRollList DestructionDiceRolls
    {
        get
        {
            return FindFirst<DiceRollList>(l => l.Name == "DESTRUCTION", false);
        }
    }

    /// <summary>
    /// The dice count comes from Consequence_DiceCount, so consequences must be computed before
    /// rolling. They are recomputed afterwards to count hits.
    /// </summary>
    public void RollDice(RecruitmentOption reasonForReroll = null)
    {
        DestructionDiceRolls.RollDice(Consequence_DiceCount, reasonForReroll);
        RecalculateConsequences();
    }

    public int Consequence_TargetWreckDamage { get; private set; }

    public int Consequence_DiceCount { get; private set; }

    public int Consequence_Hits { get; private set; }

    public bool Consequence_Destroyed { get; private set; }

    /// <summary>
    /// The square where the target is or was shot.
    /// </summary>
    public MapSquare Consequence_TargetSquare { get; private set; }

    public int Consequence_TargetSuppressedCount { get; private set; }

    /// <summary>
    /// The shooter's side at the end of execution of this action.
    /// </summary>
    public UnitSide Consequence_ShooterSide { get; set; }

    /// <summary>
    /// The shooter's fired marker at the end of execution of this action.
    /// </summary>
    public bool Consequence_ShooterHasFired { get; set; }

    /// <summary>
    /// The shooter's fired on the move marker at the end of execution of this action.
    /// </summary>
    public bool Consequence_ShooterHasFiredOnTheMove { get; set; }

    /// <summary>
    /// The shooter's fired with consumables marker at the end of execution of this action.
    /// </summary>
    public bool Consequence_ShooterHasFiredWithConsumables { get; set; }

    /// <summary>
    /// The shooter's must stop at the end of execution of this action.
    /// </summary>
    public bool Consequence_ShooterMustStop { get; set; }

    /// <summary>
    /// Determines whether the attack roll must be simulated or if it was passed in.
    /// </summary>
    public bool MustRollDice { get; set; }

    /// <summary>
    /// Called when a change has been made to this attack. Recalculates all units and weapon data.
    /// </summary>
    public void RecalculateConsequences()
    {
        // Once the action is done, its consequences stay fixed, so undo works with the values that
        // were applied.
        if (this.HasBeenDone) return;

        //set the subject
        this.Subject = this.Shooter;

        //determine the side of the shooter
        UnitSide subjectSide;

        // A shooter that started on an ambush side ends on its front side. Otherwise it keeps its
        // side, which stays null if no side was recorded.
        if (Shooter != null && ShooterSideBefore != null && ShooterSideBefore.Ambush == true) subjectSide = Shooter.FrontSide;
        else subjectSide = ShooterSideBefore;

        //apply changes
        Consequence_ShooterSide = subjectSide;

        Consequence_TargetSquare = TargetSquareBefore;
        Consequence_TargetSuppressedCount = TargetSuppressedCountBefore;
        Consequence_TargetWreckDamage = TargetWreckDamageBefore;

        Consequence_Hits = 0;
        Consequence_Destroyed = false;

        Consequence_ShooterHasFired = true;
        // Weapon must be set before this runs, since it is read ahead of the null checks below.
        Consequence_ShooterHasFiredOnTheMove = ShooterHasFiredOnTheMoveBefore || Weapon.GetFireOnMoveBy(Shooter) != null;
        Consequence_ShooterHasFiredWithConsumables = ShooterHasFiredWithConsumablesBefore || Weapon.IsConsumable;
        // A shooter that cannot fire this weapon on the move must stop after firing.
        Consequence_ShooterMustStop = ShooterMustStopBefore || Weapon.GetFireOnMoveBy(Shooter) == null;

        Consequence_DiceCount = Weapon.Destruction;

        // Without a recorded roll, the consequences stay at the before-values and the dice still
        // have to be rolled.
        MustRollDice = DestructionDiceRolls == null || DestructionDiceRolls.HasLastRoll == false;

        if (Shooter == null || target == null) return;

        if (this.MustRollDice) return;

        // For example, dice 2, 4 and 6 give 2 hits.
        Consequence_Hits = DestructionDiceRolls.LastDiceRoll.Dice.Where(x => x.Value >= Min_DestructionDiceValue_Threshold).ToList().Count;

        Consequence_TargetWreckDamage += Consequence_Hits;
        // For example, damage 1 before the shot plus 2 hits gives 3. Against a WreckDefenseValue
        // of 3 the wreck is destroyed and its square becomes null.
        Consequence_Destroyed = Consequence_TargetWreckDamage >= TargetSideBefore.WreckDefenseValue;

        if (Consequence_Destroyed) Consequence_TargetSquare = null;
    }

    /// <summary>
    /// Does the action. If this action has already been done then does nothing.
    /// </summary>
    /// <returns>True if the action was done.</returns>
    public override bool DoAction(bool mustRegister)
    {
        // The shooter's state is captured again here, replacing whatever was recorded when Target
        // was set.
        if (this.HasBeenDone) return false;

        //store the "before" of the variables that the simulation changes.
        ShooterMustStopBefore = Shooter.MustStop;
        ShooterSideBefore = Shooter.CurrentSide;
        ShooterHasFiredWithConsumablesBefore = Shooter.HasFiredWithConsumables;
        ShooterHasFiredBefore = Shooter.HasFired;
        ShooterHasFiredOnTheMoveBefore = Shooter.HasFiredOnTheMove;

        //refresh all variables with the current game state info
        RecalculateConsequences();

        //if(mustRoll) then roll the dice
        if (this.MustRollDice) RollDice(null);
        // This commits the roll that the consequences were computed from.
        DestructionDiceRolls.DoAction();

        //apply changes to the gamestate.
        this.Target.Square = this.Consequence_TargetSquare;
        this.Target.SuppressedCount = this.Consequence_TargetSuppressedCount;

        // A weapon from a recruitment option is not marked as fired. Unless it is a sticky bomb,
        // one use of the option is spent instead.
        if (Weapon.RecruitmentOption == null) Weapon.HasFired = true;
        Shooter.HasFired = Consequence_ShooterHasFired;
        Shooter.HasFiredOnTheMove = Consequence_ShooterHasFiredOnTheMove;
        Shooter.HasFiredWithConsumables = Consequence_ShooterHasFiredWithConsumables;
        Shooter.MustStop = Consequence_ShooterMustStop;
        Shooter.CurrentSide = Consequence_ShooterSide;

        // Wreck damage is stored on the target's current side, not on the unit.
        this.Target.CurrentSide.WreckDamage = Consequence_TargetWreckDamage;

        //consume one use of the recruitment option.
        if (!Weapon.IsStickyBomb && Weapon.RecruitmentOption != null) Weapon.RecruitmentOption.Count -= 1;

        //log the action
        base.DoAction(mustRegister);
        return true;
    }

    /// <summary>
    /// Undoes the action. If this action has not already been done then does nothing.
    /// </summary>
    /// <returns>True if its possible to undo this action. This may not be possible if dice have been rolled.</returns>
    public override bool UndoAction(bool mustRegister)
    {
        Shooter.CurrentSide = ShooterSideBefore;
        Weapon.HasFired = false;
        Shooter.MustStop = ShooterMustStopBefore;
        Shooter.HasFired = ShooterHasFiredBefore;
        Shooter.HasFiredOnTheMove = ShooterHasFiredOnTheMoveBefore;
        Shooter.HasFiredWithConsumables = ShooterHasFiredWithConsumablesBefore;

        Target.CurrentSide = TargetSideBefore;
        Target.CurrentSide.WreckDamage = TargetWreckDamageBefore;
        Target.Square = TargetSquareBefore;
        Target.SuppressedCount = TargetSuppressedCountBefore;

        //remove dice rolls
        DestructionDiceRolls.UndoAction();

        // This gives back the recruitment use spent by DoAction, under the same condition.
        if (!Weapon.IsStickyBomb && Weapon.RecruitmentOption != null) Weapon.RecruitmentOption.Count += 1;
        return base.UndoAction(mustRegister);
    }

    /// <summary>
    /// Loads the entity from the xml node.
    /// </summary>
    public override void LoadFromXml(XmlNode rootNode, XmlGameEntity root, bool loadChildren, bool isEditMode)
    {
        // This drops the DESTRUCTION list made by the constructor, so the list read from XML is
        // the one found by name.
        RemoveAll();
        base.LoadFromXml(rootNode, root, loadChildren, isEditMode);
        // When a roll was loaded, hits and destruction are recomputed from it.
        RecalculateConsequences();
    }
    #endregion
}
