using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Represents an action of deployment of an army
/// </summary>
public class DeploymentAction : PlayerAction
{
    #region Constructors

    /// <summary>
    /// Leaves Army and the recorded placement unset, and Init is not run.
    /// </summary>
    public DeploymentAction()
        : base()
    {
    }

    public DeploymentAction(Army army)
        : base(army.FindAncestor<GameState>())
    {
        this.Army = army;
        Init();
    }

    public DeploymentAction(GameState gamestate)
        : base(gamestate)
    {
        this.Army = this.GameState.CurrentTurnArmy;
        Init();
    }

    public DeploymentAction(GameState gamestate, PlayerSide armySide)
        : base(gamestate)
    {
        // Armies is indexed by the PlayerSide value.
        this.Army = this.GameState.Armies[(int)armySide];
        Init();
    }

    #endregion

    #region Xml Properties

    private static HashSet<string> xmlChildTags = new HashSet<string>(new string[] { });

    public override HashSet<string> XmlChildTags
    {
        get { return xmlChildTags; }
    }

    /// <summary>
    /// Xml tag of the action
    /// </summary>
    public override string XmlTag
    {
        get { return "DEPLOYMENTACTION"; }
    }

    /// <summary>
    /// Type of action
    /// </summary>
    public override PlayerActionType ActionType
    {
        get { return PlayerActionType.DEPLOYMENT; }
    }

    /// <summary>
    /// Xml properties
    /// </summary>
    [XmlGamePropertyAttribute]
    public MapPoint[] Areas { get; private set; }
    [XmlGamePropertyAttribute]
    public Direction45[] Directions { get; private set; }

    [XmlGamePropertyAttribute]
    public Army Army { get; set; }

    /// <summary>
    /// Units that are not deployed, for the IsValid and Undo method
    /// </summary>
    public List<Unit> UndeployedUnits { get; set; }
    /// <summary>
    /// Units that are not in the deployment area, for the IsValid and Undo method
    /// </summary>
    public List<Unit> MisplacedUnits { get; set; }

    [XmlGamePropertyAttribute]
    public Unit[] DeployableUnits { get; set; }

    [XmlGamePropertyAttribute]
    public int[] Sides { get; set; }

    #endregion

    #region Init

    /// <summary>
    /// Init deployment 
    /// </summary>
    private void Init()
    {
        if (GameState == null || Areas != null)
            return;
        // Deployable units are alive, not items, not fixed, and not from a locked recruitment
        // option.
        DeployableUnits = Army.Units.FindAll(x => !x.IsDead && !(x is Item) && !x.IsFixed && (x.RecruitmentOption == null || !x.RecruitmentOption.IsLocked)).ToArray();
        // Placement is recorded only when the army is fully and correctly deployed. Otherwise
        // Areas, Directions and Sides stay null.
        if (IsValid == DeploymentActionValidation.OK)
        {
            // The three arrays run parallel to DeployableUnits by index.
            Areas = DeployableUnits.Select(x => x.Front.Position).ToArray();
            Directions = DeployableUnits.Select(x => x.Direction).ToArray();
            // 1 means the back side and 0 the front side.
            Sides = DeployableUnits.Select(x => x.CurrentSide.IsBack ? 1 : 0).ToArray();
        }
    }

    #endregion

    #region Is Valid

    /// <summary>
    /// Return "undeployed" if not all units have been deployed
    /// Return "misplaced" if some units are not in the deployment area
    /// </summary>
    public DeploymentActionValidation IsValid
    {
        get
        {
            // Reading IsValid also refreshes UndeployedUnits and MisplacedUnits.
            UndeployedUnits = DeployableUnits.Where(x => !(x is Item) && x.Square == null).ToList();
            // Misplacement is only checked when the army has deployment squares.
            if (Army.DeploymentSquares != null && Army.DeploymentSquares.Length > 0)
            {
                MisplacedUnits = new List<Unit>();
                foreach (Unit unit in DeployableUnits)
                    if (unit.Square != null && !unit.IsInDeploymentArea)
                        MisplacedUnits.Add(unit);
            }
            else
            {
                MisplacedUnits = null;
            }
            // Undeployed units are reported before misplaced ones, so one result can hide the
            // other.
            if (UndeployedUnits == null || UndeployedUnits.Count > 0)
                return DeploymentActionValidation.UNDEPLOYED_UNITS;
            if (MisplacedUnits != null && MisplacedUnits.Count > 0)
                return DeploymentActionValidation.MISPLACED_UNITS;
            return DeploymentActionValidation.OK;
        }
    }

    #endregion

    #region Do / Undo action

    /// <summary>
    /// Do the action if it is valid
    /// </summary>
    /// <returns></returns>
    public override bool DoAction(bool mustRegister)
    {
        for (int i = 0; i < DeployableUnits.Length; i++)
        {
            Unit unit = DeployableUnits[i];
            // Replays the recorded square, facing and side of each unit by index.
            unit.Square = GameState.GetMapSquareAt(Areas[i]);
            unit.Direction = Directions[i];
            unit.CurrentSide = Sides[i] == 0 ? unit.FrontSide : unit.BackSide;
            unit.IsFixed = false;
        }
        bool done = base.DoAction(mustRegister);
        // The event window takes its side from the action's Subject: the unit that picked up an item.
        if (Consequence_PickedItemEvents != null) Subject = Consequence_PickedItemEvents[0].Unit;
        return done;
    }

    /// <summary>
    /// Undo the action
    /// </summary>
    /// <returns></returns>
    public override bool UndoAction(bool mustRegister)
    {
        for (int i = 0; i < DeployableUnits.Length; i++)
        {
            Unit unit = DeployableUnits[i];
            // Only the squares are cleared. The recorded Areas stay, so DoAction can place the
            // units again.
            unit.Square = null;
            unit.IsFixed = false;
        }
        return base.UndoAction(mustRegister);
    }

    #endregion
}
