/*
 * Enumerates the squares an infantry-style unit can reach and the assaults it can make, and
 * reports each one through a callback. A false return from the callback stops enumeration. The
 * search is breadth-first, one step per iteration up to the unit's movement allowance. Two
 * dictionaries take turns as the current and next frontier, and a locked set keeps squares already
 * handled from being expanded again. InfantryMovementAction only gives its results their own XML
 * tag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using JsonFx.Json;
using UnityEngine;

public class InfantryMovementAction : MovementAction
{

    public InfantryMovementAction() : base() { }

    public InfantryMovementAction(MovementData movementData) : base(movementData) { }

    /// <summary>
    /// Shared by all instances and starts empty.
    /// </summary>
    static HashSet<string> xmlChildTags = new HashSet<string>();

    public override HashSet<string> XmlChildTags
    {
        get
        {
            return xmlChildTags;
        }
    }

    public override string XmlTag
    {
        get { return "I_MOVEMENTACTION"; }
    }
}

public class InfantryMovementEnumerator : ActionEnumerator<MovementAction>
{
    public InfantryMovementEnumerator(Unit unit) : base(unit) { }
    /// <summary>
    /// This is only the starting capacity of the frontier dictionaries.
    /// </summary>
    static int averagePlayerActions = 64;

    public override void EnumerateActions(FoundActionDelegate onFoundAction, bool checkContext = true)
    {
        if (Unit.Square == null) { return; }
        if (checkContext)
        {
            // With checkContext false these checks are skipped, and the unit's full side movement
            // is used in place of its remaining movements.
            if (Unit.MustStop || Unit.HasAssaulted || Unit.IsActivated) { return; }
        }

        // For items, the ZOC rule is skipped, and a square that already holds an item cannot be a
        // target.
        var isItem = Unit.XmlTag == "ITEM";



        // ZOCs must be current before SharesZocOwnerWith is used further down.
        Map.CalculateZocsForSquares();

        var tutorialItem = Unit.GameState.CurrentTutorialItem;
        // During a tutorial, moves are offered only when the current tutorial item is a movement
        // step.
        if (tutorialItem != null && tutorialItem.Type != TutorialItemType.MOVEMENTACTION)
        {
            return;
        }

        var dicoA = new Dictionary<MovementData, MovementData>(averagePlayerActions);
         var dicoB = new Dictionary<MovementData, MovementData>(averagePlayerActions);
        var lockedMovementDatas = new HashSet<MovementData>();

        Dictionary<MovementData, MovementData> dicoHelper;
        // The seed entry is the unit's current square and facing, at distance 0 with no parent.
        var firstMovementData = new MovementData(Unit, Unit.Front, new Direction45(Unit.Direction.DirectionValue), 0, null);
        dicoB.Add(firstMovementData, firstMovementData);


        int totalMovements = checkContext ? Unit.AvailableMovements : Unit.CurrentSide.Movements;
        for (int i = 0; i < totalMovements; i++)
        {
            // The frontier built in the previous step becomes the source, and the old source
            // dictionary is emptied and reused for the next step.
            dicoHelper = dicoA;
            dicoA = dicoB;
            dicoB = dicoHelper;
            dicoB.Clear();
            foreach (var fromMovementData in dicoA.Values)
            {
                var square = fromMovementData.Square;
                var direction = fromMovementData.Direction;
                foreach (var mapLink in fromMovementData.Square.mapLinks.Values)
                {
                    if (!mapLink.CanMove && !this.Unit.CurrentSide.UrbanFighter) { continue; }
                    var dirDelta = this.Unit.Direction;
                    // Non-infantry units face along the link, but the facing is inverted when that
                    // is two or more steps from the current one, so backing up keeps the facing.
                    // Infantry keep their facing unless the destination has a Shift, which is
                    // applied to the army's direction.
                    if (Unit.UnitType != UnitType.INFANTRY)
                    {
                        dirDelta = Direction45.FromDelta(mapLink.delta);
                        if (dirDelta != null && dirDelta.DistanceFrom(direction) >= 2)
                        {
                            dirDelta.Invert();
                        }
                    }
                    else
                    {
                        if (mapLink.destination.Shift != null)
                        {
                            dirDelta = Unit.Army.Direction + mapLink.destination.Shift;
                        }
                    }
                    var movementData = new MovementData(Unit, mapLink.destination, dirDelta, i + 1, fromMovementData);
                    if (lockedMovementDatas.Contains(movementData)) { continue; }
                    // An equal entry already queued for this step wins unless the new one has a
                    // shorter distance.
                    if (dicoB.ContainsKey(movementData) && movementData.Distance >= dicoB[movementData].Distance) { continue; }
                    if(!mapLink.destination.CanBeCrossedBy(Unit)){
                        lockedMovementDatas.Add(movementData);
                        continue;
                    }
                    var enemyInDestination = this.Map.GetUnitAt(mapLink.destination.Position);
                    if (Unit.UnitType != UnitType.INFANTRY && this.Map.Items.Exists(x => x.Square != null && x.Square.Position == mapLink.destination.Position))
                    {
                        continue;
                    }
                    // A square held by an enemy can offer an assault, but it is always locked, so
                    // movement never passes through enemies.
                    if (enemyInDestination != null && enemyInDestination.PlayerSide != Unit.PlayerSide)
                    {
                        if (Unit.CurrentSide.Assault.HasValue && !Unit.IsRetreating)
                        {
                            var assaultAction = new AssaultAction(enemyInDestination, movementData);
                            if (assaultAction.CanAssault)
                            {
                                if (!onFoundAction(assaultAction))
                                {
                                    return;
                                }
                            }
                        }
                        lockedMovementDatas.Add(movementData);
                        continue;
                    }
                    // Here the occupant is friendly. Only friendly infantry can be passed through.
                    if (enemyInDestination != null && enemyInDestination.UnitType != UnitType.INFANTRY)
                    {
                        lockedMovementDatas.Add(movementData);
                        continue;
                    }


                    var linkDirection = Direction45.FromDelta(mapLink.delta);
                    // A diagonal step is blocked when both corner squares beside it hold the same
                    // other unit.
                    if (linkDirection != null && linkDirection.IsDiagonal)
                    {
                        var otherSquare1 = Map.GetMapSquareAt(MapPoint.FromMicro(mapLink.source.Position.Micro_x, mapLink.destination.Position.Micro_y));
                        var otherSquare2 = Map.GetMapSquareAt(MapPoint.FromMicro(mapLink.destination.Position.Micro_x, mapLink.source.Position.Micro_y));
                        if (otherSquare1 != null && otherSquare2 != null)
                        {
                            var otherEnemyUnit1 = Map.GetUnitAt(otherSquare1.Position);
                            var otherEnemyUnit2 = Map.GetUnitAt(otherSquare2.Position);
                            if (otherEnemyUnit1 != null && otherEnemyUnit1 != Unit && otherEnemyUnit1 == otherEnemyUnit2)
                            {
                                continue;
                            }
                        }
                    }
                    // Infantry cannot step between two squares that share an enemy ZOC owner.
                    if (!isItem &&  Unit.UnitType == UnitType.INFANTRY && square.SharesZocOwnerWith(mapLink.destination, Unit.PlayerSide.Enemy()))
                    {
                        continue;
                    }
                    dicoB[movementData] = movementData;
                }
            }
            // The values are copied because dicoB is changed inside the loop.
            var datasList = dicoB.Values.ToList();
            foreach (var movementData in datasList)
            {
                if (Map.GetUnitAt(movementData.Square.Position) == null)
                {
                    if (!isItem || Map.GetItemsAt(movementData.Square.Position).Count == 0)
                    {
                        if (!onFoundAction(new InfantryMovementAction(movementData)))
                        {
                            return;
                        }
                    }
                }
                // A MustStop square is still reported, but it is dropped from the frontier so no
                // path continues from it. Every reached entry is locked against being revisited in
                // later steps.
                if (movementData.Square.MustStop)
                {
                    dicoB.Remove(movementData);
                }
                lockedMovementDatas.Add(movementData);


            }
        }

    }
}
