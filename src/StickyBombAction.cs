/*
 * Records a sticky bomb placed by one unit on an enemy unit. DoAction appends the weapon and the
 * bomber to the target's sticky-bomb arrays, uses up one recruitment count when the weapon has
 * one, and makes the bomber stop. The earlier arrays and stop flag are kept so that UndoAction can
 * put them back.
 */
using System.Collections.Generic;
using System.Linq;

public class StickyBombAction: PlayerAction
{
	public StickyBombAction()
	{
		
	}

	static HashSet<string> xmlChildTags = new HashSet<string>();
	public override HashSet<string> XmlChildTags
	{
		get { return xmlChildTags; }

	}

	public override string XmlTag
	{
		get { return "STICKYBOMBACTION"; }
	}

	public override PlayerActionType ActionType
	{
		get { return PlayerActionType.STICKYBOMB; }
	}

	[XmlGameProperty]
	public Unit Bomber
	{
		get;
		set;
	}

	[XmlGameProperty]
	public Unit Target
	{
		get;
		set;
	}

	[XmlGameProperty]
	public UnitWeapon Weapon
	{
		get;
		set;
	}

	public UnitWeapon[] StickyBombsBefore { get; set; }
	public Unit[] StickyBombersBefore { get; set; }
	public bool MustStopBefore { get; set; }
	public bool Consequence_MustStop { get; set; }


	/// <summary>
	/// Builds a new ShootingAction on every read from the current squares, with shot side 1 and no
	/// LOS penalties; MinRollRequired reads through it.
	/// </summary>
	public ShootingAction ShootingAction
	{
		get
		{
			return new ShootingAction()
			{
				Weapon = this.Weapon,
				Target = this.Target,
				TargetSquare = this.Target.Square,
				Shooter = this.Bomber,
				ShooterSquare = this.Bomber.Square,
				ShotSide = 1,
				LOSPenalties = new List<BonusModifier>(),
			};
		}
	}

	public int MinRollRequired
	{
		get
		{
			return ShootingAction.MinRollRequired;
		}
	}

	/// <summary>
	/// Also sets GameState from the target, which the parameterless constructor leaves unset.
	/// MustStopBefore captures the bomber's flag before DoAction overwrites it.
	/// </summary>
	public void RecalculateConsequences()
	{
		Subject = Bomber;
		Objectives = new Unit[] { Target };

		GameState = Target.GameState;

		MustStopBefore = Bomber.MustStop;
		Consequence_MustStop = true;
	}

	public override bool DoAction(bool mustRegister)
	{
		if (HasBeenDone) return false;

		RecalculateConsequences();

		StickyBombsBefore = Target.StickyBombs;
		// New arrays are built from copies of the old ones, so the arrays saved for undo stay
		// unchanged.
		var stickyBombs = Target.StickyBombs != null ? Target.StickyBombs.ToList() : new System.Collections.Generic.List<UnitWeapon>(1);
		stickyBombs.Add(Weapon);

		StickyBombersBefore = Target.StickyBombers;
		var stickyBombers = Target.StickyBombers != null ? Target.StickyBombers.ToList() : new System.Collections.Generic.List<Unit>(1);
		stickyBombers.Add(Bomber);

		Target.StickyBombs = stickyBombs.ToArray();
		Target.StickyBombers = stickyBombers.ToArray();

		if (Weapon.RecruitmentOption != null)
		{
			Weapon.RecruitmentOption.Count--;
		}

		Bomber.MustStop = Consequence_MustStop;

		return base.DoAction(mustRegister);
	}

	public override bool UndoAction(bool mustRegister)
	{
		Target.StickyBombs = StickyBombsBefore;
		Target.StickyBombers = StickyBombersBefore;
		Bomber.MustStop = MustStopBefore;
		if(Weapon.RecruitmentOption != null)
		{
			Weapon.RecruitmentOption.Count++;
		}
		return base.UndoAction(mustRegister);
	}

	public override void LoadFromXml(System.Xml.XmlNode rootNode, XmlGameEntity root, bool loadChildren, bool isEditMode)
	{
		base.LoadFromXml(rootNode, root, loadChildren, isEditMode);

		RecalculateConsequences();
	}
}
