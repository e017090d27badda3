/*
 * Decides whether a line of sight or shot from a watcher reaches a target on the map, and gathers
 * the penalties met on the way. CheckLOS builds each pair of watcher square and target point, sets
 * the per-pair fields and calls RayTrace. RayTrace steps through the micro grid and calls Visit
 * for each point crossed. Visit updates the shared state (Hit, mustContinue, LastCheckedSquare,
 * LastCheckedBuilding, Penalties, roomsCrossed) and stops the walk on a block or when the target
 * is reached. GetShotRay caches the straight ray for each pair, and ShotCrossesBuildingWalls tests
 * it against building walls. GetShotSide runs once the best pair is restored.
 */
using UnityEngine;
using System.Collections.Generic;

public class LOSChecker {
    public Unit Watcher { get; set; }
    public Unit Target { get;  set; }
    public MapSquare WatcherSquare { get; set;  }
    public MapSquare TargetSquare { get; set; }
    /// <summary>
    /// When true, any smoke or terrain penalty met on the way stops the trace instead of adding a
    /// modifier, so only an unobstructed line can hit.
    /// </summary>
    public bool MustShotBeClear { get; set; }
	/// <summary>
	/// When false, a unit whose current side has Ambush set does not block the line in the
	/// non-interspace case.
	/// </summary>
	public bool CanSeeAmbushedUnits { get; set; }
    /// <summary>
    /// Pairs whose distance (half the larger micro-coordinate difference) exceeds this are not
    /// traced by RayTrace; null means no limit. Interspace checks ignore it.
    /// </summary>
    public int? LimitedRange { get; set; }
	/// <summary>
	/// Beyond this distance, a RANGE modifier of -2 is added to the pair's Penalties.
	/// </summary>
	public int? DistanceForPenalty { get; set; }

    public MapPoint TargetPosition { get; set; }
    /// <summary>
    /// When set, the target is the 2x2 block of micro points starting at TargetPosition rather than
    /// a square. Range is not applied, TargetSquare is left as given, and units in the way block by
    /// different rules.
    /// </summary>
    public bool IsInterspace { get; set; }

    public GameState GameState { get; private set; }
    /// <summary>
    /// The last distinct square Visit processed; consecutive micro points in the same square are
    /// skipped against it. On an edge or corner block it is set back to the square before the
    /// block.
    /// </summary>
    public MapSquare LastCheckedSquare { get; private set; }
    public MapBuilding LastCheckedBuilding { get; private set; }
    public bool Hit { get; private set; }
    /// <summary>
    /// Set by GetShotSide only when CheckLOS finds a hit.
    /// </summary>
    public int ShotSide { get; private set; }

    /// <summary>
    /// The building whose walls or rooms stopped the ray for the current pair. It is reset before
    /// each trace and cleared once a hit is found.
    /// </summary>
    public MapBuilding BuildingHit { get; set; }
	public List<BonusModifier> Penalties { get; set; }
    public bool NoRange { get; set; }

