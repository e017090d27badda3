using System;
using System.Linq;

/// <summary>
/// The base unit is the weapon's owner. The shooter is passed in separately.
/// </summary>
public class WreckDestructionActionEnumerator : ActionEnumerator<WreckDestructionAction>
{
    //------------------------------------
    //constructors

    #region ANNOTATION

    public WreckDestructionActionEnumerator(UnitWeapon weapon, Unit shooter) : base(weapon.Unit)
    {
        this.Weapon = weapon;
        this.Shooter = shooter;
    }
    #endregion
    //------------------------------------
    //properties

    /// <summary>
    /// Gets or sets the weapon used for shooting when enumerating the validity of all shooting actions.
    /// </summary>
    private UnitWeapon Weapon { get; set; }

    /// <summary>
    /// Gets or sets the unit that is supposed to fire the chosen weapon.
    /// </summary>
    public Unit Shooter { get; set; }

    //------------------------------------
    //methods

    #region ANNOTATION

    //---------------------
    //implemented methods

    /// <summary>
    /// Finds all actions that the unit would want to do with respect to the weapon loaded from its recruitment option.
    /// </summary>
    /// <param name="onFoundAction">This method is called when an action is found.</param>
    public override void EnumerateActions(FoundActionDelegate onFoundAction, bool checkContext = true)
    {
        // Area weapons never produce wreck shots.
        if (Shooter == null || Weapon.IsAreaWeapon) return;

        TutorialItem tutorialItem = this.Shooter.GameState.CurrentTutorialItem;
        if (tutorialItem != null && tutorialItem.Type != TutorialItemType.MOVEMENTACTION) return;

        if (!this.Shooter.GameState.IsMapCached) this.Shooter.GameState.CacheMap();

        // The shooter check runs once here and is cached, so the repeat inside the per-target call
        // costs nothing.
        if (!this.CanShoot(checkContext)) return;

        // Every unit is tried, and the per-target checks filter for wrecks.
        bool stopRequested = false;
        foreach (Unit wreck in Shooter.GameState.Units)
        {
            GetShootingActionForTarget(wreck, (WreckDestructionAction foundAction) => { stopRequested = !onFoundAction(foundAction); return !stopRequested; });
            if (stopRequested) break;
        }
    }

    /// <summary>
    /// Gets the shooting action if there is a wreck in LOS. Returns null if there isn't.
    /// </summary>
    public WreckDestructionAction GetShootingActionForTarget(Unit wreck, bool checkContext = true)
    {
        WreckDestructionAction action = null;
        // Returning false keeps only the first action found. A target gives at most one action.
        GetShootingActionForTarget(wreck, (WreckDestructionAction resultAction) => { action = resultAction; return false; }, checkContext);
        return action;
    }

    /// <summary>
    /// Calls back with the shooting action if there is a wreck in LOS.
    /// </summary>
    public void GetShootingActionForTarget(Unit wreck, FoundActionDelegate onFoundAction, bool checkContext = true)
    {
        //check shooter stuff
        if (!this.CanShoot(checkContext)) return;

        //check wreck stuff
        if (
            wreck == null
            || !wreck.IsOnBoard
            || wreck.CurrentSide == null
            || !wreck.CurrentSide.IsWreck
            || wreck.IsFrozen
            || Weapon.AttackValues[(int)wreck.UnitType] == null) return;

        //check LOS
        LOSChecker checker = new LOSChecker()
        {
            Watcher = Shooter,
            Target = wreck,
            LimitedRange = Weapon.LimitedRange,
            DistanceForPenalty = Weapon.Hawkeye || Weapon.Howitzer != null || Weapon.IndirectFire != null ? (int?)null : 7,
        };

        //check if sucessful
        if (checker.CheckLOS())
        {
            // Target is assigned after Shooter and Weapon so that its setter can compute the
            // consequences.
            WreckDestructionAction action = new WreckDestructionAction()
            {
                Shooter = Shooter,
                Weapon = Weapon,
                ShooterSquare = checker.WatcherSquare,
                Target = checker.Target,
                TargetSquare = checker.TargetSquare,
            };

            if (!onFoundAction(action))
            {
                return;
            }
        }
    }
    #endregion

    /// <summary>
    /// The result is computed on the first call and reused for the life of this enumerator.
    /// </summary>
    private bool? canShoot = null;

    /// <summary>
    /// <para>Determines if the unit can shoot the selected weapon. Checks for:</para>
    /// <para>  Ability to move</para>
    /// <para>  Ability to fire weapon</para>
    /// <para>  Ability to fire at all</para>
    /// </summary>
    public bool CanShoot(bool checkContext = true)
    {
        if (canShoot != null) return canShoot.Value;

        // A weapon with zero destruction dice, or a primary weapon with GUN damage, can never
        // shoot.
        if (Shooter == null || Weapon.Destruction == 0 || (Weapon.IsPrimary && Shooter.DamageMarkers != null && Shooter.DamageMarkers[(int)DamageMarker.PRIMARY_WEAPON] > 0)) { canShoot = false; return canShoot.Value; }
        if (!checkContext) { canShoot = true; return canShoot.Value; }
        else
        {
            // Shooting is blocked by any of these: consumables already fired, a consumable weapon
            // after any fire, activation or this weapon having fired, CREW damage with another
            // weapon fired, moving without fire-on-move, or having assaulted.
            canShoot = !(
                (Shooter.HasFiredWithConsumables)
                || (Weapon.IsConsumable && (Shooter.HasFired || Shooter.HasFiredOnTheMove))
                || (Shooter.IsActivated || Weapon.HasFired)
                || (Shooter.DamageMarkers != null && Shooter.GetDamageMarker(DamageMarker.CREW) > 0 && Shooter.UsableWeapons.Any(x => x.HasFired && x.Id != Weapon.Id))
                || (Weapon.GetFireOnMoveBy(Shooter) == null && Shooter.HasMoved)
                || Shooter.HasAssaulted);

            return canShoot.Value;
        } 
    }
}
