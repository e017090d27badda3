/*
 * Models one infantry assault as a movement action that ends in close combat against a unit on the
 * destination square. The constructor and the Defender setter snapshot both units' side, square
 * and suppression, and RecalculateConsequences turns those snapshots, the cached modifier lists
 * and the three named dice lists into a set of Consequence_ values without touching the units.
 * DoAction first runs any pending opportunity actions, then moves, rolls whatever dice are still
 * missing, and writes the consequences onto both units. UndoAction restores the snapshots, and
 * LoadFromXml rebuilds the same state from saved data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

public class AssaultAction : InfantryMovementAction
{
	/// <summary>
	/// Upper bound, in radians, on how far a candidate retreat move's direction may differ from the
	/// base retreat direction in GetAllSquaresForRetreat.
	/// </summary>
	public const double MaxRetreatAngle = 1.2491;

	/// <summary>
	/// Child element tags this action reads back from XML, covering the dice lists and their rolls.
	/// </summary>
	private static HashSet<string> xmlChildTags = new HashSet<string>(new string[] { "DICEROLLLIST", "DICEROLL" });

	// Probability matrix (% of win) A vs D (Attacker = 2 dice; Defender = 1 or 2 dice)
	/*
    											A
		-4 	-3		-2		-1		0		1		2		3		4		5		6
    D	5% 	14%		27%		42%		58%		75%		86%		94%		98%		100%		100%		1 dice
        1% 	4%		11%		22%		39%		61%		78%		89%		96%		99%		100%		2 dices
	 */
	public static int[,] ProbabilityMatrix = {
		{ 5, 14, 27, 42, 58, 75, 86, 94, 98, 100, 100 },
		{ 1,  4, 11, 22, 39, 61, 78, 89, 96,  99, 100 } };

	/// <summary>
	/// Public backing field; assigning it directly skips the snapshot that the Defender setter
	/// takes.
	/// </summary>
	public Unit defender;

	public AssaultAction()
	{
		// Creates the three named dice lists that the AttackerDiceRolls, DefenderDiceRolls and
		// DamageMarkerDiceRolls properties look up by name.
		Init();
	}

	public AssaultAction(Unit assaultedUnit, MovementData movementData) : base(movementData)
	{
		Init();
		Defender = assaultedUnit;
		// The attacker's state is captured here, before any movement runs, so undo and
		// recalculation always start from the pre-assault values.
		AttackerSideBefore = Attacker.CurrentSide;
		AttackerSuppressedCountBefore = Attacker.SuppressedCount;
		RecalculateConsequences();
	}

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
			return "ASSAULTACTION";
		}
	}

	private void Init()
	{
		AddChild(new DiceRollList() { Name = "ATTACKER" }, false, false);
		AddChild(new DiceRollList() { Name = "DEFENDER" }, false, false);
		AddChild(new DiceRollList() { Name = "DAMAGEMARKER" }, false, false);
	}

	public override PlayerActionType ActionType
	{
		get
		{
			return PlayerActionType.ASSAULT;
		}
	}

	/// <summary>
	/// Square recorded in the movement data before the move, i.e. where the attacker stands before
	/// stepping in.
	/// </summary>
	public MapSquare LastSquareBeforeAssault
	{
		get
		{
			return MovementData.AvaliableMovementsBefore.Square;
		}
	}

	public bool MustRollDice
	{
		get;
		private set;
	}

	public bool MustRollDamageMarkerDice
	{
		get;
		private set;
	}

	public UnitSide AttackerSideBefore
	{
		get;
		set;
	}

	public UnitSide DefenderSideBefore
	{
		get;
		set;
	}

	public MapSquare DefenderSquareBefore
	{
		get;
		set;
	}

	public int DefenderSuppressedCountBefore
	{
		get;
		set;
	}

	public int AttackerSuppressedCountBefore
	{
		get;
		set;
	}

	public Unit Defender
	{
		get
		{
			return defender;
		}
		set
		{
			defender = value;
			// Assigning null keeps the previous snapshot values.
			if (defender != null)
			{
				DefenderSquareBefore = defender.Square;
				DefenderSideBefore = defender.CurrentSide;
				DefenderSuppressedCountBefore = defender.SuppressedCount;
			}
		}
	}

	public Unit Attacker
	{
		get
		{
			return Unit;
		}
	}

	public DiceRollList AttackerDiceRolls
	{
		get
		{
			return FindFirst<DiceRollList>(x => x.Name == "ATTACKER", false);
		}
	}

	public DiceRollList DefenderDiceRolls
	{
		get
		{
			return FindFirst<DiceRollList>(x => x.Name == "DEFENDER", false);
		}
	}

	public DiceRollList DamageMarkerDiceRolls
	{
		get
		{
			return FindFirst<DiceRollList>(x => x.Name == "DAMAGEMARKER", false);
		}
	}

	public int AttackerDiceCount
	{
		get
		{
			return 2;
		}
	}

	public int DefenderDiceCount
	{
		get
		{
			// Selects the row of ProbabilityMatrix: a defender whose side has an Assault value
			// rolls 2 dice, otherwise 1.
			return Defender.CurrentSide.Assault.HasValue ? 2 : 1;
		}
	}

	public UnitWeapon AttackerWeapon
	{
		get
		{
			return Attacker.UsableWeapons[0];
		}
	}

	public bool DoubleAssaultHits
	{
		get
		{
			// True when any usable recruitment option grants double assault hits and is usable by
			// the attacker's unit type.
			return Attacker.GetUsableRecruitmentOptions(false, true, false).Any(x => x.DoubleAssaultHits && x.UsableByUnitType[(int)Attacker.UnitType]);
		}
	}

	public bool ForceAssaultRetreat
	{
		get
		{
			return Attacker.GetUsableRecruitmentOptions(false, true, false).Any(x => x.ForceAssaultRetreat);
		}
	}

	public int Consequence_Probability
	{
		get
		{
			// The offset maps to a column as offset + 4. For example, attacker sum 5 and defender
			// sum 3 give offset 2, column 6, which is 86 with one defender die. Offsets below -4
			// return 0 and offsets above 6 return 100.
			var offset = AttackerModifiersSum - DefenderModifiersSum;
			if (offset < -4)
				return 0;
			else if (offset > 6)
				return 100;
			else
				return ProbabilityMatrix[DefenderDiceCount - 1, offset + 4];
		}
	}

	public int Consequence_Outcome
	{
		get;
		private set;
	}

	public bool Consequence_DefenderMustRetreat
	{
		get;
		private set;
	}

	public DamageMarker? Consequence_DamageMarker
	{
		get;
		private set;
	}

	public UnitSide Consequence_DefenderSide
	{
		get;
		private set;
	}

	public MapSquare Consequence_DefenderSquare
	{
		get;
		private set;
	}

	public int Consequence_DefenderSuppressedCount
	{
		get;
		private set;
	}

	public int Consequence_AttackerSuppressedCount
	{
		get;
		private set;
	}

	public UnitSide Consequence_AttackerSide
	{
		get;
		private set;
	}

	public MapSquare Consequence_AttackerSquare
	{
		get;
		private set;
	}

	public void RollDice(RecruitmentOption reasonForReroll = null)
	{
		var tutorialItem = GameState.CurrentTutorialItem;
		// During a tutorial movement-action item no dice are rolled; only the consequences are
		// recomputed.
		if (tutorialItem == null || tutorialItem.Type != TutorialItemType.MOVEMENTACTION)
		{
			AttackerDiceRolls.RollDice(AttackerDiceCount, reasonForReroll);
			// The attacker always rolls AttackerDiceCount dice, passing the reroll reason; the
			// defender rolls only if its list still needs a roll.
			DefenderDiceRolls.RollDiceIfNeeded(DefenderDiceCount);
		}
		RecalculateConsequences();
	}

	public void RollDamageMarkerDice(RecruitmentOption reasonForReroll = null)
	{
		var tutorialItem = GameState.CurrentTutorialItem;
		if (tutorialItem == null || tutorialItem.Type != TutorialItemType.MOVEMENTACTION)
		{
			// Two damage dice when the defender's pre-assault side has PositiveWaves, otherwise
			// one.
			DamageMarkerDiceRolls.RollDice(DefenderSideBefore.PositiveWaves ? 2 : 1, reasonForReroll);
			// A perforating weapon raises each damage die by 1, capped at 6, so a 6 stays 6 and a
			// 3 becomes 4.
			if (AttackerWeapon.Perforating)
			{
				foreach (var die in DamageMarkerDiceRolls.LastDiceRoll.Dice)
				{
					if (die.Value < 6)
					{
						die.Value++;
					}
				}
			}
		}
		RecalculateConsequences();
	}

	public void RecalculateConsequences()
	{
		// Subject and Objectives are refreshed even when there is no defender.
		Subject = Attacker;
		Objectives = new Unit[] { Defender };

		if (Defender == null)
		{
			return;
		}

		// Every consequence starts from the snapshot values, so calling this again after new rolls
		// never stacks earlier results.
		Consequence_AttackerSide = AttackerSideBefore;
		Consequence_AttackerSquare = LastSquareBeforeAssault;
		Consequence_AttackerSuppressedCount = AttackerSuppressedCountBefore;
		Consequence_DamageMarker = null;
		// An infantry defender starts out forced to retreat if any usable attacker option forces
		// assault retreat.
		Consequence_DefenderMustRetreat = Defender.UnitType == UnitType.INFANTRY && ForceAssaultRetreat;
		Consequence_DefenderSide = DefenderSideBefore;
		Consequence_DefenderSquare = DefenderSquareBefore;
		Consequence_DefenderSuppressedCount = DefenderSuppressedCountBefore;
		Consequence_Outcome = 0;

		// Until both dice lists have a last roll, the consequences stay equal to the snapshot.
		MustRollDice = AttackerDiceRolls == null || !AttackerDiceRolls.HasLastRoll || !DefenderDiceRolls.HasLastRoll;
		MustRollDamageMarkerDice = false;

		if (MustRollDice)
		{
			return;
		}

		// Worked case: attacker best die 5 with modifiers 3 gives 8; defender best die 4 with
		// modifiers 2 gives 6, so the outcome is 2 and the attacker wins. An outcome of 0 changes
		// no side or square.
		Consequence_Outcome =
			AttackerDiceRolls.LastDiceRoll.Best + AttackerModifiersSum
			- (DefenderDiceRolls.LastDiceRoll.Best + DefenderModifiersSum);

		if (Consequence_Outcome < 0)
		{
			// On a loss, an attacker whose current side is not Hit gets a null square; an attacker
			// already on a Hit side flips to its back side.
			if (!Attacker.CurrentSide.Hit)
			{
				Consequence_AttackerSquare = null;
			}
			else
			{
				Consequence_AttackerSide = Attacker.BackSide;
			}
		}
		else if (Consequence_Outcome > 0)
		{
			switch (Defender.UnitType)
			{
				case UnitType.INFANTRY:
					Consequence_DefenderSide = Defender.BackSide;
					// A defender that was already on a Hit side must also retreat, unless the
					// attacker has double assault hits. If it does not retreat, its square becomes
					// null.
					Consequence_DefenderMustRetreat |=
						DefenderSideBefore.Hit && !DoubleAssaultHits;
					if (!Consequence_DefenderMustRetreat)
					{
						Consequence_DefenderSquare = null;
					}
					break;
				case UnitType.VEHICLE:
					Consequence_DefenderSide = Defender.BackSide;
					break;
				case UnitType.TANK:
					Consequence_DamageMarker = null;
					// If no damage roll exists yet, this stops early, before retreat, Terrifying
					// and source-square handling, and sets MustRollDamageMarkerDice.
					if (DamageMarkerDiceRolls.HasLastRoll)
					{
						var minDamageMarkerRating = int.MaxValue;
						// Keeps the die whose damage marker has the lowest rating on the defender;
						// ties keep the earlier die.
						foreach (var die in DamageMarkerDiceRolls.LastDiceRoll.Dice)
						{
							var currDamageMarkerRating = Defender.GetDamageMarkerRating(die.DamageMarker.Value);
							if (currDamageMarkerRating < minDamageMarkerRating)
							{
								Consequence_DamageMarker = die.DamageMarker.Value;
								minDamageMarkerRating = currDamageMarkerRating;
							}
						}
						// The tank flips to its back side when it already carries that marker or
						// when the marker is DESTRUCTION.
						if (Defender.GetDamageMarker(Consequence_DamageMarker.Value) > 0 || Consequence_DamageMarker.Value == DamageMarker.DESTRUCTION)
						{
							Consequence_DefenderSide = Defender.BackSide;
						}
						if (Consequence_DamageMarker.HasValue)
						{
							switch (Consequence_DamageMarker.Value)
							{
								case DamageMarker.HULL:
									// A HULL marker adds two suppression tokens to the defender.
									Consequence_DefenderSuppressedCount += 2;
									break;
							}
						}
					}
					else
					{
						MustRollDamageMarkerDice = true;
						return;
					}
					break;
			}
		}

		// A retreating defender that is not a wreck moves to the best retreat square, sorted by
		// highest defense bonus, or gets a null square if none qualifies.
		if (Consequence_DefenderSide != null && Consequence_DefenderSquare != null && !Consequence_DefenderSide.IsWreck && Consequence_DefenderMustRetreat)
		{
			var squaresForRetreat = GetAllSquaresForRetreat(Defender);
			Consequence_DefenderSquare = squaresForRetreat.Count > 0 ? squaresForRetreat[0] : null;
		}

		// Whenever the defender leaves its square, whether it retreated or was removed, the
		// attacker takes the assaulted square.
		if (Consequence_DefenderSquare != DefenderSquareBefore)
		{
			Consequence_AttackerSquare = Destination;
		}

		if (Attacker.CurrentSide.Terrifying)
		{
			// A Terrifying attacker adds 2 suppression tokens on a win and 1 otherwise; the
			// defender's Terrifying works the same way toward the attacker on a loss.
			Consequence_DefenderSuppressedCount += Consequence_Outcome > 0 ? 2 : 1;
		}
		if (Defender.CurrentSide.Terrifying)
		{
			Consequence_AttackerSuppressedCount += Consequence_Outcome < 0 ? 2 : 1;
		}

		var unitAtSource = GameState.GetUnitAt(LastSquareBeforeAssault.Position);
		// If the attacker would stay on its starting square but another unit now occupies it, the
		// attacker retreats to the first retreat square, or gets a null square if none exists.
		if (Consequence_AttackerSquare == LastSquareBeforeAssault && unitAtSource != null && unitAtSource != Attacker)
		{
			var squaresForRetreat = GetAllSquaresForRetreat(Attacker);
			if (squaresForRetreat == null || squaresForRetreat.Count == 0)
			{
				Consequence_AttackerSquare = null;
			}
			else
			{
				Consequence_AttackerSquare = squaresForRetreat[0];
			}
		}
	}

	public int? AttackerValue
	{
		get
		{
			// Null when the attacker's weapon has no attack value against the defender's unit
			// type.
			return AttackerWeapon.AttackValues[(int)Defender.UnitType];
		}
	}

	public List<BonusModifier> attackerModifiers = null;
	/// <summary>
	/// Built on the first read and reused afterwards. It stays null while there is no defender;
	/// setting the public field to null forces a rebuild.
	/// </summary>
	public List<BonusModifier> AttackerModifiers
	{
		get
		{
			if (attackerModifiers == null)
			{
				RecalculateAttackerModifiers();
			}
			return attackerModifiers;
		}
	}

	public int AttackerModifiersSum
	{
		get
		{
			var sum = 0;
			foreach (var attackerModifier in AttackerModifiers)
			{
				// Each modifier contributes Value times Count. For example, attack 3, assault 1
				// and two suppression tokens at -2 give 3 + 1 - 4 = 0.
				sum += attackerModifier.Value * attackerModifier.Count;
			}
			return sum;
		}
	}

	private int[] xml_EditableAttackerCounts = null;
	[XmlGameProperty]
	protected int[] EditableAttackerCounts
	{
		get
		{
			if (Defender == null)
			{
				return null;
			}
			var editableAttackerModifiers = AttackerModifiers.FindAll(x => x.IsEditable);
			var retVal = new int[editableAttackerModifiers.Count];
			var i = 0;
			foreach (var editableModifier in editableAttackerModifiers)
			{
				// Serializes editable modifiers in list order: the Count for recruitment options,
				// the Value otherwise. LoadFromXml reads them back in the same order.
				retVal[i++] = editableModifier.RecruitmentOption != null ? editableModifier.Count : editableModifier.Value;
			}
			return retVal;
		}
		set
		{
			// The setter only stores the array; LoadFromXml applies it once the modifiers can be
			// rebuilt.
			xml_EditableAttackerCounts = value;
		}
	}

	public bool CanAssault
	{
		get
		{
			if (GameState.Phase != Phase.ACTIVATION)
			{
				return false;
			}
			if (Unit.IsDestroyed || Unit.IsRetreating || Unit.CurrentSide == null || Unit.HasAssaulted || Unit.HasFired || Unit.IsActivated || Unit.IsFrozen)
			{
				return false;
			}
			if (DefenderSquareBefore == null || DefenderSideBefore == null || DefenderSideBefore.IsWreck || Defender.IsFrozen)
			{
				return false;
			}
			// An assault is possible with a direct attack value, or with a recruitment option that
			// has an assault modifier against this unit type and a positive total.
			return
				AttackerValue != null ||
				AttackerModifiers.Any(x =>
					x.Type == BonusModifierType.RECRUITMENT_OPTION
					&& x.RecruitmentOption.AssaultModifiers[(int)Defender.UnitType] != null
					&& x.TotalValue > 0);
		}
	}

	public List<BonusModifier> defenderModifiers = null;
	public List<BonusModifier> DefenderModifiers
	{
		get
		{
			if (defenderModifiers == null)
			{
				RecalculateDefenderModifiers();
			}
			return defenderModifiers;
		}
	}

	public int DefenderModifiersSum
	{
		get
		{
			var sum = 0;
			foreach (var defenderModifier in DefenderModifiers)
			{
				sum += defenderModifier.Value * defenderModifier.Count;
			}
			return sum;
		}
	}

	public UnitWeapon DefenderWeapon
	{
		get
		{
			// Uses the last weapon on the current side, or on the other side when the current side
			// has no weapons.
			var side = Defender.CurrentSide.Weapons.Count > 0 ? Defender.CurrentSide : Defender.OtherSide;
			return side.Weapons[side.Weapons.Count - 1];
		}
	}

	public int DefenderValue
	{
		get
		{
			// The defender always fights back with its attack value against infantry.
			return DefenderWeapon.AttackValues[(int)UnitType.INFANTRY].Value;
		}
	}

	private void RecalculateAttackerModifiers()
	{
		if (Defender == null)
		{
			return;
		}
		attackerModifiers = new List<BonusModifier>();
		if (AttackerValue != null)
		{
			attackerModifiers.Add(new BonusModifier()
			{
				Type = BonusModifierType.COMBAT_BONUS,
				Value = AttackerValue.Value,
				Count = 1
			});
		}
		if (Attacker.CurrentSide.Assault != null)
		{
			// For the attacker any non-zero Assault value counts; the defender's list below keeps
			// only positive values.
			if (Attacker.CurrentSide.Assault.Value != 0)
			{
				attackerModifiers.Add(new BonusModifier()
				{
					Type = BonusModifierType.ASSAULT,
					Value = Attacker.CurrentSide.Assault.Value,
					Count = 1
				});
			}
		}
		if (Attacker.SuppressedCount > 0)
		{
			attackerModifiers.Add(new BonusModifier()
			{
				Type = BonusModifierType.SUPPRESSED_TOKEN,
				Value = -2,
				Count = Attacker.SuppressedCount
			});
		}
		foreach (var recOpt in Attacker.GetUsableRecruitmentOptions(true, true, false))
		{
			if (recOpt.Count > 0 && recOpt.AssaultModifiers != null && recOpt.AssaultModifiers[(int)Defender.UnitType] != null && recOpt.UsableByUnitType[(int)Attacker.UnitType])
			{
				// Consumable options start with Count 0, so they add nothing until a count is set
				// through EditableAttackerCounts.
				attackerModifiers.Add(new BonusModifier()
				{
					Type = BonusModifierType.RECRUITMENT_OPTION,
					RecruitmentOption = recOpt,
					Value = recOpt.AssaultModifiers[(int)Defender.UnitType].Value,
					Count = recOpt.Type == RecruitmentOptionType.CONSUMABLE ? 0 : 1,
					IsEditable = recOpt.Type == RecruitmentOptionType.CONSUMABLE
				});
			}
		}
	}

	private void RecalculateDefenderModifiers()
	{
		defenderModifiers = new List<BonusModifier>();
		defenderModifiers.Add(new BonusModifier()
		{
			Type = BonusModifierType.COMBAT_BONUS,
			Value = DefenderValue,
			Count = 1
		});
		if (Defender.CurrentSide.Assault != null)
		{
			if (defender.CurrentSide.Assault.Value > 0)
			{
				defenderModifiers.Add(new BonusModifier()
				{
					Type = BonusModifierType.ASSAULT,
					Value = Defender.CurrentSide.Assault.Value,
					Count = 1
				});
			}
		}
		if (Defender.SuppressedCount > 0)
		{
			defenderModifiers.Add(new BonusModifier()
			{
				Type = BonusModifierType.SUPPRESSED_TOKEN,
				Value = -2,
				Count = Defender.SuppressedCount
			});
		}
		// Terrain defense applies only to infantry, and not when the defender's building is the
		// same building as the attacker's starting square.
		if (Defender.UnitType == UnitType.INFANTRY && DefenderSquareBefore.DefenseBonus != 0)
		{
			if (Defender.Square.Building == null || Defender.Square.Building != LastSquareBeforeAssault.Building)
			{
				defenderModifiers.Add(new BonusModifier()
				{
					Type = BonusModifierType.DEFENSE_TERRAIN,
					Value = DefenderSquareBefore.DefenseBonus,
					Count = 1
				});
			}
		}
	}

	public override bool DoAction(bool mustRegister)
	{
		if (!CanAssault || HasBeenDone)
		{
			return false;
		}

		// Pending opportunity actions run one after another until none remain or the moving unit
		// is destroyed. The method then returns true without resolving the assault.
		if (!IsPartial && !MustIgnoreOpportunityFire && BaseOpportunityAction == null)
		{
            Debug.Log("Entering");

			var opportunityAction = GetNextOpportunityAction();
			if (opportunityAction != null)
			{
                Debug.Log("IT'S NOT NULL!!!!!11!1!");

				while (opportunityAction != null && !MovingUnit.IsDestroyed)
				{
					opportunityAction.DoAction(mustRegister);
					opportunityAction = GetNextOpportunityAction();
				}
				return true;
			}
		}

		var originalMustIgnoreStuff = MustIgnoreConsequences;
		// The move runs with consequences and spotting suppressed, then HasBeenDone is cleared
		// before the assault is resolved and the final base call at the end.
		MustIgnoreConsequences = true;
		IgnoreSpotting = true;
		base.DoAction(false);
		IgnoreSpotting = false;
		MustIgnoreConsequences = originalMustIgnoreStuff;
		HasBeenDone = false;

		Attacker.HasAssaulted = true;

		RecalculateConsequences();

		// The order matters: rolling the main dice can produce a tank hit that sets
		// MustRollDamageMarkerDice, which is checked next.
		if (MustRollDice)
		{
			RollDice();
		}

		if (MustRollDamageMarkerDice)
		{
			RollDamageMarkerDice();
		}

		AttackerDiceRolls.DoAction();
		DefenderDiceRolls.DoAction();
		DamageMarkerDiceRolls.DoAction();

		Attacker.Square = Consequence_AttackerSquare;
		Attacker.CurrentSide = Consequence_AttackerSide;
		Attacker.SuppressedCount = Consequence_AttackerSuppressedCount;

		Defender.Square = Consequence_DefenderSquare;
		Defender.CurrentSide = Consequence_DefenderSide;
		Defender.SuppressedCount = Consequence_DefenderSuppressedCount;

		if (Consequence_DamageMarker.HasValue)
		{
			Defender.AssignDamageMarker(Consequence_DamageMarker.Value);
		}
		// Spends the chosen counts of editable consumables; UndoAction refunds them.
		foreach (var attackerModifier in AttackerModifiers)
		{
			if (attackerModifier.IsEditable && attackerModifier.Count > 0)
			{
				attackerModifier.RecruitmentOption.Count -= attackerModifier.Count;
			}
		}
		if (Defender.IsDestroyed)
		{
			Attacker.AddKill(Defender);
		}
		if (Attacker.IsDestroyed)
		{
			Defender.AddKill(Attacker);
		}

		base.DoAction(mustRegister);
		return true;
	}

	public override bool UndoAction(bool mustRegister)
	{
		// Restores every snapshot, including the Source square for the attacker, regardless of
		// what DoAction changed.
		Attacker.HasAssaulted = false;

		Attacker.Square = Source;
		Attacker.CurrentSide = AttackerSideBefore;
		Attacker.SuppressedCount = AttackerSuppressedCountBefore;

		Defender.CurrentSide = DefenderSideBefore;
		Defender.Square = DefenderSquareBefore;
		Defender.SuppressedCount = DefenderSuppressedCountBefore;

		foreach (var attackerModifier in AttackerModifiers)
		{
			if (attackerModifier.IsEditable && attackerModifier.Count > 0 && attackerModifier.RecruitmentOption != null)
			{
				attackerModifier.RecruitmentOption.Count += attackerModifier.Count;
			}
		}
		if (Consequence_DamageMarker.HasValue)
		{
			Defender.RemoveDamageMarker(Consequence_DamageMarker.Value);
		}

		AttackerDiceRolls.UndoAction();
		DefenderDiceRolls.UndoAction();
		DamageMarkerDiceRolls.UndoAction();

		return base.UndoAction(mustRegister);
	}

	public List<MapSquare> GetAllSquaresForRetreat(Unit unit)
	{
		var squares = new List<MapSquare>();
		// The defender retreats along the assault vector and the attacker retreats against it. The
		// y component is negated both here and for each move, so the two angles compare
		// consistently.
		int multiplier = unit == Attacker
			? -1 // Retreat opposite the assault
			: 1; // Retreat has the same direction as the assault
		var vector = Destination.Position - LastSquareBeforeAssault.Position;
		var baseAngle = Math.Atan2(multiplier * -vector.Micro_y, multiplier * vector.Micro_x);
		var backupSrcDest = Attacker.Square;
		var backupDefenderSrcDest = Defender.Square;
		// Both units are lifted off the map while a temporary retreating copy with one movement
		// enumerates its moves from Destination. The copy is removed and both squares restored
		// before returning.
		Attacker.Square = null;
		Defender.Square = null;

		var addedUnit = new Unit() { Src = unit.Src, IsRetreating = true };
        Defender.GameState.AddChild(addedUnit, true, false);
		addedUnit.Square = Destination;
		addedUnit.CurrentSide.Movements = 1;

		var availableMoves = addedUnit.MovementEnumerator.EnumerateAsList(true);
		foreach (InfantryMovementAction move in availableMoves)
		{
			var currVector = move.Destination.Position - move.Source.Position;

			var moveAngle = Math.Atan2(-currVector.Micro_y, currVector.Micro_x);
			// Wrapping through Atan2 of sin and cos keeps the difference in [-π, π], so directions
			// on either side of ±π compare correctly.
			var angleDiff = Math.Abs(Math.Atan2(Math.Sin(moveAngle - baseAngle), Math.Cos(moveAngle - baseAngle)));

			if (angleDiff < MaxRetreatAngle)
			{
				squares.Add(move.Destination);
			}
		}

		// Highest defense bonus first; callers take element 0.
		squares.Sort((x, y) =>
		     {
			     return y.DefenseBonus.CompareTo(x.DefenseBonus);
		     });

		addedUnit.Square = null;
		addedUnit.Detach(true);

		Attacker.Square = backupSrcDest;
		Defender.Square = backupDefenderSrcDest;
		return (squares);
	}

	public override void LoadFromXml(XmlNode rootNode, XmlGameEntity root, bool loadChildren, bool isEditMode)
	{
		// Existing children are removed before the base load, so the named dice lists come from
		// the XML rather than from Init.
		RemoveAll();
		base.LoadFromXml(rootNode, root, loadChildren, isEditMode);
		// The defender is taken as the unit currently on the destination square.
		Defender = GameState.GetUnitAt(Destination.Position);
		AttackerSideBefore = Attacker.CurrentSide;
		// Restore original XML values to the editable modifiers
		var editableAttackerModifiers = AttackerModifiers.FindAll(x => x.IsEditable);
		var i = 0;
		foreach (var editableModifier in editableAttackerModifiers)
		{
			if (editableModifier.RecruitmentOption != null)
			{
				editableModifier.Count = xml_EditableAttackerCounts[i++];
			}
			else
			{
				editableModifier.Value = xml_EditableAttackerCounts[i++];
			}
		}
		RecalculateConsequences();
	}
}
