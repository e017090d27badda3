/*
 * Models one shot by a unit's weapon at a target unit: it works out the hit chance, the dice
 * outcome and its effects, then applies them to the units or reverts them. Setting Target records
 * the target's state, and the attacker and defender modifier lists are built lazily from the
 * weapon, shooter, target and line-of-sight penalties. RecalculateConsequences turns those
 * modifiers and the latest rolls of the two named dice lists into Consequence_ values. DoAction
 * writes those values onto the target, shooter, weapon and recruitment options, and UndoAction
 * restores them from the Before values. Shooter, Weapon and LOSPenalties should be set before
 * Target and before any recalculation, because most steps read them directly or return early
 * without them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

public class ShootingAction : PlayerAction {
	/// <summary>
	/// AttackerDiceRolls and DamageMarkerDiceRolls find these two child lists by these exact names,
	/// so a name changed here would no longer be matched by those lookups.
	/// </summary>
	public ShootingAction() {
		AddChild(new DiceRollList { Name = "ATTACKER" }, registerAction: false, parentalAction: false);
		AddChild(new DiceRollList { Name = "DAMAGEMARKER" }, registerAction: false, parentalAction: false);
	}

	private static HashSet<string> xmlChildTags = new HashSet<string>(new string[] { "DICEROLLLIST", "DICEROLL" });
	public override HashSet<string> XmlChildTags { get { return xmlChildTags; } }

	public override string XmlTag { get { return "SHOOTINGACTION"; } }
	public override PlayerActionType ActionType { get { return PlayerActionType.SHOOTING; } }

	[XmlGameProperty]
	public UnitWeapon Weapon { get; set; }

	[XmlGameProperty]
	public Unit Shooter { get; set; }

	public Unit target;
	[XmlGameProperty]
	public Unit Target {
		get { return target; }
		// Setting the target records its square, side, direction, suppression and sticky-bomb
		// state as the Before values. RecalculateConsequences starts from these values and
		// UndoAction restores them.
		set {
			target = value;
			if (target != null) {
				GameState = target.GameState;

				TargetSquareBefore = target.Square;
				TargetSideBefore = target.CurrentSide;
				TargetDirectionBefore = target.Direction;
				// A target whose current side is in ambush is judged on its other side, so
				// DefenderValue and the starting Consequence_TargetSide both use that side.
				Consequence_ActualTargetSide = (Target.CurrentSide.Ambush == true) ? Target.OtherSide : Target.CurrentSide;
				TargetSuppressedCountBefore = target.SuppressedCount;
				TargetStickyBombsBefore = target.StickyBombs;
				TargetStickyBombersBefore = target.StickyBombers;
				// ShooterMustStopBefore is captured here only when Weapon and Shooter were
				// assigned before Target; DoAction captures it again from the shooter.
				if (Weapon != null && Shooter != null)
					ShooterMustStopBefore = Shooter.MustStop;
				if (DamageMarkerDiceRolls != null) {
					RecalculateConsequences();
				}
			}
		}
	}

	[XmlGameProperty]
	public MapSquare ShooterSquare { get; set; }

	[XmlGameProperty]
	public MapSquare TargetSquare { get; set; }

	[XmlGameProperty]
	public Direction45 ShooterDirectionBefore { get; set; }
	public Direction45 TargetDirectionBefore { get; set; }

	public MapSquare TargetSquareBefore { get; set; }
	public UnitSide TargetSideBefore { get; set; }
	public int TargetSuppressedCountBefore { get; set; }
	public UnitSide ShooterSideBefore { get; set; }
	public bool ShooterMustStopBefore { get; set; }
	public bool ShooterHasFiredBefore { get; set; }
	public bool ShooterHasFiredOnTheMoveBefore { get; set; }
	public bool ShooterHasFiredWithConsumablesBefore { get; set; }
	public UnitWeapon[] TargetStickyBombsBefore { get; set; }
	public Unit[] TargetStickyBombersBefore { get; set; }
	public bool Consequence_IsFrighteningShot { get; set; }

	[XmlGameProperty]
	public int ShotSide { get; set; }

	public DiceRollList AttackerDiceRolls { get { return FindFirst<DiceRollList>(x => x.Name == "ATTACKER"); } }
	/// <summary>
	/// Without a reroll reason an existing roll is kept, so a second call does not roll again. A
	/// reason forces one fresh die, and the consequences are rebuilt from it.
	/// </summary>
	public void RollDice(RecruitmentOption reasonForReroll = null) {
		if (reasonForReroll == null && AttackerDiceRolls.HasLastRoll)
			return;
		AttackerDiceRolls.RollDice(1, reasonForReroll);
		RecalculateConsequences();
	}
	public DiceRollList DamageMarkerDiceRolls { get { return FindFirst<DiceRollList>(x => x.Name == "DAMAGEMARKER"); } }
	public void RollDamageMarkerDice(RecruitmentOption reasonForReroll = null) {
		if (reasonForReroll == null && DamageMarkerDiceRolls.HasLastRoll)
			return;

		// A target side with PositiveWaves gets two damage-marker dice instead of one; the tank
		// branch of RecalculateConsequences later keeps the better die for the shooter.
		DamageMarkerDiceRolls.RollDice(TargetSideBefore.PositiveWaves ? 2 : 1, reasonForReroll);
		// Perforating weapons raise each die by one, capped at 6 and skipping dice without a
		// value: a 3 becomes 4, and a 6 stays 6.
		if (Weapon.Perforating) {
			foreach (var die in DamageMarkerDiceRolls.LastDiceRoll.Dice) {
				if (die.Value < 6 && die.Value != null)
					die.Value++;
			}
		}
		RecalculateConsequences();
	}

	private bool isSuppressiveFire { get; set; }
	[XmlGameProperty]
	public bool IsSuppressiveFire {
		get { return isSuppressiveFire; }
		// Suppressive fire doubles attack-side values through SuppressiveMultiplier, so the
		// attacker list is rebuilt whenever the flag changes.
		set {
			isSuppressiveFire = value;
			RecalculateAttackerModifiers();
		}
	}

	public bool IsArea { get { return Weapon.IsAreaWeapon; } }

	[XmlGameProperty]
	protected int[] EditableAttackerCounts {
		get {
			if (Target == null || LOSPenalties == null)
				return null;
			var editableAttackerModifiers = AttackerModifiers.FindAll(x => x.IsEditable || x.Type == BonusModifierType.FIREONTHEMOVE);
			var ret = new int[editableAttackerModifiers.Count];
			int i = 0;
			foreach (var attackerModifier in editableAttackerModifiers) {
				ret[i++] = (attackerModifier.RecruitmentOption == null && attackerModifier.Type != BonusModifierType.FIREONTHEMOVE) ? attackerModifier.Value : attackerModifier.Count;
			}
			return ret;
		}
		// The setter only stores the loaded numbers; LoadFromXml applies them after the modifier
		// list has been rebuilt.
		set {
			xml_EditableAttackerCounts = value;
		}
	}
	private int[] xml_EditableAttackerCounts;

	private BonusModifier combatBonusModifier;
	/// <summary>
	/// Reading this goes through AttackerModifiers, which builds the list first if needed; it is
	/// null while the list cannot be built.
	/// </summary>
	public BonusModifier CombatBonusModifier { get { return (AttackerModifiers != null) ? combatBonusModifier : null; } }

	public BonusModifier FireOnTheMoveModifier { get; set; }

	public int SuppressiveMultiplier { get { return IsSuppressiveFire ? 2 : 1; } }

	/// <summary>
	/// Example: an attack value of 3 against the target's unit type gives 3, or 6 under suppressive
	/// fire; with no target it is 0.
	/// </summary>
	public int AttackerValue {
		get {
			if (Target == null) return 0;
			return Weapon.AttackValues[(int)Target.UnitType].Value * SuppressiveMultiplier;
		}
	}

	public int Consequence_Outcome { get; private set; }

	/// <summary>
	/// Each modifier adds Value times Count, so an unused recruitment option with Count 0 adds
	/// nothing. For example, a combat bonus of 3x1 plus two suppressed tokens at -2x2 gives -1.
	/// </summary>
	public int AttackerModifiersSum {
		get {
			int sum = 0;
			foreach (var bonusModifier in AttackerModifiers)
				sum += bonusModifier.Value * bonusModifier.Count;
			return sum;
		}
	}

	public int DefenderModifiersSum {
		get {
			int sum = 0;
			foreach (var bonusModifier in DefenderModifiers)
				sum += bonusModifier.Value * bonusModifier.Count;
			return sum;
		}
	}

	/// <summary>
	/// Indexes the defense values of the side the shot actually meets (the non-ambush side) by
	/// ShotSide.
	/// </summary>
	public int DefenderValue {
		get {
			return Consequence_ActualTargetSide.DefenseValues[ShotSide];
		}
	}

	public List<BonusModifier> LOSPenalties { get; set; }

	public List<BonusModifier> attackerModifiers;
	/// <summary>
	/// Built on first read and rebuilt when IsSuppressiveFire changes or LoadFromXml clears the
	/// field; it stays null while Shooter, Weapon or Target is missing.
	/// </summary>
	public List<BonusModifier> AttackerModifiers {
		get {
			if (attackerModifiers == null)
				RecalculateAttackerModifiers();
			return attackerModifiers;
		}
	}

	public List<BonusModifier> defenderModifiers;
	public List<BonusModifier> DefenderModifiers {
		get {
			if (defenderModifiers == null)
				RecalculateDefenderModifiers();
			return defenderModifiers;
		}
	}

	/// <summary>
	/// EditableAttackerCounts depends on the order of entries: combat bonus, fire on the move,
	/// suppressed tokens, line-of-sight penalties, then recruitment options.
	/// </summary>
	private void RecalculateAttackerModifiers() {
		if (Shooter == null || Weapon == null || Target == null)
			return;

		attackerModifiers = new List<BonusModifier>(5);

		if (!Weapon.IsSniper) {
			combatBonusModifier = new BonusModifier() { Type = BonusModifierType.COMBAT_BONUS, Value = AttackerValue, Count = 1, IsEditable = true };
			attackerModifiers.Add(combatBonusModifier);
		}

		var fireOnMove = Weapon.GetFireOnMoveBy(Shooter);
		if (fireOnMove != null) {
			// The fire-on-the-move penalty is stored as a negative value, doubled under
			// suppressive fire: a penalty of 2 gives -2, or -4. A shooter that has not moved
			// starts with Count 0, so the penalty is off. It can switch the penalty on only when
			// it is not already forced to stop and the penalty is positive.
			FireOnTheMoveModifier = new BonusModifier() {
				Type = BonusModifierType.FIREONTHEMOVE,
				Value = -fireOnMove.Value * SuppressiveMultiplier,
				Count = (!Shooter.HasMoved && fireOnMove.Value != 0) ? 0 : 1,
				IsEditable = !ShooterMustStopBefore && !Shooter.HasMoved && fireOnMove.Value > 0,
				MaxCount = 1
			};
			attackerModifiers.Add(FireOnTheMoveModifier);
		}

		// Each suppressed token on the shooter costs 2, so three tokens give -6.
		if (Shooter.SuppressedCount > 0)
			attackerModifiers.Add(new BonusModifier() { Type = BonusModifierType.SUPPRESSED_TOKEN, Value = -2, Count = Shooter.SuppressedCount });

		if (LOSPenalties != null) {
			// Values are reset from BaseValue on each rebuild, so suppressive fire doubles the
			// base once rather than compounding on repeated rebuilds.
			foreach (var fromBushTokens in LOSPenalties) {
				fromBushTokens.Value = fromBushTokens.BaseValue * SuppressiveMultiplier;
			}
			attackerModifiers.AddRange(LOSPenalties);
		}

		// Recruitment options apply only to direct fire that is neither sticky bomb nor sniper.
		// Each usable option enters at Count 0, so it changes nothing until its count is raised.
		if (!IsArea && !Weapon.IsStickyBomb && !Weapon.IsSniper)
			foreach (var rcOption in Shooter.GetUsableRecruitmentOptions(true, true, false)) {
				if (rcOption.Count <= 0) continue;
				if (Weapon.IsExplosive && !rcOption.CanBeUsedByExplosiveWeapons) continue;
				if (rcOption.ShootingModifiers == null || rcOption.ShootingModifiers[(int)Target.UnitType] == null) continue;
				if (rcOption.UsableByUnitType[(int)Shooter.UnitType] == false) continue;
				attackerModifiers.Add(new BonusModifier() { Type = BonusModifierType.RECRUITMENT_OPTION, RecruitmentOption = rcOption, Value = rcOption.ShootingModifiers[(int)Target.UnitType].Value * SuppressiveMultiplier, Count = 0, IsEditable = true });
			}
	}

	/// <summary>
	/// Snipers face no defender modifiers, so DefenderModifiersSum is 0 for them and
	/// MinRollRequired uses a fixed 4 instead.
	/// </summary>
	private void RecalculateDefenderModifiers() {
		defenderModifiers = new List<BonusModifier>(5);

		if (Weapon.IsSniper)
			return;
		defenderModifiers.Add(new BonusModifier() { Type = BonusModifierType.DEFENSE_VALUE, Value = DefenderValue, Count = 1 });

		// Terrain cover counts only for infantry on a square with a defense bonus, and only when
		// the shooter is not in the same building. Against area weapons, cover is lost when the
		// target is in a building room or a defensive position.
		if (Target.UnitType == UnitType.INFANTRY
			&& TargetSquare.DefenseBonus != 0
		) {
			if ((ShooterSquare.Building == null || ShooterSquare.Building != TargetSquare.Building)
				&& (!IsArea || TargetSquare.Building == null || TargetSquare.TerrainType != MapTerrainType.ROOM && TargetSquare.TerrainType != MapTerrainType.DEFPOS)
			)
				defenderModifiers.Add(new BonusModifier() { Type = BonusModifierType.DEFENSE_TERRAIN, Value = TargetSquare.DefenseBonus, Count = 1 });
		}
	}

	/// <summary>
	/// Example: a defender sum of 5 and an attacker sum of 3 give 2, the die at which the
	/// non-sniper outcome reaches 0. A sniper with an attacker sum of 1 needs 3, the die at which
	/// its outcome reaches 3.
	/// </summary>
	public int MinRollRequired {
		get {
			return (Weapon == null) ? 0
				: Weapon.IsSniper ? 4 - AttackerModifiersSum
				: DefenderModifiersSum - AttackerModifiersSum;
		}
	}

	public bool Consequence_Hit { get; private set; }
	public bool Consequence_KillShot { get; private set; }
	public int Consequence_Probability {
		get {
			// Each die pip is worth 100/6 percent, clamped to 0..100. A sniper with an attacker
			// sum of 0 gets 100 - 3 x 16.67 = 50. A normal shot with defender 5 and attacker 3
			// gets 5 x 16.67 = 83.
			if (Weapon.IsSniper)
				return Math.Min(100, Math.Max(0, (int)(100f + (AttackerModifiersSum - 1 - 2) * (100f / 6f))));
			else
				return Math.Min(100, Math.Max(0, (int)((7 - DefenderModifiersSum + AttackerModifiersSum) * (100f / 6f))));
		}
	}

	public bool Consequence_ShooterHasFired { get; set; }
	public bool Consequence_ShooterHasFiredOnTheMove { get; set; }
	public bool Consequence_ShooterHasFiredWithConsumables { get; set; }
	public UnitSide Consequence_ActualTargetSide { get; private set; }
	public UnitSide Consequence_ShooterSide { get; private set; }
	public UnitWeapon[] Consequence_TargetStickyBombs { get; private set; }
	public Unit[] Consequence_TargetStickyBombers { get; private set; }
	public bool MustRollDice { get; set; }
	public bool MustRollDamageMarkerDice { get; set; }

	/// <summary>
	/// Resets every Consequence_ value to the Before state, then stops early in three cases: a
	/// participant or LOSPenalties is missing, the attacker die is not rolled yet, or a tank hit
	/// still needs damage-marker dice. In the last two cases MustRollDice or
	/// MustRollDamageMarkerDice is left set for DoAction.
	/// </summary>
	public void RecalculateConsequences() {
		Subject = Shooter;
		Objectives = new Unit[] { Target };

		Consequence_DamageMarker = null;
		Consequence_TargetSide = Consequence_ActualTargetSide;
		Consequence_TargetSquare = TargetSquareBefore;
		Consequence_TargetSuppressedCount = TargetSuppressedCountBefore;
		Consequence_Outcome = 0;

		Consequence_ShooterSide = (Shooter != null && ShooterSideBefore != null && ShooterSideBefore.Ambush == true) ? Shooter.FrontSide : ShooterSideBefore;
		// Unless fire on the move is active with a Count above 0, the shooter must stop and counts
		// as having fired normally; when it is active, the shot is recorded as fired on the move
		// instead.
		Consequence_ShooterMustStop = ShooterMustStopBefore
			|| FireOnTheMoveModifier == null || FireOnTheMoveModifier.Count == 0;
		Consequence_ShooterHasFired = ShooterHasFiredBefore
			|| FireOnTheMoveModifier == null || FireOnTheMoveModifier.Count == 0;
		Consequence_ShooterHasFiredOnTheMove = ShooterHasFiredOnTheMoveBefore
			|| FireOnTheMoveModifier != null && FireOnTheMoveModifier.Count > 0;
		Consequence_ShooterHasFiredWithConsumables = ShooterHasFiredWithConsumablesBefore || Weapon.IsConsumable;
		Consequence_TargetStickyBombs = TargetStickyBombsBefore;
		Consequence_TargetStickyBombers = TargetStickyBombersBefore;

		MustRollDice = AttackerDiceRolls == null || !AttackerDiceRolls.HasLastRoll;
		MustRollDamageMarkerDice = false;

		if (Shooter == null || target == null || LOSPenalties == null)
			return;

		if (MustRollDice) return;

		int sum = AttackerModifiersSum;
		int defenderSum = DefenderModifiersSum;

		if (Weapon.IsSniper) {
			Consequence_Outcome = AttackerDiceRolls.LastDiceRoll.Best + AttackerModifiersSum - 1;
			Consequence_Hit = Consequence_Outcome >= 3;
		} else {
			// Suppressive fire uses integer division capped at 2: die 4, attacker sum 3 and
			// defender sum 5 give 7 / 5 = 1. Otherwise the outcome is 4 + 3 - 5 = 2, which is a
			// hit, and a kill shot needs an outcome of at least twice the defender sum.
			Consequence_Outcome = IsSuppressiveFire
				? Math.Min((AttackerDiceRolls.LastDiceRoll.Best + sum) / defenderSum, 2)
				: AttackerDiceRolls.LastDiceRoll.Best + sum - defenderSum;
			Consequence_Hit = !IsSuppressiveFire && Consequence_Outcome >= 0;
			Consequence_KillShot = Consequence_Outcome >= defenderSum * 2;
		}

		// Partial actions mark the shooter activated already during recalculation and record it as
		// the activated unit.
		if (IsPartial) {
			Shooter.IsActivated = true;
			consequence_ActivatedUnits = new List<Unit> { Shooter };
		}

		// Removes one occurrence of this weapon and one of this shooter from copies of the
		// target's lists, leaving the Before arrays for UndoAction.
		if (Weapon.IsStickyBomb) {
			var bombs = TargetStickyBombsBefore.ToList();
			bombs.Remove(Weapon);
			Consequence_TargetStickyBombs = bombs.ToArray();
			var bombers = TargetStickyBombersBefore.ToList();
			bombers.Remove(Shooter);
			Consequence_TargetStickyBombers = bombers.ToArray();
		}

		// A frightening weapon that misses still adds one suppression token.
		Consequence_IsFrighteningShot = Weapon.FrighteningShot && !Consequence_Hit;

		if (Consequence_IsFrighteningShot)
			Consequence_TargetSuppressedCount++;

		// Suppressive fire adds its capped outcome, 0 to 2, as tokens and skips the hit branches.
		if (IsSuppressiveFire)
			Consequence_TargetSuppressedCount += Consequence_Outcome;

		else if (Weapon.IsSniper) {
			// Sniper outcomes of 1, 2 or 5 add a token. On a hit, a target whose current side is
			// marked Hit turns to its other side unless the shot is a kill shot; otherwise the hit
			// takes it off the map by clearing its square.
			if (Consequence_Outcome == 1 || Consequence_Outcome == 2 || Consequence_Outcome == 5)
				Consequence_TargetSuppressedCount++;
			if (Consequence_Hit) {
				if (Target.CurrentSide.Hit && !Consequence_KillShot) {
					Consequence_TargetSide = Target.OtherSide;
				} else {
					Consequence_TargetSquare = null;
				}
			}

		} else if (Consequence_Hit) {
			switch (Target.UnitType) {
			case UnitType.INFANTRY:
				if (Target.CurrentSide.Hit && !Consequence_KillShot) {
					Consequence_TargetSide = Target.OtherSide;
				} else {
					Consequence_TargetSquare = null;
				}
				break;
			case UnitType.VEHICLE:
				// Vehicles turn to their other side on any hit.
				Consequence_TargetSide = Target.OtherSide;
				break;
			case UnitType.TANK:
				Consequence_DamageMarker = null;
				// Returning here with the flag set lets DoAction roll the damage dice and
				// recalculate.
				if (!DamageMarkerDiceRolls.HasLastRoll) {
					MustRollDamageMarkerDice = true;
					return;
				}
				// Keeps the die whose marker has the lowest rating for this target, taking the
				// first on ties; dice rating 4 and 2 keep the 2.
				int minDamageMarkerRealRating = int.MaxValue;
				foreach (var die in DamageMarkerDiceRolls.LastDiceRoll.Dice) {
					var newDamageMarkerRealRating = Target.GetDamageMarkerRating(die.DamageMarker.Value);
					if (newDamageMarkerRealRating < minDamageMarkerRealRating) {
						Consequence_DamageMarker = die.DamageMarker.Value;
						minDamageMarkerRealRating = newDamageMarkerRealRating;
					}
				}
				// A marker the target already carries, or destruction, puts the tank on its back
				// side.
				if (Target.GetDamageMarker(Consequence_DamageMarker.Value) > 0 || Consequence_DamageMarker == DamageMarker.DESTRUCTION)
					Consequence_TargetSide = Target.BackSide;
				if (Consequence_DamageMarker.HasValue) {
					switch (Consequence_DamageMarker.Value) {
					case DamageMarker.HULL:
						Consequence_TargetSuppressedCount +=2;
						break;
					}
				}
				break;
			}
		}
	}

	public int Consequence_TargetSuppressedCount { get; private set; }
	public DamageMarker? Consequence_DamageMarker { get; private set; }
	public bool Consequence_ShooterMustStop { get; set; }
	public UnitSide Consequence_TargetSide { get; private set; }
	public MapSquare Consequence_TargetSquare { get; private set; }

	public override bool DoAction(bool mustRegister) {
		// Refuses a missing shooter, a destroyed shooter except with sticky bombs, and an action
		// already done.
		if (Shooter == null || (!Weapon.IsStickyBomb && Shooter.IsDestroyed))
			return false;

		if (HasBeenDone) return false;


		// Captured before recalculating, because the Consequence_ shooter values are derived from
		// these Before fields.
		ShooterMustStopBefore = Shooter.MustStop;
		ShooterSideBefore = Shooter.CurrentSide;
		ShooterHasFiredWithConsumablesBefore = Shooter.HasFiredWithConsumables;
		ShooterHasFiredBefore = Shooter.HasFired;
		ShooterHasFiredOnTheMoveBefore = Shooter.HasFiredOnTheMove;
		ShooterDirectionBefore = Shooter.Direction;

		RecalculateConsequences();

		// RollDice recalculates, which can set MustRollDamageMarkerDice on a tank hit, so the
		// damage roll must be checked after it.
		if (MustRollDice) RollDice();
		if (MustRollDamageMarkerDice) RollDamageMarkerDice();

		AttackerDiceRolls.DoAction();
		DamageMarkerDiceRolls.DoAction();

		Target.Square = Consequence_TargetSquare;
		Target.CurrentSide = Consequence_TargetSide;
		Target.SuppressedCount = Consequence_TargetSuppressedCount;
		// The kill is credited after the new side and square are applied, so IsDestroyed reflects
		// this shot.
		if (Target.IsDestroyed) {
			Shooter.AddKill(Target);
		}
		if (Consequence_DamageMarker != null)
			Target.AssignDamageMarker((DamageMarker)Consequence_DamageMarker);
		if (!Weapon.IsStickyBomb)
			Shooter.CurrentSide = Consequence_ShooterSide;

		if (IsPartial)
			target.WasShotByOpportunityFire = true;

		if (mustRegister) {
			string message = AttackerModifiersSum + ":";
			foreach (var attackerModifier in AttackerModifiers)
				message += "\n " + attackerModifier.Type + ": " + attackerModifier.TotalValue + " [" + attackerModifier.Value + " x " + attackerModifier.Count + " (of " + attackerModifier.MaxCount + ")]";
			string defense = DefenderModifiersSum + ":";
			foreach (var defenderModifier in DefenderModifiers)
				defense += "\n " + defenderModifier.Type + ": " + defenderModifier.TotalValue + " [" + defenderModifier.Value + " x " + defenderModifier.Count + " (of " + defenderModifier.MaxCount + ")]";
		}
		// Recruitment options enabled on this shot are spent by their count; UndoAction gives the
		// same counts back.
		foreach (var attackerModifier in AttackerModifiers) {
			if (attackerModifier.IsEditable && attackerModifier.Count > 0 && attackerModifier.RecruitmentOption != null) {
				attackerModifier.RecruitmentOption.Count -= attackerModifier.Count;
			}
		}
		if (Weapon.RecruitmentOption == null)
			Weapon.HasFired = true;
		if (!Weapon.IsStickyBomb) {
			Shooter.HasFired = Consequence_ShooterHasFired;
			Shooter.HasFiredOnTheMove = Consequence_ShooterHasFiredOnTheMove;
			Shooter.HasFiredWithConsumables = Consequence_ShooterHasFiredWithConsumables;
			Shooter.MustStop = Consequence_ShooterMustStop;
			// The weapon's own recruitment option loses one use per non-area shot.
			if (!IsArea && Weapon.RecruitmentOption != null)
				Weapon.RecruitmentOption.Count--;
		}

		if (Weapon.IsStickyBomb) {
			Target.StickyBombs = Consequence_TargetStickyBombs;
			Target.StickyBombers = Consequence_TargetStickyBombers;
		}
		base.DoAction(mustRegister);
		return true;
	}

	public override bool UndoAction(bool mustRegister) {
		// Takes back the kill DoAction credited, while the target still stands as the shot left it.
		if (Target.IsDestroyed)
			Shooter.Kills[Target.IsHero ? 3 : (int)Target.UnitType]--;
		Shooter.CurrentSide = ShooterSideBefore;
		Weapon.HasFired = false;
		if (!Weapon.IsStickyBomb) {
			Shooter.MustStop = ShooterMustStopBefore;
			Shooter.HasFired = ShooterHasFiredBefore;
			Shooter.HasFiredOnTheMove = ShooterHasFiredOnTheMoveBefore;
			Shooter.HasFiredWithConsumables = ShooterHasFiredWithConsumablesBefore;
		}

		// Target fields return to the values recorded by the Target setter.
		Target.CurrentSide = TargetSideBefore;
		Target.Square = TargetSquareBefore;
		Target.SuppressedCount = TargetSuppressedCountBefore;
		if (Weapon.IsStickyBomb) {
			Target.StickyBombs = TargetStickyBombsBefore;
			Target.StickyBombers = TargetStickyBombersBefore;
		}
		foreach (var attackerModifier in AttackerModifiers) {
			if (attackerModifier.IsEditable && attackerModifier.Count > 0 && attackerModifier.RecruitmentOption != null) {
				attackerModifier.RecruitmentOption.Count += attackerModifier.Count;
			}
		}
		// Takes back one of the damage marker DoAction assigned, indexing DamageMarkers by the
		// marker value.
		if (Consequence_DamageMarker != null)
			Target.DamageMarkers[(int)Consequence_DamageMarker]--;
		AttackerDiceRolls.UndoAction();
		DamageMarkerDiceRolls.UndoAction();

		if (!Weapon.IsStickyBomb && !IsArea && Weapon.RecruitmentOption != null)
			Weapon.RecruitmentOption.Count++;

		return base.UndoAction(mustRegister);
	}

	public override void LoadFromXml(XmlNode rootNode, XmlGameEntity root, bool loadChildren, bool isEditMode) {
		RemoveAll();
		// RemoveAll runs before the base load, and the named dice lists are then looked up among
		// the children loaded here.
		base.LoadFromXml(rootNode, root, loadChildren, isEditMode);

		// Area and sticky-bomb shots carry no line-of-sight penalties. Other shots take them from
		// the shooting action that the weapon's enumerator produces for this target, with context
		// checks off.
		if (IsArea || Weapon.IsStickyBomb) {
			LOSPenalties = new List<BonusModifier>();
		} else {
			Weapon.GetShootingEnumerator(Shooter).GetShootingActionForTarget(Target, action => {
				LOSPenalties = action.LOSPenalties;
				return false;
			}, checkContext: false);
		}
		// Clearing both caches makes the modifier lists rebuild from the loaded shooter, weapon,
		// target and penalties.
		attackerModifiers = null;
		defenderModifiers = null;
		RecalculateConsequences();

		// Restores the saved numbers in the order EditableAttackerCounts wrote them; the Count
		// versus Value choice mirrors the getter's condition.
		var editableAttackerModifiers = AttackerModifiers.FindAll(x => x.IsEditable || x.Type == BonusModifierType.FIREONTHEMOVE);
		int i = 0;
		foreach (var attackerModifier in editableAttackerModifiers) {
			if (attackerModifier.RecruitmentOption != null || attackerModifier.Type == BonusModifierType.FIREONTHEMOVE)
				attackerModifier.Count = xml_EditableAttackerCounts[i++];
			else
				attackerModifier.Value = xml_EditableAttackerCounts[i++];
		}
	}

	/// <summary>
	/// Packs three keys into one number: having no order outranks everything, then higher hit
	/// probability, then not being in ambush. For example, no order, 83 percent and no ambush give
	/// ((1 x 1000) + 83) x 10 + 1 = 10831.
	/// </summary>
	public int OpportunityFirePriority {
		get {
			int priority = 0;
			priority *= 10;
			if (Shooter.Order == null)
				priority++;
			priority *= 1000;
			priority += Consequence_Probability;
			priority *= 10;
			// A null ambush flag counts as not being in ambush.
			if (Shooter.CurrentSide.Ambush == null || Shooter.CurrentSide.Ambush == false)
				priority++;
			return priority;
		}
	}
}
