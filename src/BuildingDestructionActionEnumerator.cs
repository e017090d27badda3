/*
 * Finds the buildings a shooter can hit with one weapon and builds a BuildingDestructionAction for
 * each. CanShoot decides eligibility once and caches it for the enumerator's lifetime. Each
 * building's room squares are tested for LOS, and the first square that passes yields the action,
 * so there is at most one per building. Returning false from the callback stops the scan.
 */
using System;
using System.Linq;

/// <summary>
/// Enumerates building destruction actions for a weapon and a shooter
/// </summary>
public class BuildingDestructionActionEnumerator : ActionEnumerator<BuildingDestructionAction>
{
    #region Properties

    private UnitWeapon Weapon { get; set; }
    public Unit Shooter { get; set; }
    
    #endregion

    #region Constructors
    
    public BuildingDestructionActionEnumerator(UnitWeapon weapon, Unit shooter)
        : base(weapon.Unit)
    {
        Weapon = weapon;
        Shooter = shooter;
    }
    
    #endregion

    #region Set Actions

    public override void EnumerateActions(ActionEnumerator<BuildingDestructionAction>.FoundActionDelegate onFoundAction, bool checkContext = true)
    {
        // Area weapons, or a tutorial step other than a shooting action, yield nothing; the map is
        // cached before any LOS check.
        if (Shooter == null || Weapon.IsAreaWeapon)
            return;

        var tutorialItem = Shooter.GameState.CurrentTutorialItem;
        if (tutorialItem != null && tutorialItem.Type != TutorialItemType.SHOOTINGACTION)
            return;

        if (!Shooter.GameState.IsMapCached)
            Shooter.GameState.CacheMap();
        
        if (!CanShoot(checkContext))
            return;

        var stopped = false;
        foreach (var building in Shooter.GameState.Buildings)
        {
            // The wrapper records the caller's false so the building loop ends as well.
            GetShootingActionForTarget(building, (action) => { if (onFoundAction(action)) return true; stopped = true; return false; });
            if (stopped)
                break;
        }
    }

    /// <summary>
    /// Get actions for a single target building
    /// </summary>
    /// <param name="building"></param>
    /// <param name="checkContext"></param>
    /// <returns></returns>
    public BuildingDestructionAction GetShootingActionForTarget(MapBuilding building, bool checkContext = true)
    {
        BuildingDestructionAction buildingDestructionAction = null;
        // Stops after the first action, returning it, or null when no room square is visible.
        GetShootingActionForTarget(building, (action) => { buildingDestructionAction = action; return false; }, checkContext);
        return buildingDestructionAction;
    }

    /// <summary>
    /// Set actions for a single target building
    /// </summary>
    /// <param name="building"></param>
    /// <param name="onFoundAction"></param>
    /// <param name="checkContext"></param>
    public void GetShootingActionForTarget(MapBuilding building, ActionEnumerator<BuildingDestructionAction>.FoundActionDelegate onFoundAction, bool checkContext = true)
    {
        if (!CanShoot(checkContext))
            return;

        if (building == null || building.IsWreck)
            return;

        foreach (var square in building.Squares)
        {
          if (square.TerrainType == MapTerrainType.ROOM) {
            // DistanceForPenalty is 7 unless the weapon has Hawkeye, a Howitzer or IndirectFire,
            // where it is null. A square counts if LOS is clear or the blocking building is the
            // target itself.
            var losChecker = new LOSChecker() {
              Watcher = Shooter,
              TargetSquare = square,
              LimitedRange = Weapon.LimitedRange,
              DistanceForPenalty = Weapon.Hawkeye || Weapon.Howitzer != null || Weapon.IndirectFire != null ? (int?)null : 7
            };

            // Check LOS
            if (losChecker.CheckLOS() || losChecker.BuildingHit == building) {
              // Shooter is set before Weapon, so the full calculation runs on the Target
              // assignment.
              var action = new BuildingDestructionAction() {
                Shooter = Shooter,
                Weapon = Weapon,
                ShooterSquare = losChecker.WatcherSquare,
                Target = building,
                TargetSquare = losChecker.TargetSquare,
                TargetSquarePosition = losChecker.TargetSquare.Position
              };
              if (!onFoundAction(action))
                return;
              break;
            }

          }
        }
    }

    #endregion

    /// <summary>
    /// The first result is kept, so later calls return it whatever checkContext they pass.
    /// </summary>
    private bool? canShoot = null;
    public bool CanShoot(bool checkContext = true)
    {
        if (canShoot.HasValue)
            return canShoot.Value;
        if (Shooter == null || Weapon.Destruction == 0 || (Weapon.IsPrimary && Shooter.DamageMarkers != null && Shooter.DamageMarkers[(int)DamageMarker.PRIMARY_WEAPON] > 0))
        {
            canShoot = false;
            return canShoot.Value;
        }
        if (!checkContext)
        {
            canShoot = true;
            return canShoot.Value;
        }
        // Consumable weapons need a shooter that has not fired; with a crew damage marker, any
        // other usable weapon that has fired (compared by Id) blocks this one; a moved shooter
        // needs fire-on-move for this weapon.
        canShoot = !Shooter.HasFiredWithConsumables &&
            (!Weapon.IsConsumable || (!Shooter.HasFired && !Shooter.HasFiredOnTheMove)) &&
            !Shooter.IsActivated &&
            !Weapon.HasFired &&
            !(
              Shooter.DamageMarkers != null && Shooter.GetDamageMarker(DamageMarker.CREW) > 0 &&
              Shooter.UsableWeapons.Any(x => x.HasFired && (x.Id != Weapon.Id || (x.Id == null) != (Weapon.Id == null)))
            ) &&
            (Weapon.GetFireOnMoveBy(Shooter) != null || !Shooter.HasMoved) &&
            !Shooter.HasAssaulted;
        return canShoot.Value;
    }
}