    /// <summary>
    /// Traces a shot from each watcher square (WatcherSquare, else the Watcher's squares) to each
    /// target square (TargetSquare, else the Target's squares; TargetPosition for an interspace or
    /// a bare point). Of the pairs that hit, the one with the smallest LOS penalty is kept, with its
    /// squares, Penalties and ShotSide. Without a hit the fields tell about the last pair tried.
    /// NoRange is set when no pair is within LimitedRange.
    /// </summary>
    public bool CheckLOS() {
        // A Watcher takes precedence over WatcherSquare for finding the game state. With neither
        // there is nothing to trace from, and the check fails.
        GameState = Watcher != null ? Watcher.GameState : (WatcherSquare != null ? WatcherSquare.GameState : null);
        Hit = false;
        if (GameState == null) return false;
        // Visit reads map entities by micro coordinate, so the map cache is built before any
        // trace.
        if (!GameState.IsMapCached) GameState.CacheMap();

        MapSquare[] watcherSquares = WatcherSquare != null ? new MapSquare[] { WatcherSquare } : Watcher.Squares;
        List<MapPoint> targetPositions = new List<MapPoint>();
        // An interspace check, or one with neither a target square nor a target unit, uses
        // TargetPosition alone. If that is null too, the list stays empty, no pair is traced, and
        // the method returns false with NoRange set.
        if (IsInterspace || (TargetSquare == null && Target == null)) {
            if (TargetPosition != null) targetPositions.Add(TargetPosition);
        } else if (TargetSquare != null) {
            targetPositions.Add(TargetSquare.Position);
        } else {
            foreach (MapSquare s in Target.Squares) targetPositions.Add(s.Position);
        }

        bool inRange = false, found = false;
        int bestPenalty = 0;
        MapSquare bestWatcherSquare = null, bestTargetSquare = null, bestLastSquare = null;
        MapPoint bestTargetPosition = null;
        MapBuilding bestLastBuilding = null;
        List<BonusModifier> bestPenalties = null;

        // The per-pair fields are overwritten for each pair because RayTrace and Visit read them
        // directly. The best pair's values are copied aside and restored after the loops.
        foreach (MapSquare watcherSquare in watcherSquares) {
            foreach (MapPoint targetPosition in targetPositions) {
                WatcherSquare = watcherSquare;
                TargetPosition = targetPosition;
                if (!IsInterspace) TargetSquare = GameState.GetMapSquareAt(targetPosition);
                targetPositionX = targetPosition.Micro_x;
                targetPositionY = targetPosition.Micro_y;
                // GetShotRay caches the ray, so it is cleared here; otherwise the previous pair's
                // ray would be tested against building walls.
                shotRay = null;
                LastCheckedSquare = null;
                BuildingHit = null;
                // RayTrace replaces Penalties only outside interspace mode, so this keeps a list
                // to append to in that mode.
                if (Penalties == null) Penalties = new List<BonusModifier>();

                // Uses the same distance formula as RayTrace: micro deltas of 4 and 2 give max(2,
                // 1) = 2.
                int distance = Mathf.Max(Mathf.Abs(targetPositionX - watcherSquare.Position.Micro_x) / 2, Mathf.Abs(targetPositionY - watcherSquare.Position.Micro_y) / 2);
                // One pair within range is enough to clear NoRange, even if that pair does not
                // hit.
                if (IsInterspace || !LimitedRange.HasValue || distance <= LimitedRange.Value) inRange = true;

                RayTrace();
                if (!Hit) continue;

                int penalty = 0;
                // Modifier values are negative, so the sum is zero or less and a larger sum means
                // a smaller penalty: a pair totalling -1 replaces one totalling -3.
                foreach (BonusModifier p in Penalties) penalty += p.Value * p.Count;
                // The first hit is always taken. Later hits replace it only with a strictly larger
                // sum, so ties keep the earlier pair.
                if (!found || penalty > bestPenalty) {
                    found = true;
                    bestPenalty = penalty;
                    bestWatcherSquare = WatcherSquare;
                    bestTargetSquare = TargetSquare;
                    bestTargetPosition = TargetPosition;
                    bestLastSquare = LastCheckedSquare;
                    bestLastBuilding = LastCheckedBuilding;
                    bestPenalties = Penalties;
                }
            }
        }

        NoRange = !inRange;
        if (found) {
            WatcherSquare = bestWatcherSquare;
            TargetSquare = bestTargetSquare;
            TargetPosition = bestTargetPosition;
            LastCheckedSquare = bestLastSquare;
            LastCheckedBuilding = bestLastBuilding;
            Penalties = bestPenalties;
            // The fields are restored from the best pair. BuildingHit from the last trace does not
            // describe a hit, so it is cleared.
            BuildingHit = null;
            Hit = true;
            // Needs the chosen pair's WatcherSquare and TargetSquare, so it runs after they are
            // restored.
            ShotSide = GetShotSide();
        }
        return Hit;
    }

    /// <summary>
    /// 0 when the shot comes from in front of the target (the half the target faces), 1 from its
    /// flank or rear; the index into the target side's DefenseValues.
    /// </summary>
    private int GetShotSide() {
        // Without a target unit or target square there is no facing to compare, so the result is
        // 0.
        if (Target == null || TargetSquare == null) return 0;
        MapPoint facing = Target.Direction.Delta;
        int dx = WatcherSquare.Position.Micro_x - TargetSquare.Position.Micro_x;
        int dy = WatcherSquare.Position.Micro_y - TargetSquare.Position.Micro_y;
        // Takes the dot product of the target-to-watcher offset with the facing delta. With facing
        // (0,1) and the watcher 4 micro units ahead, 0*0 + 4*1 = 4 > 0, giving 0. A watcher
        // directly beside gives 0 and one behind gives a negative value; both return 1.
        return (dx * facing.X + dy * facing.Y > 0) ? 0 : 1;
    }

    #region Ray trace algorithm
    public static System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
    /// <summary>
    /// Counts squares of non-shoot-through buildings crossed in the current trace, not counting the
    /// watcher's own square. RayTrace resets it.
    /// </summary>
    private int roomsCrossed = 0;
    /// <summary>
    /// Visit clears this to stop the RayTrace loop on a block, on leaving the map, or on reaching
    /// the target.
    /// </summary>
    private bool mustContinue;


