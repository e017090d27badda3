using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using MovementDataSet = System.Collections.Generic.HashSet<MovementData>;

/// <summary>
/// Helper class that finds all possible actions that a unit could carry out regarding vehicle movement.
/// </summary>
public class VehicleMovementEnumerator : ActionEnumerator<MovementAction>
{
    //------------------------------------
    //constructors

    public VehicleMovementEnumerator(Unit unit) : base(unit) { }
    /// <summary>
    /// One turn option: a 45-degree step relative to the current facing, plus a flag that picks
    /// which end of the vehicle acts as the pivot.
    /// </summary>
    public struct DirectionSide
    {
        public Direction45 direction;
        public bool isRear;
        public DirectionSide(Direction45 direction, bool isRear)
        {
            this.direction = direction;
            this.isRear = isRear;
        }
    }

    //------------------------------------
    //methods

    public static Stopwatch sw = new Stopwatch();
    #region ANNOTATION

    /// <summary>
    /// This is only the starting capacity of the open lists. Searches with more states simply grow
    /// the lists.
    /// </summary>
    private static int averagePlayerActions = 64;

    //---------------------
    //implemented methods

    /// <summary>
    /// Finds all possible actions that the unit could carry out regarding vehicle movement.<br/>
    /// The unit uses BFS to find its movement. It stops when it has used up all of its movement points.
    /// This class might take a while to return if there are too many map squares and too many computations going on at once.
    /// </summary>
    /// <param name="onFoundAction">Called when an action has been found.</param>
    public override void EnumerateActions(FoundActionDelegate onFoundAction, bool checkContext = true)
    {
        // The stopwatch is static, so it adds up time across every call and instance. Nothing here
        // resets it.
        sw.Start();
        // The map cache is built before the square and unit lookups below rely on it.
        if (!Unit.GameState.IsMapCached) Unit.GameState.CacheMap();

        TutorialItem tutorialItem = Unit.GameState.CurrentTutorialItem;
        if (tutorialItem != null && tutorialItem.Type != TutorialItemType.MOVEMENTACTION) return;

        // A unit with no square, or with any TRACK damage marker, gets no vehicle moves.
        if (Unit.Square == null || Unit.GetDamageMarker(DamageMarker.TRACK) > 0)
        {
            sw.Stop();
            return;
        }

        if (checkContext)
        {
            // With checkContext false, the must-stop and activation checks are skipped. The search
            // budget then comes from the side's full Movements instead of AvailableMovements.
            if (Unit.MustStop || Unit.IsActivated)
            {
                sw.Stop();
                return;
            }
        }

        //initialize the sets that will hold iterate through all the possible movements one movement at a time (BFS algorithm)
        var temp = new List<MovementData>(averagePlayerActions);
        var current = new List<MovementData>(averagePlayerActions);
        var closed = new MovementDataSet(); //closed nodes, not interested with anything else but the final result for optimisation
        // The start state is the unit's front square and current facing, at cost 0. Every
        // MovementData's Square is the vehicle's front end.
        current.Add(new MovementData(Unit, Unit.Front, new Direction45(Unit.Direction.DirectionValue), 0, null));

        // The two lists swap roles each round, so neither is reallocated. temp holds the states
        // being expanded and current collects the next round.
        List<MovementData> temp2;
        // These are five turn options: straight, -45 and +45 with the front as pivot side, and -45
        // and +45 with the rear flag. Combined with both isFront values, each state yields ten
        // candidates.
        var directionSides = new List<DirectionSide>() { new DirectionSide(new Direction45(0), false), new DirectionSide(new Direction45(-1), false), new DirectionSide(new Direction45(1), false), new DirectionSide(new Direction45(-1), true), new DirectionSide(new Direction45(1), true) };
        var movements = checkContext ? Unit.AvailableMovements : Unit.CurrentSide.Movements;

        //this is used to check if a vehicule move intersects with an item.
        var items = Map.Items; //performane optimization

        //iterate one movement unit at a time up to the total movement of the unit (BFS), slice distances of 1
        for (int movementIndex = 0; movementIndex < movements; movementIndex++)
        {
            //start the breadth first search, each iteration of this loop represents a unit of movement
            //that is, if you have a movement of 3, the output set of this loop will be all the possibilities for a unit moved 1 square

            //get rid of the old list, which was already processed.
            temp2 = temp; temp = current; current = temp2; current.Clear();

            //for each movement data in the open list
            foreach (var movementData in temp)
            {
                Direction45 currentDirection = movementData.Direction; //get the direction from the previous iteration (variable for performance)
                MapSquare movementDataSquare = movementData.Square; //movement data square, used as a starting position to explore (variable for performance)
                // The two passes pair with isRear as follows. When the flag and isFront differ,
                // the anchor first steps back one square along the old facing onto the old rear.
                // With isFront the anchor becomes the new front. Otherwise the anchor becomes the
                // new rear and the front is one step ahead along the new facing.
                var isFrontList = new bool[] { true, false };

                //either whipping or counterwhipping.
                foreach (bool isFront in isFrontList)
                {
                    //for each direction that the unit can move to.
                    foreach (var directionSide in directionSides)
                    {
                        Direction45 newDirection;

                        Direction45 directionDelta = directionSide.direction; //get direction to explore
                        MapPoint newPosition = movementDataSquare.Position; //new position to explore (either front or rear of the vehicule)

                        //determine if this is for a whip or a counter-whip, if its counter..
                        if (directionSide.isRear != isFront)
                        {
                            //shift the position back one square along the current direction.
                            newPosition = newPosition - currentDirection.Delta;
                        }

                        //rotate the movement by the explored direction delta.
                        newDirection = currentDirection + directionDelta;

                        MapPoint newFront;
                        MapPoint newRear;

                        //get the direction movement. new front will be the square in front or the square in the rear that the unit has arrived at.
                        if (isFront)
                        {
                            //newPosition will be the old rear of the unit
                            newFront = newPosition;
                            var m_position = newFront - newDirection.Delta;
                            newPosition = m_position;
                            newRear = m_position;
                        }
                        else
                        {
                            //newPosition will be the front square of the unit
                            newRear = newPosition;
                            newFront = newPosition + newDirection.Delta;
                        }

                        // From here on, newPosition is the new rear in both branches. A null
                        // square means the rear is off the map.
                        if (Map.GetMapSquareAt(newPosition) != null)
                        {
                            //if (there is a map link for the front and rear of the vehicule)
                            if (Map.GetMapSquareAt(newPosition).mapLinks.ContainsKey(newFront))
                            {
                                MapSquare newSquare = Map.GetMapSquareAt(newFront);
                                // The cost is one more than the parent's. The parent link lets the
                                // path be rebuilt from the final state.
                                MovementData newMovementData = new MovementData(Unit, newSquare, newDirection, movementIndex + 1, movementData);

                                //it must not be closed
                                if (!closed.Contains(newMovementData))
                                {
                                    //check if its worth analysing further.
                                                                    
                                    var centerSquare = Map.GetMapSquareAt(isFront ? newPosition : newFront);
                                    // The center is the end that enters a square outside the old
                                    // footprint: the rear when pivoting on the front, the front
                                    // otherwise. It alone decides crossing and stopping.
                                    var centerUnit = Map.GetUnitAt(centerSquare.Position);
                                    // The vehicle still stands on its old squares, so it must not
                                    // block itself.
                                    if(centerUnit == Unit) { centerUnit = null; }

                                    //is there an item in the way?
                                    if (items.Exists((Item x) => { return x.Square != null && x.Square.Position == newFront; })
                                    || items.Exists((Item x) => { return x.Square != null && x.Square.Position == newPosition; })
                                    ) { continue; };
                                                                        
                                    //will there be a unit in the way that cannot be crossed?
                                    if (!centerSquare.CanBeCrossedBy(Unit) || (centerUnit != null && centerUnit.UnitType != UnitType.INFANTRY)) { continue; };

                                    //is there a wall that is depriving us of our movement?
                                    var diagonal_lock_1 = Map.GetMapSquareAt(MapPoint.FromMicro(newFront.Micro_x, newPosition.Micro_y));
                                    // When front and rear differ on both axes, these two squares
                                    // are the other corners of the block the move cuts across. For
                                    // a straight footprint they are the front and rear themselves.
                                    var diagonal_lock_2 = Map.GetMapSquareAt(MapPoint.FromMicro(newPosition.Micro_x, newFront.Micro_y));

                                    //are the directions that are parrallel directions trapped together?
                                    if (diagonal_lock_1 != null && diagonal_lock_2 != null)
                                    {
                                        var diagonalUnit_1 = Map.GetUnitAt(diagonal_lock_1.Position);
                                        var diagonalUnit_2 = Map.GetUnitAt(diagonal_lock_2.Position);

                                        // One foreign unit covering both corners means the move
                                        // would pass through it.
                                        if (diagonalUnit_1 != null && diagonalUnit_1 != Unit && diagonalUnit_1 == diagonalUnit_2) { continue; }
                                    }

                                    //are there any units in the way of the front or rear of the vehicule
                                    var outerUnit_1 = Map.GetUnitAt(newFront);
                                    // An action is reported only when each end is empty, is the
                                    // unit itself, or is unfrozen infantry, and neither end has a
                                    // movable link into a ROOM square. Even unreported states are
                                    // expanded and closed, so a path may pass through spots that
                                    // are not valid stops.
                                    var outerUnit_2 = Map.GetUnitAt(newPosition);

                                    //this is a possible action, because the front and back side of the vehicule is able to move - there are no walls or occuople units in the way.
                                    if ((outerUnit_1 == null || outerUnit_1 == Unit || (outerUnit_1.UnitType == UnitType.INFANTRY && !outerUnit_1.IsFrozen))
                                    && (outerUnit_2 == null || outerUnit_2 == Unit || (outerUnit_2.UnitType == UnitType.INFANTRY && !outerUnit_2.IsFrozen))
                                    && !Map.GetMapSquareAt(newFront).mapLinks.Any((x) => { return x.Value.CanMove && x.Value.destination.TerrainType == MapTerrainType.ROOM; })
                                    && !Map.GetMapSquareAt(newPosition).mapLinks.Any((x) => { return x.Value.CanMove && x.Value.destination.TerrainType == MapTerrainType.ROOM; })) 
                                    {
                                        //create the action and call back
                                        VehicleMovementAction action = new VehicleMovementAction(newMovementData);
                                        // A false return from the callback ends the whole search
                                        // at once.
                                        if (!onFoundAction(action)) { return; }
                                    }

                                    //check if it is possible to continue moving now that the unit has crossed
                                    if (!centerSquare.MustStop) { current.Add(newMovementData); }

                                    //close either way since this square has been analysed already if the conditions match.
                                    closed.Add(newMovementData);

                                }
                            }
                        }
                    }
                }
            }
        }
        sw.Stop();
    }
    #endregion
}
