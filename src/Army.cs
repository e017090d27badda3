/*
 * Models one side's army inside a game state. It keeps the XML-parsed orders, deployment data and
 * berserk chances, and from them derives deployment squares, recruitment costs, the units to
 * activate and the points and gold earned. Recruitment tiles, options and units are found among
 * the army's XML children and stored in lists that are reused only while IsCachingEnabled is true;
 * OnCache clears those lists. Most scoring properties read the enclosing GameState found as an
 * ancestor, so the army must sit under a GameState before they are used. TotalWinPoints also reads
 * the opposing army through GameState.Armies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


[IsUpdatedViaParse]
public class Army : XmlGameEntity
    {

    #region Properties
    /// <summary>
    /// Child element tags for an army. The single static set is shared by every Army instance and
    /// returned by XmlChildTags, so changing it affects all armies.
    /// </summary>
    static HashSet<string> xmlChildTags = new HashSet<string>( new string[] {
        "RECRUITMENT_TILE", "RECRUITMENT_SLOT", "RECRUITMENT_OPTION", "UNIT",
        "UNITSIDE", "UNITWEAPON" } );

    public override HashSet<string> XmlChildTags
        {
        get
            {
            return xmlChildTags;
            }
        }


    public override string XmlTag
        {
        get
            {
            return "ARMY";
            }
        }


    [XmlGameProperty]
    public PlayerSide PlayerSide
        {
        set;
        get;
        }

    [XmlGameProperty]
    public bool HasPurchased
        {
        set;
        get;
        }

    [XmlGameProperty]
    public int Points
        {
        set;
        get;
        }

    [XmlGameProperty]
    public Unit[] SpecialOrders
        {
        set;
        get;
        }

    [XmlGameProperty]
    public Unit[] BluffOrders
        {
        set;
        get;
        }

    [XmlGameProperty]
    public Unit[] Orders
        {
        set;
        get;
        }

    [XmlGameProperty]
    public MapPoint[] DeploymentAreas
        {
        set;
        get;
        }

    [XmlGameProperty]
    public Direction45 Direction
        {
        set;
        get;
        }

    [XmlGameProperty]
    public int PointsGroup
        {
        set;
        get;
        }

    [XmlGameProperty]
    public int[] BerserkChances
        {
        set;
        get;
        }

    [XmlGameProperty]
    public Unit BerserkTarget
        {
        set;
        get;
        }

    [XmlGameProperty]
    public int[] RequiredPacks
        {
        set;
        get;
        }


    /// <summary>
    /// Filled by DeploymentSquares on every computation, and returned again only while
    /// IsCachingEnabled is true.
    /// </summary>
    MapSquare[] deploymentSquaresCache;

    /// <summary>
    /// Lists of XML children that are reused while caching is enabled. OnCache sets them back to
    /// null, so the next read calls FindAll again.
    /// </summary>
    List<RecruitmentTile> recruitmentTilesCache;
    List<RecruitmentOption> recruitmentOptionsCache;
    List<Unit> unitsCache;


    /// <summary>
    /// An army counts as berserk once BerserkTarget is set. Setting the target back to null ends
    /// the state.
    /// </summary>
    public bool HasGoneBerserk
        {
        get
            {
            return BerserkTarget != null;
            }
        }

    /// <summary>
    /// Chance for the current turn, read from BerserkChances at index GameState.TurnCount. With
    /// BerserkChances {10, 20}, turn 1 gives 20 and turn 2 gives 0 because the index is past the
    /// end. The result is also 0 when no chances are set or the army is already berserk.
    /// </summary>
    public int CurrentBerserkChance
        {
        get
            {
            if ( HasGoneBerserk 
                || BerserkChances == null 
                || GameState.TurnCount >= BerserkChances.Length )
                {
                return 0;
                }
            else
                {
                return BerserkChances[GameState.TurnCount];
                }
            }
        }

    /// <summary>
    /// Map-wide deploy rows take precedence over DeploymentAreas, and with neither the result is
    /// null. Each computed array is stored in deploymentSquaresCache.
    /// </summary>
    public MapSquare[] DeploymentSquares
        {
        get
            {
            if ( IsCachingEnabled && deploymentSquaresCache != null )
                {
                return deploymentSquaresCache;
                }

            GameState gameState = GameState;

            if ( gameState.Map.DeployRows != null )
                {
                // Direction value 0 deploys along the high-Y edge: with Height 10 and
                // DeployRows[1] = 3, rows 7, 8 and 9 are chosen. Any other direction takes the
                // rows with Y below DeployRows[0].
                if ( Direction.DirectionValue == 0 )
                    {
                    return deploymentSquaresCache = (from x in gameState.Squares
                            where x.Y >= gameState.Map.Height - gameState.Map.DeployRows[1]
                            select x)
                        .ToArray();
                    }
                else
                    {
                    return deploymentSquaresCache = (from x in gameState.Squares
                            where x.Y < gameState.Map.DeployRows[0]
                            select x)
                        .ToArray();
                    }
                }
            if ( DeploymentAreas != null )
                {
                // Each listed point is turned into its map square, keeping the order of
                // DeploymentAreas.
                return deploymentSquaresCache = (from x in DeploymentAreas
                        select gameState.GetMapSquareAt(x))
                    .ToArray();
                }

            return null;
            }
        }

    /// <summary>
    /// Points this army would give away if all its units were killed. Every unit counts, whether
    /// alive or not. Heroes use entry 3 of PointsForKills, and other units use the entry at their
    /// UnitType value.
    /// </summary>
    public int KillableWinPoints
        {
        get
            {
            int total = 0;

            foreach ( Unit unit in Units )
                {
                int index = ( unit.IsHero ? 3 : (int)unit.UnitType );
                total += CampaignManager.PointsForKills[ index ];
                }

            return total;
            }
        }

    public int KilledUnits
        {
        get
            {
            int total = 0;
            foreach ( int killedUnits in KilledUnitsForType )
                {
                total += killedUnits;
                }
            return total;
            }
        }

    /// <summary>
    /// Kill counts summed over all units into four slots, one for each of the first four entries of
    /// a unit's Kills array. A new array is built on every read.
    /// </summary>
    public int[] KilledUnitsForType
        {
        get
            {
            int[] killedUnits = new int[ 4 ];
            foreach ( Unit unit in Units )
                {
                for ( int i = 0 ; i < 4 ; ++i )
                    {
                    killedUnits[ i ] += unit.Kills[ i ];
                    }
                }
            return killedUnits;
            }
        }

    /// <summary>
    /// Each of the four kill counts is weighted by the matching PointsForKills entry.
    /// KilledUnitsForType is rebuilt and walks every unit on each of the four reads.
    /// </summary>
    public int KillWinPoints
        {
        get
            {
            int points = 0;
            for ( int i = 0; i < 4; i++)
                points += KilledUnitsForType[i] * CampaignManager.PointsForKills[i] ;

            return points;
            }
        }

    /// <summary>
    /// Same weighting as KillWinPoints, but using GoldForKills, so a kill can be worth different
    /// amounts of gold and points.
    /// </summary>
    public int KillGoldEarned
        {
        get
            {
            int points = 0;
            for ( int i = 0 ; i < 4 ; ++i )
                {
                points += KilledUnitsForType[ i ] *
                    CampaignManager.GoldForKills[ i ];
                }

            return points;
            }
        }

    /// <summary>
    /// Only the winning side earns GoldForVictory. While Winner is null, both armies get 0.
    /// </summary>
    public int MainObjectiveGoldEarned
        {
        get
            {
            if ( GameState.Winner != null && GameState.Winner.Value
                == PlayerSide )
                {
                return GameState.GoldForVictory;
                }
            return 0;
            }
        }

    /// <summary>
    /// Adds the Quantity of every GOLD consequence whose condition is reached and belongs to this
    /// side. The side is taken from the condition, while ReachedSideObjectives checks the
    /// consequence's side.
    /// </summary>
    public int SideObjectiveGoldEarned
        {
        get
            {
            int goldReached = 0;

            foreach ( Consequence gold in GameState.ConditionSet.FindAll<Consequence>(
                delegate ( Consequence x )
                    {
                    return x.Action == ConsequenceAction.GOLD
                    && x.Condition.IsReached 
                    && x.Condition.PlayerSide == PlayerSide;
                    }) )
                {
                goldReached += gold.Quantity;
                }

            return goldReached;
            }
        }

    public int TotalGoldEarned
        {
        get
            {
            return MainObjectiveGoldEarned + SideObjectiveGoldEarned
                + KillGoldEarned ;
            }
        }

    /// <summary>
    /// Each reached side objective is worth the scenario's PointsForSideObjective. When the
    /// scenario leaves that value null, CampaignManager's value is used.
    /// </summary>
    public int SideObjectiveWinPoints
        {
        get
            {
            return ReachedSideObjectives.Count() 
                * ( GameState.PointsForSideObjective ?? CampaignManager.PointsForSideObjective );
            }
        }

    public int MainObjectiveWinPoints
        {
        get
            {
            if ( GameState.Winner != null && GameState.Winner.Value
                == PlayerSide )
                {
                return CampaignManager.PointsForVictory;
                }
            return 0;
            }
        }

    /// <summary>
    /// The enemy's kill points are halved with integer division before subtracting, so an enemy
    /// with 7 kill points costs 3. The total can go below zero.
    /// </summary>
    public int TotalWinPoints
        {
        get
            {
            return MainObjectiveWinPoints + SideObjectiveWinPoints
                + KillWinPoints - EnemyArmy.KillWinPoints / 2;
            }
        }

    /// <summary>
    /// Sum of the costs of all recruitment tiles and options. A null list adds nothing.
    /// </summary>
    public int UsedPoints
        {
        get
            {
            int total = 0;

            if ( RecruitmentTiles != null )
                {
                foreach ( RecruitmentTile tile in RecruitmentTiles )
                    {
                    total += tile.Cost;
                    }
                }
            if ( RecruitmentOptions != null )
                {
                foreach ( RecruitmentOption option in RecruitmentOptions )
                    {
                    total += option.Cost;
                    }
                }
            return total;
            }
        }

    /// <summary>
    /// Nothing clamps this value, so spending more than Points gives a negative result.
    /// </summary>
    public int AvailablePoints
        {
        get
            {
            return Points - UsedPoints;
            }
        }

    /// <summary>
    /// A condition counts when it is reached and any of its consequences is a SIDE_OBJECTIVE for
    /// this side. The query is lazy and runs against the condition set again each time it is
    /// enumerated.
    /// </summary>
    public IEnumerable<Condition> ReachedSideObjectives
        {
        get
            {
            return GameState.ConditionSet.Conditions
                .Where( x => x.IsReached
                    && x.Consequences.Any( y => y.Action 
                        == ConsequenceAction.SIDE_OBJECTIVE 
                        && y.PlayerSide == PlayerSide ) );
            }
        }

    /// <summary>
    /// Armies is indexed by the numeric value of the opposing side.
    /// </summary>
    public Army EnemyArmy
        {
        get
            {
            return GameState.Armies[ (int)PlayerSide.Enemy() ];
            }
        }

    /// <summary>
    /// Looked up through the entity tree on every access rather than stored.
    /// </summary>
    public GameState GameState
        {
        get
            {
            return FindAncestor<GameState>();
            }
        }

    /// <summary>
    /// All three lists follow the same pattern. The stored list is returned only when caching is on
    /// and the list has been filled; otherwise FindAll runs again and its result replaces the
    /// stored list.
    /// </summary>
    public List<RecruitmentTile> RecruitmentTiles
        {
        get
            {
            return IsCachingEnabled && recruitmentTilesCache != null ? recruitmentTilesCache : recruitmentTilesCache = FindAll<RecruitmentTile>();
            }
        }

    public List<RecruitmentOption> RecruitmentOptions
        {
        get
            {
            return IsCachingEnabled && recruitmentOptionsCache != null ? recruitmentOptionsCache : recruitmentOptionsCache = FindAll<RecruitmentOption>();
            }
        }

    public List<Unit> Units
        {
        get
            {
            return IsCachingEnabled && unitsCache != null ? unitsCache : unitsCache = FindAll<Unit>();
            }
        }
    #endregion
    #region Methods

    /// <summary>
    /// Builds a flat list in which an entity appears once for each order it grants, so callers can
    /// count or index orders. The flags choose which kinds are included. For example, with orders
    /// and personalOrders set, a living unit whose current side has 2 order stars and 1 personal
    /// order star appears three times.
    /// </summary>
    public List<XmlGameEntity> GetOrders( bool orders = false, 
        bool personalOrders = false, bool specialOrders = false, 
        bool bluffOrders = false, bool countDestroyedUnits = false,
        bool countDeadUnits = false )
        {
        List<XmlGameEntity> ordersOut = new List<XmlGameEntity>();

        // Tiles and options are scanned only when a recruitment-based kind is requested.
        if ( orders || specialOrders || bluffOrders )
            {
            foreach ( RecruitmentTile tile in RecruitmentTiles )
                {
                for ( int i = 0 ; orders && i < tile.OrderStars ; ++i )
                    {
                    ordersOut.Add( tile );
                    }
                }

            foreach ( RecruitmentOption option in RecruitmentOptions )
                {
                // The slot is added once per option, not once per star, so a slot shared by two
                // options appears twice.
                if ( orders && option.RecruitmentSlot.OrderStars > 0 )
                    {
                    ordersOut.Add( option.RecruitmentSlot );
                    }

                // An option can be added up to three times when it is flagged as order, special
                // and bluff and all three kinds are requested.
                if ( orders && option.Order )
                    {
                    ordersOut.Add( option );
                    }

                if ( specialOrders && option.SpecialOrder )
                    {
                    ordersOut.Add( option );
                    }

                if ( bluffOrders && option.BluffOrder )
                    {
                    ordersOut.Add( option );
                    }
                }
            }

        foreach ( Unit unit in Units )
            {
            // Dead and destroyed units are left out unless the matching count flag is set. The two
            // checks are independent of each other.
            if ( !countDeadUnits && unit.IsDead )
                {
                continue;
                }

            if ( !countDestroyedUnits && unit.IsDestroyed )
                {
                continue;
                }

            for ( int i = 0 ; orders && i < unit.CurrentSide.OrderStars
                ; ++i )
                {
                ordersOut.Add( unit );
                }
            for ( int i = 0 ; personalOrders && i
                < unit.CurrentSide.PersonalOrderStars ; ++i )
                {
                ordersOut.Add( unit );
                }
            }

        return ordersOut;
        }


    /// <summary>
    /// The unit holding the order at position ActivationCount in this side's OrderAction. The
    /// result is null outside this side's activation phase, once every order has been used, or when
    /// that order's unit is missing or destroyed.
    /// </summary>
    public Unit UnitWithCurrentOrder
        {
        get
            {
            GameState gameState = FindAncestor<GameState>();
            OrderAction orderAction = new OrderAction( gameState,
                PlayerSide );

            if ( gameState.Phase != Phase.ACTIVATION
                || gameState.TurnSide != PlayerSide
                || gameState.ActivationCount
                >= orderAction.Orders.Length )
                {
                return null;
                }

            Unit unitWithOrder = orderAction.Orders[ gameState.ActivationCount ];
            return unitWithOrder == null || unitWithOrder.IsDestroyed ? null
                : unitWithOrder;
            }
        }


    /// <summary>
    /// Never returns null. Outside this side's activation phase, an empty list is returned.
    /// </summary>
    public List<Unit> AutonomousUnitsToActivate
        {
        get
            {
            GameState gameState = FindAncestor<GameState>();
            if ( gameState.TurnSide == PlayerSide && gameState.Phase
                == Phase.ACTIVATION )
                {
                return ( from x in Units
                        where x != null && x.CurrentSide.Autonomous
                        && !x.IsActivated && !x.IsDestroyed
                        select x )
                    .ToList();
                }
            return new List<Unit>();
            }
        }

    /// <summary>
    /// In this side's activation phase, the ordered unit comes first (if there is one), followed by
    /// the autonomous units. In the supply phase, the list holds destroyed units that have not
    /// activated and are not NPCs. Any other phase or side gives an empty list.
    /// </summary>
    public List<Unit> UnitsToActivate
        {
        get
            {
            List<Unit> units = new List<Unit>();

            GameState gameState = FindAncestor<GameState>();

            if ( gameState.TurnSide == PlayerSide )
                {
                if ( gameState.Phase == Phase.ACTIVATION )
                    {
                    OrderAction orderAction = new OrderAction( gameState,
                        PlayerSide );

                    if ( gameState.ActivationCount <
                        orderAction.Orders.Length )
                        {
                        Unit unitWithOrder = orderAction.Orders[
                            gameState.ActivationCount ];

                        if ( unitWithOrder != null
                            && !unitWithOrder.IsDestroyed )
                            {
                            units.Add( unitWithOrder );
                            }
                        }

                    units.AddRange( AutonomousUnitsToActivate );
                    }
                else if ( gameState.Phase == Phase.SUPPLY )
                    {
                    units = ( from x in Units
                            where x != null && x.IsDestroyed
                            && !x.IsActivated && !x.IsNpc
                            select x )
                        .ToList();
                    }
                }

            return units;
            }
        }

    /// <summary>
    /// The order arrays are set to empty arrays rather than null, so code that reads their Length
    /// keeps working after a reset.
    /// </summary>
    public void ResetOrders()
        {
        foreach ( Unit unit in Units )
            {
            unit.Reset();
            }

        BluffOrders = new Unit[0];
        SpecialOrders = new Unit[0];
        Orders = new Unit[0];
        }

    /// <summary>
    /// Places every deployable unit that has no square yet, going through unit type values 2, 1 and
    /// 0 in that order. Each unit takes the first square in DeploymentSquares where CanBePlacedIn
    /// accepts it facing the army's direction. If no square accepts the unit, it stays unplaced.
    /// </summary>
    public void DumbDeploy()
        {
        DeploymentAction deploymentAction = new DeploymentAction( this );
        for ( int i = 2 ; i >= 0 ; i-- )
            {
            foreach ( Unit unit in deploymentAction.DeployableUnits )
                {
                if ( (int) unit.UnitType == i )
                    {
                    // Units that already have a square are marked as deployed by design and left
                    // where they are.
                    unit.IsDeployedByDesign = unit.Square != null;
                    if ( !unit.IsDeployedByDesign )
                        {
                        UnityEngine.Debug.Log( "Dumb Deploying " + unit.Name );
                        foreach ( MapSquare deploySquare in DeploymentSquares )
                            {
                            if ( unit.CanBePlacedIn( deploySquare, Direction ) )

                                {
                                unit.Square = deploySquare;
                                // The unit gets its own Direction45, built from the army's
                                // direction value.
                                unit.Direction = new Direction45(
                                    Direction.DirectionValue );
                                break;
                                }
                            }
                        }
                    }
                }
            }
        }
    #endregion
    #region Overrides

    /// <summary>
    /// Clears the recruitment tile, option and unit lists so they are rebuilt from the children on
    /// the next read.
    /// </summary>
    protected override void OnCache()
        {
        base.OnCache();

        recruitmentTilesCache = null;
        recruitmentOptionsCache = null;
        unitsCache = null;
        }
    #endregion
    }
