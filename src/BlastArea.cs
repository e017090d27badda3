/*
 * Works out the squares hit by an area shot, then turns the units found in them into separate
 * ShootingAction objects. Without a building the area is the 2x2 block ending at Center; with a
 * building it is every room square of that building. AreaShootingAction must be set before
 * Squares, IsOffScreen or ShootingActions are read. The shooting list is computed once and kept.
 */
using System.Collections.Generic;

public class BlastArea
    {
    #region Properties
    /// <summary>
    /// Corner with the lowest coordinates of the block, one step below Center on both axes.
    /// </summary>
    public MapPoint LeftCorner
        {
        get
            {
            return Center + new MapPoint( -1, -1 );
            }
        }


    public MapPoint Center
        {
        get;
        set;
        }

    public AreaShootingAction AreaShootingAction
        {
        get;
        set;
        }

    /// <summary>
    /// Without a building, takes the squares at offsets -1 and 0 on both axes from Center, skipping
    /// squares off the map or of ROOM terrain. Center (5,5) covers (4,4), (5,4), (4,5) and (5,5).
    /// With a building, the result is all of that building's ROOM squares.
    /// </summary>
    public List<MapSquare> Squares
        {
        get
            {
            if ( AreaShootingAction.Building == null )
                {
                List<MapSquare> squares = new List<MapSquare>( 4 );
                if ( AreaShootingAction.GameState == null )
                    {
                    return squares;
                    }
                for ( int y = -1 ; y <= 0 ; ++y )
                    {
                    for ( int x = -1 ; x <= 0 ; ++x )
                        {
                        MapSquare square = AreaShootingAction.GameState.GetMapSquareAt(
                            Center + new MapPoint( x, y ) );
                        if ( square != null && square.TerrainType
                            != MapTerrainType.ROOM )
                            {
                            squares.Add( square );
                            }
                        }
                    }
                return squares;
                }

            return AreaShootingAction.Building.FindAll<MapSquare>(
                delegate ( MapSquare x )
                    {
                    return x.TerrainType == MapTerrainType.ROOM;
                    } );
            }
        }

    public bool IsOffScreen
        {
        get
            {
            // Micro coordinates are compared with twice the map's width and height. A value equal
            // to that bound still counts as on screen.
            return Center.Micro_x < 0 || Center.Micro_y < 0
                || Center.Micro_x > AreaShootingAction.GameState.Map.Width * 2
                || Center.Micro_y > AreaShootingAction.GameState.Map.Height
                * 2;
            }
        }

    List<ShootingAction> shootingActions;
    /// <summary>
    /// Built on the first read and reused until the setter replaces it. A weapon with
    /// IgnoreDamageRoll yields an empty list, and that empty list is kept.
    /// </summary>
    public List<ShootingAction> ShootingActions
        {
        get
            {
            if ( shootingActions == null )
                {
                shootingActions = new List<ShootingAction>();
                if ( AreaShootingAction.Weapon.IgnoreDamageRoll )
                    {
                    return shootingActions;
                    }
                HashSet<MapPoint> points = new HashSet<MapPoint>();
                ShootingAction BlastSquareCenterShootingAction = null;
                foreach ( MapSquare square in Squares )
                    {
                    Unit unit = AreaShootingAction.GameState.GetUnitAt( square.Position );
                    // A unit is skipped if it is destroyed, if the weapon has no attack value for
                    // its type, or if it is in ambush. Its front position is recorded, so a unit
                    // covering several blast squares is shot only once.
                    if ( unit != null && !unit.IsDestroyed
                        && AreaShootingAction.Weapon.AttackValues[(int)unit.UnitType].HasValue 
                        && unit.CurrentSide.Ambush != true
                        && !points.Contains( unit.Front.Position ) )
                        {
                        points.Add( unit.Front.Position );
                        // When the shooter is caught in its own blast, its action is held back and
                        // appended after every other target.
                        if ( unit != AreaShootingAction.Subject )
                            {
                            shootingActions.Add( new ShootingAction(){Shooter = AreaShootingAction.Subject, Weapon = AreaShootingAction.Weapon, ShotSide = 1, ShooterSquare = AreaShootingAction.ShooterSquare, Target = unit,
                                    TargetSquare = square, LOSPenalties = new List<BonusModifier>()} );
                            }
                        else
                            {
                            BlastSquareCenterShootingAction = new ShootingAction(){Shooter = AreaShootingAction.Subject, Weapon = AreaShootingAction.Weapon, ShotSide = 1, ShooterSquare = AreaShootingAction.ShooterSquare, Target = unit, 
                                    TargetSquare = square, LOSPenalties = new List<BonusModifier>()} ;
                            }
                        }
                    }
                if ( BlastSquareCenterShootingAction != null )
                    {
                    shootingActions.Add( BlastSquareCenterShootingAction );
                    }
                }
            return shootingActions;
            }
        set
            {
            shootingActions = value;
            }
        }
    #endregion
    }