    /// <summary>
    /// Micro coordinates of the current pair's target point, set by CheckLOS before each trace.
    /// </summary>
    private int targetPositionX; private int targetPositionY;
    /// <summary>
    /// Cached ray for the current pair, built by GetShotRay and cleared by CheckLOS.
    /// </summary>
    Wall shotRay;

    /// <summary>
    /// Handles one micro point on the ray. It returns with mustContinue still true when the point
    /// adds nothing new, and clears it to end the trace; Hit is set only when the target is
    /// reached. Checks run in a fixed order: building walls and rooms, smoke, the watcher's square,
    /// edge blocks and penalties, corner blocking, target reached, the square's own penalty, then
    /// units in it.
    /// </summary>
    private void Visit(int x, int y, bool crossesVertex) {
        
        // Reaching any of the four points ends the trace. The shot counts as a hit only when the
        // entity there is a square holding no unit.
        if (IsInterspace && x >= this.targetPositionX && y >= this.targetPositionY && x <= this.targetPositionX+1 && y <= this.targetPositionY+1) { //in interspace the target is 4 points
            Debug.Log(x.ToString() + " " + y.ToString() + " " + GameState.GetMapEntityAt(x, y));
            MapSquare mp = GameState.GetMapEntityAt(x, y) as MapSquare;
            this.Hit = !IsInterspace || (mp != null && mp.Unit == null);
            mustContinue = false;
            return;
        }
        MapEntity entity = GameState.GetMapEntityAt(x, y);
        
        // No entity means the ray has left the map, and the trace ends without a hit.
        if (entity == null) {
            this.mustContinue = false;
            return;
        }
        if (entity.XmlTag == "MAPBUILDING") {
            MapBuilding building = (MapBuilding)entity;
            // Walls are tested only when the ray reaches a different building from the last one
            // tested, so consecutive points in one building cost a single wall test.
            if (building != LastCheckedBuilding) {
                this.LastCheckedBuilding = (MapBuilding)entity;
                if (this.ShotCrossesBuildingWalls(LastCheckedBuilding)) {
                    BuildingHit = LastCheckedBuilding;
                    this.mustContinue = false;
                    return;
                }
            }
        } else {
            if (entity.XmlTag == "MAPSQUARE") {
                MapSquare ms = (MapSquare)entity;
                // mp keeps the previously visited square; the edge penalty and corner checks below
                // use it.
                MapSquare mp = this.LastCheckedSquare;
                // Several micro points fall in the same square. Only the first one in a row is
                // processed, and this return keeps the trace going.
                if (ms == LastCheckedSquare || (LastCheckedSquare != null && ms.Position == LastCheckedSquare.Position)) return;
                this.LastCheckedSquare = ms;

                if (ms.Building != null && !ms.Building.CanShootThru   ) {
                    if (this.WatcherSquare != ms) this.roomsCrossed++;
                    // A second non-shoot-through building square ends the trace without a hit,
                    // unless the watcher's and target's squares have the same Building value.
                    if (this.roomsCrossed > 1 && this.TargetSquare !=null && this.WatcherSquare.Building != TargetSquare.Building) {
                        BuildingHit = LastCheckedBuilding;
                        this.mustContinue = false;
                        return;
                    }

                    // Walls are tested when the ray enters a new building through one of its
                    // squares, with the same once-per-building rule used for building entities.
                    if (ms.Building != LastCheckedBuilding) {
                        this.LastCheckedBuilding = ms.Building;
                        if (this.ShotCrossesBuildingWalls(LastCheckedBuilding)) {
                            BuildingHit = LastCheckedBuilding;
                            this.mustContinue = false;
                            return;
                        }
                    }
                   
                }

                // Smoke is applied before the watcher-square check below, so smoke in the
                // watcher's own square and in the target square both count.
                if (ms.SmokeValues != null) {
                    int smokePenalty = ms.SmokePenalty;
                    if (smokePenalty > 0) {
                        if (this.MustShotBeClear) {
                            this.mustContinue = false;
                            return;
                        }
                        if(Penalties!=null)Penalties.Add(
                            new BonusModifier
                            {
                                Type = BonusModifierType.LOS_SMOKE,
                                Value = -smokePenalty,
                                BaseValue = -smokePenalty,
                                Count = 1,
                                Square = ms
                            }
                        );
                    }
                }                      

                //Otherwise, add appropriate LOS modifiers depending on what lies “under” the crossed line. 
                //I.e. for this square and the last one(and the last one in the diagonal dir if this is a vertical or horizontal.

                if (ms.Position == this.WatcherSquare.Position || (this.Watcher != null && ms.Unit == this.Watcher)) 
                    return;

                // If the previous square's losBlocks lists this square, the edge between them is
                // blocked, and LastCheckedSquare goes back to the square before the block.
                if (mp != null && mp.losBlocks.Contains(ms.Position)) {
                    mustContinue = false;
                    this.LastCheckedSquare = mp;
                    return;
                }

                // An edge penalty between the previous and current squares may be stored on either
                // of them; the previous square's entry is looked up first.
                if (mp != null) {
                    MapLOSPenalty losPenalty=null;
                    if (mp.mapLOSPenalties != null && mp.mapLOSPenalties.ContainsKey(ms.Position)) {
                        losPenalty = mp.mapLOSPenalties[ms.Position];
                        
                    } else if (ms.mapLOSPenalties != null && ms.mapLOSPenalties.ContainsKey(mp.Position)) { 
                        losPenalty = ms.mapLOSPenalties[mp.Position];
                        
                    }
                    if (losPenalty != null) {
                        // A penalty tied to a rail is skipped when the watcher's square lists that
                        // rail. Penalties without a rail always apply.
                        if (!losPenalty.rail.HasValue || this.WatcherSquare.Rails == null || 
                                  System.Array.IndexOf(this.WatcherSquare.Rails, losPenalty.rail.Value)==-1) {
                            // A value of 100 or more, or any penalty when the shot must be clear,
                            // blocks the edge.
                            if (losPenalty.value >= 100 || MustShotBeClear) {
                                mustContinue = false;
                                this.LastCheckedSquare = mp;
                                return;
                            } else {
                                if (Penalties!=null) Penalties.Add(
                                    new BonusModifier
                                    {
                                        Type = BonusModifierType.LOS_TERRAIN,
                                        Value = -losPenalty.value,
                                        BaseValue = -losPenalty.value,
                                        Count = 1,
                                        Square = ms,
                                        SquareBeforeBlock = mp
                                    }
                                );
                            }
                        }
                    }
                }

                

                // When the ray passed exactly through a corner, h (previous column, current row)
                // and v (current column, previous row) are the other two squares at that corner.
                // If one unit other than the watcher occupies both, the line is blocked at that
                // corner.
                if (mp != null && crossesVertex) {
                    MapSquare h = GameState.GetMapSquareAt(MapPoint.FromMicro(mp.Position.Micro_x, ms.Position.Micro_y));
                    MapSquare v = GameState.GetMapSquareAt(MapPoint.FromMicro(ms.Position.Micro_x, mp.Position.Micro_y));
                    if (h != null && v != null) {
                        Unit hu = h.Unit;
                        Unit vu = v.Unit;
                        if (hu != null && hu != Watcher && hu == vu) {
                            mustContinue = false;
                            this.LastCheckedSquare = mp;
                            return;
                        }
                    }
                }


                // The target is reached after edge penalties into its square are added, but before
                // its own terrain penalty and its units are considered, so those do not count
                // against the shot.
                if (!this.IsInterspace && ms.Position == this.TargetPosition) {
                    this.Hit = true;
                    this.mustContinue = false;
                    return;
                }
                // A square LOSPenalty of 100 or more stops the line without a hit.
                if (ms.LOSPenalty >= 100) {
                    this.mustContinue = false;
                    return;
                }
                if (ms.LOSPenalty > 0) {
                    // A penalty restricted to target types applies only when the Target's UnitType
                    // is flagged in the array. When a restriction exists and there is no Target
                    // unit, the penalty is skipped.
                    if (ms.RestrictPenaltyToTargetTypes == null || (this.Target != null && ms.RestrictPenaltyToTargetTypes[(int)this.Target.UnitType])) {
                        if (this.MustShotBeClear) {
                            this.mustContinue = false;
                            return;
                        }
                        // Penalties is non-null here: RayTrace creates it outside interspace mode,
                        // and CheckLOS creates it otherwise.
                        Penalties.Add(
                            new BonusModifier
                            {
                                Type = BonusModifierType.LOS_TERRAIN,
                                Value = -ms.LOSPenalty,
                                BaseValue = -ms.LOSPenalty,
                                Count = 1,
                                Square = ms
                            }
                        );
                    }
                }

                Unit unit = ms.Unit;
                // In interspace mode, any unit with a current side blocks, except infantry when
                // the watcher is absent or not infantry.
                if (IsInterspace) {
                    if ((unit != null && unit.CurrentSide!=null)) {
                        if (unit.UnitType != UnitType.INFANTRY || (Watcher != null && Watcher.UnitType == UnitType.INFANTRY)) {
                            Hit = false;
                            this.mustContinue = false;
                            return;
                        }
                    }

                } else {
                    // Otherwise, a visible unit other than the target blocks unless it is
                    // infantry. Infantry blocks only when both watcher and target exist and are
                    // infantry.
                    if (unit != null && unit != this.Target && unit.CurrentSide != null) {
                        if (this.CanSeeAmbushedUnits || unit.CurrentSide.Ambush!=true) {
                            if (unit.UnitType != UnitType.INFANTRY || (this.Watcher != null && this.Target!=null && this.Watcher.UnitType == UnitType.INFANTRY && this.Target.UnitType == UnitType.INFANTRY)) {
                                this.mustContinue = false;
                                return;
                            }
                        }
                    }
                }
                
            }
        }
    }

