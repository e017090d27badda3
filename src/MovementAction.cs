/*
 * Represents one unit movement as a backward-linked chain of MovementData steps ending at the
 * destination, and applies and reverts it on the game state. Before moving, DoAction checks
 * whether enemy opportunity fire interrupts the path. GetOpportunityFireEvent places the real unit
 * at each step in turn to find the earliest qualifying shot. GetNextOpportunityAction then splits
 * the move into a partial move to the square before the shot, the shot itself, and a partial move
 * on to the destination. Non-infantry movers push other units out of their squares to the
 * best-defended reachable square. Both path walks restore the unit's square and direction
 * afterwards.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

/// <summary>
/// One step of a path: the unit, where it stands and faces, the movements required, and a link to
/// the previous step. Following AvaliableMovementsBefore leads back to the start, which has no
/// predecessor.
/// </summary>
public class MovementData {
    public MovementData(Unit unit, MapSquare square, Direction45 direction, int requiredMovements, MovementData movementBefore)
    {
        this.Unit = unit;
        Square = square;
        Direction = direction;
        RequiredMovements = requiredMovements;
        AvaliableMovementsBefore = movementBefore;
    }

    public Unit Unit { get;  private set; }
    public MapSquare Square { get; private set; }
    /// <summary>
    /// Square of rear edge if unit has length 2.
    /// </summary>
    public MapSquare RearSquare { get { return Square != null && Unit.Length == 2 ? Unit.GameState.GetMapSquareAt(Square.Position - Direction.Delta) : Square; } }
    public Direction45 Direction { get; private set; }
    public int RequiredMovements { get; private set; }
    public MovementData AvaliableMovementsBefore { get; private set; }

    /// <summary>
    /// Two steps are equal when their hash codes match. This ignores cost and predecessor and, for
    /// a unit of length 1, direction as well.
    /// </summary>
    public override bool Equals(object obj)
    {
        MovementData md = obj as MovementData;
        return md == null ? base.Equals(obj) : GetHashCode() == md.GetHashCode();
    }

    public override int GetHashCode()
    {
        // The position hash is shifted left by 3, and the direction value is added only for longer
        // units, so facing affects the value only for those.
        return (Square.Position.GetHashCode() << 3) + (Unit.Length > 1 ? Direction.DirectionValue : 0);
    }

    /// <summary>
    /// Distance between this and source. Returns -1 if distance cannot be calculated.
    /// </summary>
    public int Distance {
        get {
            // Needs at least two earlier steps. It compares the direction from this square back to
            // the previous one with the direction from that square back to the one before it.
            if (AvaliableMovementsBefore == null || AvaliableMovementsBefore.AvaliableMovementsBefore == null) return -1;
            MapSquare currentSquare = Square;
             MapSquare squareBefore = AvaliableMovementsBefore.Square;
             MapSquare sourceSquare = AvaliableMovementsBefore.AvaliableMovementsBefore.Square;
            Direction45 direction = Direction45.FromDelta(squareBefore.Position - currentSquare.Position);
            Direction45 directionBefore = Direction45.FromDelta(sourceSquare.Position - squareBefore.Position);
             // A null direction from either offset also gives -1.
             if (direction == null || directionBefore == null) return -1;
             return direction.DistanceFrom(directionBefore);
        }
    }
}

public class MovementAction : PlayerAction
{
    /// <summary>
    /// The units that have left the destination square in the end of this movement.
    /// </summary>

    public List<SimpleUnitMovement> WithdrawedUnits = new List<SimpleUnitMovement>();
    /// <summary>
    /// Cache for Consequence_OpportunityFireEvent.
    /// </summary>
    protected ShootingAction consequence_OpportunityFireShootingAction = null;
    /// <summary>
    /// When set, opportunity fire is skipped entirely for this movement.
    /// </summary>
    public bool MustIgnoreOpportunityFire = false;

    public MovementAction() { }

    public MovementAction(MovementData movementData) : base(movementData.Unit.GameState)
    {
        this.MovementData = movementData;
    }

    /// <summary>
    /// Minimum shot probability, compared with Consequence_Probability, for an opportunity shot by
    /// a unit that has an order; the next field applies to units without one.
    /// </summary>
    public static int OpportunityFire_MinimumProbabilityToShoot_WithOrder_Threshold = 40;
    public static int OpportunityFire_MinimumProbabilityToShoot_NoOrder_Threshold = 33;

    private static System.Collections.Generic.HashSet<string> xmlChildTags = new System.Collections.Generic.HashSet<string>();
    public override System.Collections.Generic.HashSet<string> XmlChildTags
    {
        get
        {
            return xmlChildTags;
        }
    }
    public override string XmlTag
    {
        get { return "MOVEMENTACTION"; }
    }
    public override PlayerActionType ActionType
    {
        get
        {
            return PlayerActionType.MOVEMENT;
        }
    }
    /// <summary>
    /// Last step of the path; its chain gives the whole route.
    /// </summary>
    protected MovementData MovementData { get; private set; }
    public Unit MovingUnit {
        get {
            return MovementData.Unit;
        }
    }

    public MapSquare Source
    {
        get
        {
            // Index 0 of the path is the starting step, so Source and DirectionBefore both come
            // from it.
            return GetPath()[0].Square;
        }
    }
    [XmlGameProperty]
    public Unit Unit {
        get {
            return MovementData != null ? MovementData.Unit : null;
        }
        set {
            // During loading the setter only stores the value; LoadFromXml resolves the full path
            // from it.
            this.xmlLoad_unit = value;

        }
    }
    [XmlGameProperty]
    public MapSquare Destination {
        get {
            return MovementData != null ? MovementData.Square : null;
        }
        set {
            this.xmlLoad_destination = value;
        }
    }

    [XmlGameProperty]
    public MapPoint SourcePos {
        get {
            return MovementData != null ? Source.Position : null; 
        }
        set { 
        
        }
    }

    [XmlGameProperty]
    public MapPoint DestPos
	{
	    get { return MovementData != null ? Destination.Position : null; }
	    set
	    {
	        

	    }
	}
	
    public Direction45 DirectionBefore { get { return GetPath()[0].Direction; } }
    [XmlGameProperty]
    public Direction45 DirectionAfter {
        get {
            return MovementData != null ? MovementData.Direction : null;
        }
        set { 
            xmlLoad_direction = value;
        }
    }
    public int RequiredMovements {
        get { return MovementData.RequiredMovements; }
    }
    public bool HasMovedBefore { get; set; }
    public int? MovementsDoneBefore { get; set; }
    public UnitSide UnitSideBefore { get; private set; }
    private Unit xmlLoad_unit;
    private MapSquare xmlLoad_destination;
    private Direction45 xmlLoad_direction;

    public List<MovementData> GetPath()
    {
        List<MovementData> output = new List<MovementData>();
        // Follows the links from the last step back to the first, then reverses them, so the list
        // runs from the starting step to the destination.
        for (MovementData s = MovementData; s != null; s = s.AvaliableMovementsBefore)
        {
            output.Add(s);
        }
        output.Reverse();
        return output;
    }

    public ShootingAction Consequence_OpportunityFireEvent { 
        get 
        {
            if (MustIgnoreOpportunityFire) return null;
            // A unit already shot by opportunity fire gets no further shot. Otherwise a non-null
            // result is cached after the first computation.
            return consequence_OpportunityFireShootingAction ?? (consequence_OpportunityFireShootingAction = Unit.WasShotByOpportunityFire ? null : GetOpportunityFireEvent());
        } 
    }

    protected virtual int GetOpportunityThresholdForUnit(Unit unit)
    {
        return unit.Order.HasValue ? OpportunityFire_MinimumProbabilityToShoot_WithOrder_Threshold : OpportunityFire_MinimumProbabilityToShoot_NoOrder_Threshold;
    }

    protected virtual ShootingAction GetOpportunityFireEvent() {
        // Partial movements are the pieces produced when opportunity fire splits a move, so they
        // start no new opportunity fire.
        if (IsPartial) return null;
        if (MustIgnoreOpportunityFire) return null;
        if (GameState.Phase != Phase.ACTIVATION || MovingUnit == null || MovingUnit.IsDestroyed) return null;

        // Only enemy units with HasOpportunityFire are candidates; with none, the path is not
        // walked.
        List<Unit> possibleOpportunityFirers = MovingUnit.EnemyArmy.Units.Where(x=>x.HasOpportunityFire).ToList();

        if (possibleOpportunityFirers.Count == 0) return null;

        ShootingAction event_ = null;
        
        List<MovementData> path = GetPath();
        List<ShootingAction> possibleShots = new List<ShootingAction>();

        // The unit's real state is saved here and restored after the loop, because the loop moves
        // the actual unit to each step.
        Direction45 startDirection = MovingUnit.Direction;
        MapSquare startSquare = MovingUnit.Square;
        UnitSide startSide = MovingUnit.CurrentSide;

        foreach (MovementData data in path) {
            MovingUnit.Direction = data.Direction;
            MovingUnit.Square = data.Square;
            // An ambushed unit that the base spotting check finds at this step is flipped to its
            // other side before the shot checks.
            if (MovingUnit.IsAmbushed && base.GetSpottedEvents(null, MovingUnit).Count>0) MovingUnit.CurrentSide = MovingUnit.OtherSide;

            if (!MovingUnit.IsAmbushed) {
                // Steps where any of the unit's squares holds more than one unit are skipped for
                // shots.
                if (!MovingUnit.Squares.Any(x => x.Units.Count > 1))
                {
                    foreach (Unit unit in possibleOpportunityFirers) {
                        foreach (UnitWeapon weapon in unit.UsableWeapons.Where(x => !x.IgnoreOpportunityFire)) {
                            ShootingAction shootingAction = weapon.GetShootingEnumerator(unit).GetShootingActionForTarget(MovingUnit, checkContext: true);
                            if (shootingAction != null) UnityEngine.Debug.Log("I have " + shootingAction.Consequence_Probability + "% of probability");
                            // A shot is kept only when its probability reaches the firer's
                            // threshold, which is the with-order value when the firer has an
                            // Order.
                            if (shootingAction != null && shootingAction.Consequence_Probability >= GetOpportunityThresholdForUnit(unit)) possibleShots.Add(shootingAction);
                        }
                    }
                }
            }

            // The search stops at the first step that yields any shot, so the shot happens as
            // early on the path as possible.
            if (possibleShots.Count > 0) break;
        }
            
        if (possibleShots.Count > 0) {
            // Sorted by OpportunityFirePriority in descending order, so a shot with the highest
            // priority at that step is chosen.
            possibleShots.Sort((x, y) => { return y.OpportunityFirePriority.CompareTo(x.OpportunityFirePriority); });
            event_ = possibleShots[0];
        }

        // Restores the real direction, square and side that the walk changed.
        MovingUnit.Direction = startDirection;
        MovingUnit.Square = startSquare;
        MovingUnit.CurrentSide = startSide;

        return event_;
    }

    /// <summary>
    /// Returns the next piece of an interrupted move, chosen by OpportunityActionIndex. Index 0
    /// gives a partial move to the square the target held before the shot, or jumps to 1 when that
    /// is the starting square and facing. Index 1 gives the shot. Index 2 gives a partial move on
    /// to the final destination. Each piece is marked partial and linked back to this action.
    /// </summary>
    public override PlayerAction GetNextOpportunityAction()
    {
        if (MovingUnit == null || MovingUnit.IsDestroyed) { return null; }

        PlayerAction next = base.GetNextOpportunityAction();
        // Opportunity actions from the base class take precedence.
        if (next != null) return next;

        if (OpportunityActionIndex == 0) {
            ShootingAction of = Consequence_OpportunityFireEvent;
            if (of == null) return null;
            if (of.TargetSquare.Position == Source.Position && of.TargetDirectionBefore == DirectionBefore) {
                OpportunityActionIndex = 1;
            } else {
                // For a length-1 unit only the square must match; longer units must also end
                // facing the way the target did before the shot.
                next = MovingUnit.MovementEnumerator.EnumerateAsList(true).Find(x=>x.Destination == of.TargetSquareBefore && (MovingUnit.Length == 1 || x.DirectionAfter == of.TargetDirectionBefore));
            }
        }
        if (OpportunityActionIndex == 1) {
            next = Consequence_OpportunityFireEvent;
        }
        // The rest of the move happens only if the shot did not destroy the unit.
        if (OpportunityActionIndex == 2 && !MovingUnit.IsDestroyed) {
            next = MovingUnit.MovementEnumerator.EnumerateAsList(true).Find(x => x.Destination == Destination && (MovingUnit.Length == 1 || x.DirectionAfter == DirectionAfter));
        }
        if (next != null)
        {
            next.BaseOpportunityAction = this;
            next.IsPartial = true;
        }
        return next;
    }

    public static Stopwatch sw = new Stopwatch();

    public override bool DoAction(bool mustRegister)
    {
        this.Subject = MovingUnit;
        if (HasBeenDone) return false;
        // Snapshots for UndoAction. MovementsDoneBefore keeps a value set earlier instead of
        // overwriting it.
        if (MovementsDoneBefore == null) MovementsDoneBefore = MovingUnit.MovementsDone;
        HasMovedBefore = MovingUnit.HasMoved;
        UnitSideBefore = MovingUnit.CurrentSide;
        // A unit that has assaulted does not move; the action is only registered through the base
        // class.
        if (MovingUnit.HasAssaulted) return base.DoAction(mustRegister);
        if (MovingUnit.IsDestroyed) return false;
        sw.Start();
        PlayerAction next;
        
        // Only a full movement that is not itself an opportunity piece looks for opportunity
        // actions. When there are any, the pieces carry out the move in turn, stopping if the unit
        // is destroyed, and this action returns without moving the unit itself.
        if (!IsPartial && !MustIgnoreOpportunityFire && BaseOpportunityAction == null) {
            // Let's check if we have to make OpportunityActions:
            next = GetNextOpportunityAction();
            if (next != null) {
                for (; next != null && !MovingUnit.IsDestroyed ; next = GetNextOpportunityAction())
                {
                    next.DoAction(mustRegister);
                }
                return true;
            }
        }
        if (!MovingUnit.IsDestroyed) {
            // The square changes only while the unit is still at Source.
            if (MovingUnit.Square == Source)  MovingUnit.Square = Destination;
            MovingUnit.Direction = DirectionAfter;
            MovingUnit.MustStop = Destination.MustStop;
            // The last step's RequiredMovements is added to the unit's running total.
            MovingUnit.MovementsDone += RequiredMovements;
            MovingUnit.HasMoved = true;
        }

        WithdrawedUnits.Clear();

        // Non-infantry movers push out any other unit in their squares and must stop; infantry
        // movers skip this.
        if (MovingUnit.UnitType != UnitType.INFANTRY) {
            foreach (MapSquare square in MovingUnit.Squares) {
                Unit withdrawnUnit = square.Units.Find(x => x != MovingUnit);
                if (withdrawnUnit != null) {
                    WithdrawedUnits.Add(new SimpleUnitMovement { Source = square, Unit = withdrawnUnit });
                    withdrawnUnit.Square = null;
                    MovingUnit.MustStop = true;
                }
            }
            foreach (SimpleUnitMovement smv in WithdrawedUnits) {
                // For each pushed unit, a temporary unit built from its Src and marked retreating
                // is placed on the square it left, with one movement, to list the squares it could
                // reach. The temporary unit is then removed again.
                var movingUnitCloned = new Unit
                {
                    Src = smv.Unit.Src,
                    IsRetreating = true
                };
                smv.Unit.GameState.AddChild(movingUnitCloned, true);
                movingUnitCloned.Square = smv.Source;
                movingUnitCloned.CurrentSide.Movements = 1;
                List<MovementAction> movements = movingUnitCloned.MovementEnumerator.EnumerateAsList(true);
                movingUnitCloned.Square = null;
                movingUnitCloned.Detach(true);
                if (movements.Count > 0) {
                    // The reachable square with the highest DefenseBonus is taken. With none, the
                    // pushed unit is left without a square and counts as a kill for the mover.
                    movements.Sort(
                            (x, y) => y.Destination.DefenseBonus.CompareTo(x.Destination.DefenseBonus)
                        );
                    smv.Unit.Square = smv.Destination = movements[0].Destination;
                } else {
                    smv.Unit.Square = smv.Destination = null;
                    MovingUnit.AddKill(smv.Unit);
                }
            }
        }

        bool result = base.DoAction(mustRegister);
        sw.Stop();

        return result;
    }

        /// <summary>
        /// Reverts in reverse order: any opportunity shot first, then the unit's snapshot from
        /// DoAction, then pushed units back to their squares. MovementsDoneBefore must have been
        /// set by DoAction.
        /// </summary>
        public override bool UndoAction(bool mustRegister)
        {
            sw.Start();
        if (Consequence_OpportunityFireEvent != null) Consequence_OpportunityFireEvent.UndoAction(mustRegister);
            MovingUnit.Square = Source;
            MovingUnit.Direction = DirectionBefore;
            MovingUnit.MovementsDone = MovementsDoneBefore.Value;
            MovingUnit.HasMoved = HasMovedBefore;
            MovingUnit.MustStop = false;
            MovingUnit.CurrentSide = UnitSideBefore;

            foreach (SimpleUnitMovement ump in WithdrawedUnits) {
                ump.Unit.Square = ump.Source;
            }

            bool result = base.UndoAction(mustRegister);

            sw.Stop();

            return result;

        }

    /// <summary>
    /// After the base class loads the properties into the xmlLoad fields, the path is rebuilt. The
    /// unit's moves from its current square are enumerated, and the one reaching the saved
    /// destination position is taken, with matching facing unless the unit is infantry. Such a move
    /// must exist.
    /// </summary>
    public override void LoadFromXml(XmlNode rootNode, XmlGameEntity root, bool loadChildren, bool isEditMode)
    {

        base.LoadFromXml(rootNode, root, loadChildren, isEditMode);
        MovementAction correctMovement = xmlLoad_unit.MovementEnumerator.EnumerateAsList(true).Find(x =>
            x.Destination.Position == xmlLoad_destination.Position &&
            (x.MovingUnit.UnitType == UnitType.INFANTRY || x.DirectionAfter == xmlLoad_direction));
        this.MovementData = correctMovement.MovementData;
        this.Subject = xmlLoad_unit;

    }

    /// <summary>
    /// Collects spotted events with the unit placed at each step of the path, tagging each event
    /// with its step index, up to the first step on the destination square. The unit's square and
    /// direction are then put back. IgnoreSpotting or an NPC mover gives an empty list.
    /// </summary>
    protected override List<SpottedEvent> GetSpottedEvents(List<SpottedEvent> existingEvents = null, Unit target = null) {
        List<SpottedEvent> events = new List<SpottedEvent>();
        if (IgnoreSpotting || MovingUnit.IsNpc) return events;

        List<MovementData> path = GetPath();
        MapSquare currentSource = MovingUnit.Square;
        Direction45 currentDirectionInPath = MovingUnit.Direction;
        MapSquare currentDestination = path.Last().Square;
        Direction45 currentEndDirection = path.Last().Direction;

        int movementIndex = 0;
        foreach (MovementData data in path) {
            MovingUnit.Square = data.Square;
            MovingUnit.Direction = data.Direction;
            // Each step's base call is given the events found so far.
            foreach (SpottedEvent se in base.GetSpottedEvents(events))  {
                se.movementIndex = movementIndex;
                events.Add(se);
            }
            movementIndex++;
            if (MovingUnit.Square == currentDestination) {
                break;
            }
        }

        MovingUnit.Square = currentSource;
        MovingUnit.Direction = currentDirectionInPath;

        return events;
    }
}
