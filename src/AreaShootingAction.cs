/*
 * Models a shot from an area weapon at a map interspace. It builds a blast area centered on that
 * point and, when the weapon scatters, four alternative areas offset by the weapon's dispersal. A
 * DISPERSAL dice roll picks which area is hit. Doing the action runs every shooting action inside
 * that area as a child, spreads smoke for smoke weapons, spends a recruitment use or marks the
 * weapon fired, and sets the shooter's fire flags. Setting Interspace, Weapon, IsDirectShot or
 * Building rebuilds the areas, and undo restores the flags and smoke recorded during DoAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

public class AreaShootingAction : PlayerAction {

		public AreaShootingAction() {
						 
		// Every new instance starts with a DISPERSAL dice list, which DispersalDiceRolls finds by
		// that name.
		AddChild(new DiceRollList {Name = "DISPERSAL"}, false);
		}
	
	private static HashSet<String> xmlChildTags = new HashSet<String>(new String[]
					{
						"SHOOTINGACTION",
						"DICEROLLLIST",
						"DICEROLL"
	}
	);
	
	public override HashSet<String> XmlChildTags {
		get {
			return xmlChildTags;
		}
	}

	public override String XmlTag {
		get{ return "AREASHOOTINGACTION";}
	}
	
	public override PlayerActionType ActionType {get {return PlayerActionType.AREASHOOTING;}}

			public BlastArea BlastArea {get; set;}

			public UnitSide Consequence_ShooterSide {get; private set;}

			private MapPoint interspace;
	
	[XmlGameProperty]
	public MapPoint Interspace {
		get { return interspace;}
		set { interspace = value; RecomputeBlastAreas();} 
	}

	private UnitWeapon weapon;
	[XmlGameProperty]
	public UnitWeapon Weapon {
		get {return weapon;}
		// Assigning the weapon also takes over its GameState; the weapon is dereferenced here, so
		// it must be non-null.
		set {weapon = value; GameState = weapon.GameState; RecomputeBlastAreas();}
	}

	private Boolean isDirectShot;
	
	[XmlGameProperty]
	public Boolean IsDirectShot { 
		get {return isDirectShot;} 
		set {isDirectShot = value; RecomputeBlastAreas();}
	}
	
	private MapBuilding building;
	[XmlGameProperty]
	public MapBuilding Building {
		get {return building;}
		set {building = value; RecomputeBlastAreas();}
	}
	
	public void RecomputeBlastAreas() {
		// Nothing is built until both weapon and interspace are set, so the order of assignments
		// in an object initializer does not matter here.
		if (Weapon == null || Interspace == null) return;
		BlastArea = new BlastArea {Center = Interspace, AreaShootingAction = this};
		if (DoesScatter) {
			ScatterAreas = new List<BlastArea> (4);
			for (var i = 0; i < 4; i++) {
				// The offsets use every second entry of Direction45.deltas (indices 0, 2, 4, 6)
				// scaled by Dispersal, so with Dispersal 2 each scatter center lies two steps out
				// along one of those directions.
				var center = Interspace + Weapon.Dispersal.Value * Direction45.deltas[2*i];
				ScatterAreas.Add(new BlastArea {Center = center, AreaShootingAction = this});
			}
		} else {
			ScatterAreas = null;
		}
		// The nominal area is used until a dispersal roll picks a scatter area.
		ActualBlastArea = BlastArea;
		// Consequences are recalculated only once a shooter is set, which object initializers that
		// set Shooter before Weapon already ensure.
		if (Shooter != null) RecalculateConsequences();
		
	}
	
	public List<BlastArea> ScatterAreas {get; set;}
	public BlastArea ActualBlastArea {get; set;}

	public Boolean DoesScatter { 
		get {
			// Mandatory dispersal scatters even a direct shot; otherwise only an indirect shot
			// with a positive Dispersal scatters.
			if (Weapon.IsDispersalMandatory)
				return true;
			else
				return Weapon.Dispersal.HasValue && Weapon.Dispersal.Value > 0 && !IsDirectShot;
		}
	}
	public Boolean MustRollDispersalDice { get; set; }

	[XmlGameProperty]
	public MapSquare ShooterSquare {get; set;}

		[XmlGameProperty]
	public Unit Shooter { get; set; }
	
		public DiceRollList DispersalDiceRolls {get{
			return FindFirst<DiceRollList>(x=>x.Name == "DISPERSAL", false);
	}}
	
	public void RollDispersalDice (RecruitmentOption reasonForReroll = null) {
		// Without a reroll reason an existing roll is kept, so repeated calls do not reroll.
		if (reasonForReroll == null && DispersalDiceRolls.HasLastRoll) return;
		DispersalDiceRolls.RollDice (1,reasonForReroll);
		RecalculateConsequences();
	}

			public void RecalculateConsequences () {
		
		Subject = Shooter;
		// A shooter standing on an ambush side fires from its FrontSide; otherwise its current
		// side is kept.
		Consequence_ShooterSide = Shooter != null && Shooter.CurrentSide != null && Shooter.CurrentSide.Ambush.HasValue && Shooter.CurrentSide.Ambush.Value
									? Shooter.FrontSide
									: Shooter.CurrentSide;

		// Dice are needed only for a scattering shot that has no roll yet.
		MustRollDispersalDice = DoesScatter && (DispersalDiceRolls == null || !DispersalDiceRolls.HasLastRoll);
		
		if (Interspace == null || Subject == null || Weapon == null || BlastArea == null) return;
		
		// A best die of 1 to 4 selects ScatterAreas[best-1], so 3 hits the third scatter area,
		// while 5 or more hits the aimed interspace itself.
		if (DoesScatter && DispersalDiceRolls != null && DispersalDiceRolls.HasLastRoll && DispersalDiceRolls.LastDiceRoll.Best < 5) 
			ActualBlastArea = ScatterAreas[DispersalDiceRolls.LastDiceRoll.Best-1];
		else
			ActualBlastArea = BlastArea;

		if (ActualBlastArea != null)
			Objectives = ActualBlastArea.ShootingActions.Select(x=>x.Target).ToArray();
		else
			Objectives = new Unit[0];
	}

	public override Boolean DoAction (Boolean mustRegister)
	{
		if (HasBeenDone) return false;
		
		RecalculateConsequences();

		if (MustRollDispersalDice) RollDispersalDice(null);
		
		if (DispersalDiceRolls != null)
			DispersalDiceRolls.DoAction();
		
		// The flags are recorded before any shot runs so that UndoAction can restore them.
		prevWeaponHasFired = Weapon.HasFired;
		prevShooterHasFired = Shooter.HasFired;
		prevShooterHasFiredOnTheMove = Shooter.HasFiredOnTheMove;
		prevShooterHasFiredWithConsumables = Shooter.HasFiredWithConsumables;
		prevShooterMustStop = Shooter.MustStop;

		foreach (var shootAct in ActualBlastArea.ShootingActions) {
			// The remaining shots are skipped once the shooter has been destroyed partway through
			// the area.
			if (Shooter.IsDestroyed) continue;

			// Each executed shot is attached as a SHOOTINGACTION child so it is stored with this
			// action and can be read back by LoadFromXml.
			AddChild(shootAct, false);
			shootAct.DoAction (false);
		}
		if (Weapon.Smoke.HasValue)
		{
			// The smoke values and weapons of every square in the area are recorded before
			// AddSmoke so that undo can put them back.
			prevSmokeSquares = ActualBlastArea.Squares;
			prevSmokeValues = prevSmokeSquares.Select(x => x.SmokeValues).ToList();
			prevSmokeWeapons = prevSmokeSquares.Select(x => x.SmokeWeapons).ToList();
			foreach (var square in prevSmokeSquares)
				square.AddSmoke(Weapon);
			Consequence_AreSmokesChanged = true;
		}

		// A weapon with a recruitment option spends one use and is not marked as fired.
		if (Weapon.RecruitmentOption != null)
			Weapon.RecruitmentOption.Count--;
		if (Weapon.RecruitmentOption == null)
			Weapon.HasFired = true;
		
		// doesSuffer is true when the weapon has a fire-on-move value and that value is 0 or the
		// shooter has moved; the shooter then counts as having fired on the move, and otherwise as
		// having fired and having to stop.
		var doesSuffer = Weapon.GetFireOnMoveBy(Shooter).HasValue && (Weapon.GetFireOnMoveBy(Shooter) == 0 || Shooter.HasMoved);
		
		// These |= assignments only set flags and never clear ones the shooter already had.
		Shooter.HasFired |= !doesSuffer;
		Shooter.HasFiredOnTheMove |= doesSuffer;
		Shooter.HasFiredWithConsumables |= Weapon.IsConsumable;
		Shooter.MustStop |= !doesSuffer;
		
		return base.DoAction (mustRegister);
	}

	private Boolean prevWeaponHasFired, prevShooterHasFired, prevShooterHasFiredOnTheMove, prevShooterHasFiredWithConsumables, prevShooterMustStop;
	private List<MapSquare> prevSmokeSquares;
	private List<int[]> prevSmokeValues;
	private List<UnitWeapon[]> prevSmokeWeapons;

	public override Boolean UndoAction (Boolean mustRegister)
	{
		// Dice and shots are undone first, and the flags recorded in DoAction are restored
		// afterwards.
		DispersalDiceRolls.UndoAction();
		foreach (var shootAct in ActualBlastArea.ShootingActions) {
			shootAct.UndoAction(false);
		}
		// Restored after the shots, which each put back the flags they found.
		Weapon.HasFired = prevWeaponHasFired;
		Shooter.HasFired = prevShooterHasFired;
		Shooter.HasFiredOnTheMove = prevShooterHasFiredOnTheMove;
		Shooter.HasFiredWithConsumables = prevShooterHasFiredWithConsumables;
		Shooter.MustStop = prevShooterMustStop;
		// Smoke is restored only when this action spread smoke, because otherwise prevSmokeSquares
		// stays null.
		if (prevSmokeSquares != null)
			for (var i = 0; i < prevSmokeSquares.Count; i++) {
				prevSmokeSquares[i].SmokeValues = prevSmokeValues[i];
				prevSmokeSquares[i].SmokeWeapons = prevSmokeWeapons[i];
			}
		if (Weapon.RecruitmentOption != null)
			Weapon.RecruitmentOption.Count++;
		return base.UndoAction (mustRegister);
	}

	public override void LoadFromXml (XmlNode rootNode, XmlGameEntity root, bool loadChildren, bool isEditMode)
	{
		// RemoveAll runs before loading so the loaded children take the place of the DISPERSAL
		// list added by the constructor.
		RemoveAll();
		base.LoadFromXml (rootNode, root, loadChildren, isEditMode);
		RecomputeBlastAreas();
		RecalculateConsequences();
		// The loaded shooting actions become the chosen area's shots and are then detached as
		// children; DoAction attaches them again when it runs them.
		if (ActualBlastArea != null) ActualBlastArea.ShootingActions = FindAll<ShootingAction>(null, null, false);
		foreach (var shootAct in ActualBlastArea.ShootingActions) {
			RemoveChild(shootAct, true);
		}
		// Recalculated again so that Objectives reflect the loaded shots.
		RecalculateConsequences();
	}
}