    /// <summary>
    /// Returns true at the first wall the current shot ray intersects; Wall.Intersects is given the
    /// building's position along with each wall.
    /// </summary>
    private bool ShotCrossesBuildingWalls(MapBuilding building) {
        Vector2 pos = building.Position.GetVector2();
        Wall ray = GetShotRay();

        foreach (Wall wall in building.walls) {
            if (ray.Intersects(wall, pos)) return true;
        }
        return false;
    }

    /// <summary>
    /// Built on first use for each pair, from the watcher square's micro position to the target
    /// micro point, with both ends shifted by (1, 1).
    /// </summary>
    private Wall GetShotRay() {
        return shotRay ?? (shotRay = new Wall { start = WatcherSquare.Position.GetVector2() + new Vector2(1, 1), end = new Vector2(targetPositionX, targetPositionY) + new Vector2(1, 1) });
    }

    /// <summary>
    /// Walks, in integers only, the grid cells crossed between the watcher square and the target
    /// point. ofs = dx - dy chooses each step: positive steps x and subtracts dy, negative steps y
    /// and adds dx, zero steps both and flags the next point as crossing a vertex. For a watcher at
    /// (0,0) and target (4,2), ofs starts at 2 and the points visited are (1,1), (2,1), (3,2) with
    /// crossVertex, then (4,2).
    /// </summary>
    private void RayTrace() {
        mustContinue = true;
        this.Hit = false;

        int x1 = this.WatcherSquare.Position.Micro_x, x2 = this.targetPositionX;
        int y1 = this.WatcherSquare.Position.Micro_y, y2 = this.targetPositionY;

        int dx = Mathf.Abs(x2 - x1), dy = Mathf.Abs(y2 - y1);
        int distance = Mathf.Max(dx / 2, dy / 2);

        if (!IsInterspace) {
            // An out-of-range pair returns with Hit false, before Penalties is replaced.
            if (LimitedRange.HasValue && distance > LimitedRange.Value) return;
            // A fresh list is made for each pair, so later traces do not change the list CheckLOS
            // keeps for its best pair.
            Penalties = new List<BonusModifier>();
            if (DistanceForPenalty.HasValue && distance > DistanceForPenalty.Value) {
                Penalties.Add(new BonusModifier { Type = BonusModifierType.RANGE, Value = -2, BaseValue = -2, Count = 1 });
            }
        }

        // Wall tests restart for each trace; otherwise a building cached from an earlier pair
        // would be skipped.
        this.LastCheckedBuilding = null;

        roomsCrossed = 0;
        // Each axis starts one cell ahead when the coordinate increases, and at the watcher's own
        // coordinate when it decreases or stays the same.
        int ofs = dx - dy, 
            ix = x2 > x1 ? 1 : -1, 
            iy = y2 > y1 ? 1 : -1, 
            x = x1 + (x2 > x1 ? 1: 0), 
            y = y1 + (y2 > y1? 1: 0);
        bool crossVertex = false;
        // dx + dy bounds the number of steps. A diagonal step consumes two of them, hence the
        // extra decrement below.
        for (int i = dx + dy; i > 0 && this.mustContinue ; i--) {
            Visit(x, y, crossVertex);
            crossVertex = false;
            if (ofs > 0) {
                x += ix;
                ofs -= dy;
            } else if (ofs < 0) {
                y += iy;
                ofs += dx;
            } else {
                crossVertex = true;
                x += ix;
                ofs -= dy;
                y += iy;
                ofs += dx;
                --i;
            }
        }
    }
    #endregion
}
