using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

/// <summary>
/// A counter on the board: infantry, vehicle or tank, with a front and a back side. Its square is
/// its front end; a unit of length 2 also holds the square behind it (Rear). The turn state
/// (orders, moves, fire) is kept here and saved with the game.
/// </summary>
public class Unit : XmlGameEntity, Positionable
{
	public Unit()
	{
	}

	private static HashSet<String> xmlChildTags = new HashSet<String>(new String[] { "UNITSIDE", "UNITWEAPON" });

	public override HashSet<String> XmlChildTags {
		get {
			return xmlChildTags;
		}
	}

	public override String XmlTag {
		get {
			return "UNIT";
		}
	}

	#region Identity

	[XmlGameProperty]
	public UnitType UnitType { get; set; }

	/// <summary>
	/// "GER", "GE2", "USA" or "ENG".
	/// </summary>
	[XmlGameProperty]
	public String Nationality { get; set; }

	[XmlGameProperty]
	public bool isJeep { get; set; }

	[XmlGameProperty]
	public bool IsHero { get; set; }

	[XmlGameProperty]
	public bool IsNpc { get; set; }

	[XmlGameProperty]
	public String HERO_TEXTURE { get; set; }

	[XmlGameProperty]
	public String CLIP_FIRE { get; set; }

	[XmlGameProperty]
	public String CLIP_FIRE2 { get; set; }

	[XmlGameProperty]
	public String CLIP_CANNON_FIRE { get; set; }

	[XmlGameProperty]
	public String CLIP_MOVE { get; set; }

	public String FullDescription {
		get { return Descr; }
	}

	public String SpriteName {
		get { return FrontSide != null ? FrontSide.Texture_Editor : null; }
	}

	private int? dataLength;

	/// <summary>
	/// Squares the unit covers: 1 for infantry and jeeps, 2 for other vehicles unless the data says otherwise.
	/// </summary>
	[XmlGameProperty]
	public int Length {
		get { return dataLength ?? ((UnitType == UnitType.INFANTRY || isJeep) ? 1 : 2); }
		set { dataLength = value; }
	}

	public GameState GameState {
		get { return FindAncestor<GameState>(); }
	}

	public Army Army {
		get { return FindAncestor<Army>(); }
	}

	public Army EnemyArmy {
		get { return GameState.Armies[(int)PlayerSide.Enemy()]; }
	}

	public RecruitmentOption RecruitmentOption {
		get { return FindAncestor<RecruitmentOption>(); }
	}

	private PlayerSide? playerSide;

	/// <summary>
	/// The army's side. A unit outside an army (a ghost or a temporary copy) has the side it was
	/// given, else the side of its nationality.
	/// </summary>
	public PlayerSide PlayerSide {
		get {
			Army army = Army;
			if (army != null)
				return army.PlayerSide;
			if (playerSide.HasValue)
				return playerSide.Value;
			return (Nationality == "USA" || Nationality == "ENG") ? PlayerSide.ALLIES : PlayerSide.GERMAN;
		}
		set { playerSide = value; }
	}

	#endregion

	#region Sides

	protected UnitSideType side;
	private UnitSide frontSide;
	private UnitSide backSide;

	[XmlGameProperty]
	public UnitSideType Side {
		get { return side; }
		set { side = value; }
	}

	private void FindSides()
	{
		List<UnitSide> sides = FindAll<UnitSide>(null, null, false);
		frontSide = sides.Count > 0 ? sides[0] : null;
		backSide = sides.Count > 1 ? sides[1] : null;
		if (frontSide != null)
			frontSide.IsFront = true;
		if (backSide != null)
			backSide.IsBack = true;
	}

	public UnitSide FrontSide {
		get {
			if (frontSide == null || frontSide.Parent != this)
				FindSides();
			return frontSide;
		}
		set { frontSide = value; }
	}

	public UnitSide BackSide {
		get {
			if (backSide == null || backSide.Parent != this)
				FindSides();
			return backSide;
		}
		set { backSide = value; }
	}

	public UnitSide CurrentSide {
		get { return side == UnitSideType.BACK ? BackSide : FrontSide; }
		set { side = (value != null && value == BackSide) ? UnitSideType.BACK : UnitSideType.FRONT; }
	}

	public UnitSide OtherSide {
		get { return side == UnitSideType.BACK ? FrontSide : BackSide; }
	}

	#endregion

	#region Position

	private MapSquare square;
	private MapPoint squarePosition;
	private Direction45 direction;
	private MapSquare[] occupiedSquares;

	[XmlGameProperty]
	public int? X { get; set; }

	[XmlGameProperty]
	public int? Y { get; set; }

	[XmlGameProperty]
	public int? Offset_x { get; set; }

	[XmlGameProperty]
	public int? Offset_y { get; set; }

	[XmlGameProperty]
	public int? Offset { get; set; }

	private MapSquare GetSquareAt(MapPoint point)
	{
		GameState gameState = GameState;
		if (gameState == null || point == null)
			return null;
		if (gameState.IsMapCached)
			return gameState.GetMapSquareAt(point);
		Map map = gameState.Map;
		return (map != null && map.Contains(point)) ? map.GetMapEntityAt(point) as MapSquare : null;
	}

	/// <summary>
	/// The square of the unit's front end; null while the unit is off the board. A unit loaded
	/// from XML finds its square once the map is there.
	/// </summary>
	public virtual MapSquare Square {
		get {
			if (square == null && squarePosition != null)
				square = GetSquareAt(squarePosition);
			return square;
		}
		set {
			squarePosition = null;
			square = value;
			UpdateOccupiedSquares();
		}
	}

	public MapSquare Front {
		get { return Square; }
	}

	/// <summary>
	/// The square behind the front along the unit's direction for a unit of length 2, else the square itself.
	/// </summary>
	public MapSquare Rear {
		get {
			MapSquare front = Square;
			if (front == null || Length < 2)
				return front;
			return GetSquareAt(front.Position - Direction.Delta);
		}
	}

	public MapSquare[] Squares {
		get {
			MapSquare front = Square;
			if (front == null)
				return new MapSquare[0];
			MapSquare rear = Rear;
			return (rear == null || rear == front) ? new MapSquare[] { front } : new MapSquare[] { front, rear };
		}
	}

	/// <summary>
	/// Facing; 0 until set (deployment gives units their army's direction).
	/// </summary>
	[XmlGameProperty]
	public Direction45 Direction {
		get { return direction ?? (direction = new Direction45(0)); }
		set {
			direction = value;
			if (occupiedSquares != null && Length > 1)
				UpdateOccupiedSquares();
		}
	}

	/// <summary>
	/// Direction shown while a piece is being turned on screen (not the game's direction).
	/// </summary>
	public int SimDirection { get; set; }

	/// <summary>
	/// Keeps the Units lists of the squares in step with where the unit stands. A ghost (preview)
	/// unit stays out of them.
	/// </summary>
	private void UpdateOccupiedSquares()
	{
		if (occupiedSquares != null)
			foreach (MapSquare s in occupiedSquares)
				if (s.Units != null)
					s.Units.Remove(this);
		occupiedSquares = null;
		if (IsGhost)
			return;
		occupiedSquares = Squares;
		foreach (MapSquare s in occupiedSquares)
			if (s.Units != null && !s.Units.Contains(this))
				s.Units.Add(this);
	}

	public virtual MapPoint GetPosition()
	{
		MapSquare s = Square;
		return s != null ? s.Position : squarePosition;
	}

	public virtual bool IsOnBoard {
		get { return Square != null; }
	}

	/// <summary>
	/// Dead, turned to a wreck, or off the board (the game's loops skip destroyed units and read
	/// the square of the others; a unit not deployed yet is told by its null Square).
	/// </summary>
	public virtual bool IsDestroyed {
		get {
			return IsDead || CurrentSide == null || CurrentSide.IsWreck || !IsOnBoard;
		}
	}

	public bool IsWounded {
		get { return !IsDead && BackSide != null && CurrentSide == BackSide && !CurrentSide.IsWreck; }
	}

	public bool IsAmbushed {
		get { return CurrentSide != null && CurrentSide.Ambush == true; }
	}

	public bool IsInDeploymentArea {
		get {
			if (CurrentSide != null && CurrentSide.Scout.HasValue)
				return true;
			MapSquare[] deploymentSquares = Army != null ? Army.DeploymentSquares : null;
			return deploymentSquares != null && Squares.All(x => deploymentSquares.Contains(x));
		}
	}

	/// <summary>
	/// The squares the unit would hold with its front on square, facing direction.
	/// </summary>
	private MapSquare[] SquaresFor(MapSquare square, Direction45 direction)
	{
		if (Length < 2)
			return new MapSquare[] { square };
		return new MapSquare[] { square, GetSquareAt(square.Position - direction.Delta) };
	}

	/// <summary>
	/// True when the unit fits there: every square exists, can be crossed by the unit, and holds no other unit.
	/// </summary>
	public bool CanBePlacedIn(MapSquare square, Direction45 direction)
	{
		if (square == null)
			return false;
		foreach (MapSquare s in SquaresFor(square, direction)) {
			if (s == null || !s.CanBeCrossedBy(this))
				return false;
			if (s.Units != null ? s.Units.Any(x => x != this) : (GameState.GetUnitAt(s.Position) ?? this) != this)
				return false;
		}
		return true;
	}

	/// <summary>
	/// CanBePlacedIn, with every square in the army's deployment area (anywhere for a scout).
	/// </summary>
	public bool CanBeDeployedAt(MapSquare square, Direction45 direction)
	{
		if (!CanBePlacedIn(square, direction))
			return false;
		if (CurrentSide != null && CurrentSide.Scout.HasValue)
			return true;
		MapSquare[] deploymentSquares = Army != null ? Army.DeploymentSquares : null;
		return deploymentSquares != null && SquaresFor(square, direction).All(x => deploymentSquares.Contains(x));
	}

	#endregion

	#region Turn state

	/// <summary>
	/// Order slot index, or OrderAction's special/bluff markers; null without an order.
	/// </summary>
	[XmlGameProperty]
	public int? Order { get; set; }

	[XmlGameProperty]
	public bool IsOrderCharmed { get; set; }

	[XmlGameProperty]
	public bool IsActivated { get; set; }

	[XmlGameProperty]
	public bool HasMoved { get; set; }

	[XmlGameProperty]
	public int MovementsDone { get; set; }

	[XmlGameProperty]
	public bool MustStop { get; set; }

	[XmlGameProperty]
	public bool HasFired { get; set; }

	[XmlGameProperty]
	public bool HasFiredOnTheMove { get; set; }

	[XmlGameProperty]
	public bool HasFiredWithConsumables { get; set; }

	[XmlGameProperty]
	public bool HasAssaulted { get; set; }

	[XmlGameProperty]
	public bool HasFlipped { get; set; }

	[XmlGameProperty]
	public bool WasShotByOpportunityFire { get; set; }

	[XmlGameProperty]
	public bool IsFixed { get; set; }

	[XmlGameProperty]
	public bool IsFrozen { get; set; }

	[XmlGameProperty]
	public bool IsDead { get; set; }

	public bool IsDeployedByDesign { get; set; }

	public bool IsRetreating { get; set; }

	public bool IsGhost { get; set; }

	public virtual int AvailableMovements {
		get { return CurrentSide == null ? 0 : Math.Max(0, CurrentSide.Movements - MovementsDone); }
	}

	/// <summary>
	/// Can fire at a moving enemy: a unit watching on its opportunity fire side, or one not yet
	/// activated that has neither moved, fired nor assaulted.
	/// </summary>
	public bool HasOpportunityFire {
		get {
			return !IsDestroyed && !IsNpc && !HasFired && !HasAssaulted
				&& (CurrentSide.OpportunityFire == true || (!IsActivated && !HasMoved));
		}
	}

	public ActionEnumerator<MovementAction> MovementEnumerator {
		get {
			if (UnitType == UnitType.INFANTRY)
				return new InfantryMovementEnumerator(this);
			return new VehicleMovementEnumerator(this);
		}
	}

	/// <summary>
	/// Clears the state of one turn (orders, activation, moves, fire).
	/// </summary>
	public void Reset()
	{
		Order = null;
		IsOrderCharmed = false;
		IsActivated = false;
		HasMoved = false;
		MovementsDone = 0;
		MustStop = false;
		HasFired = false;
		HasFiredOnTheMove = false;
		HasFiredWithConsumables = false;
		HasAssaulted = false;
		HasFlipped = false;
		WasShotByOpportunityFire = false;
		foreach (UnitWeapon weapon in FindAll<UnitWeapon>(null, null, true))
			weapon.HasFired = false;
	}

	/// <summary>
	/// Reset, and clears what one battle left on the unit (suppression, sticky bombs, its kills).
	/// Damage, wounds and death stay.
	/// </summary>
	public void HardReset()
	{
		Reset();
		SuppressedCount = 0;
		StickyBombs = null;
		StickyBombers = null;
		Kills = new int[4];
		IsFrozen = false;
	}

	#endregion

	#region Combat state

	[XmlGameProperty]
	public int SuppressedCount { get; set; }

	/// <summary>
	/// Count of each DamageMarker (index = (int)DamageMarker); null while the unit has none.
	/// </summary>
	[XmlGameProperty]
	public int[] DamageMarkers { get; set; }

	public int GetDamageMarker(DamageMarker marker)
	{
		return DamageMarkers == null ? 0 : DamageMarkers[(int)marker];
	}

	public void AssignDamageMarker(DamageMarker marker)
	{
		if (DamageMarkers == null)
			DamageMarkers = new int[Enum.GetValues(typeof(DamageMarker)).Length];
		DamageMarkers[(int)marker]++;
	}

	public void RemoveDamageMarker(DamageMarker marker)
	{
		if (DamageMarkers == null || DamageMarkers[(int)marker] == 0)
			return;
		DamageMarkers[(int)marker]--;
		if (DamageMarkers.All(x => x == 0))
			DamageMarkers = null;
	}

	/// <summary>
	/// How hard a damage marker would hit this unit: a marker it already carries, or destruction,
	/// destroys it and rates highest; the others rate by their order.
	/// </summary>
	public int GetDamageMarkerRating(DamageMarker marker)
	{
		if (marker == DamageMarker.DESTRUCTION || GetDamageMarker(marker) > 0)
			return (int)DamageMarker.DESTRUCTION;
		return (int)marker;
	}

	[XmlGameProperty]
	public UnitWeapon[] StickyBombs { get; set; }

	[XmlGameProperty]
	public Unit[] StickyBombers { get; set; }

	private int[] kills = new int[4];
	private int[] killStats = new int[4];

	/// <summary>
	/// Units killed in this battle by type: UnitType values, and 3 for heroes.
	/// </summary>
	[XmlGameProperty]
	public int[] Kills {
		get { return kills; }
		set { kills = value ?? new int[4]; }
	}

	/// <summary>
	/// Kills of earlier battles of a campaign, by the same index as Kills.
	/// </summary>
	[XmlGameProperty]
	public int[] KillStats {
		get { return killStats; }
		set { killStats = value ?? new int[4]; }
	}

	public void AddKill(Unit killed)
	{
		Kills[killed.IsHero ? 3 : (int)killed.UnitType]++;
	}

	/// <summary>
	/// Fame of the unit: all its kills.
	/// </summary>
	public int Kudos {
		get { return Kills.Sum() + KillStats.Sum(); }
	}

	#endregion

	#region Weapons and options

	/// <summary>
	/// The recruitment options bought on the unit's tile that its type may use, of the asked kinds;
	/// used-up consumables and weapons are left out, and so are locked options (a prize not won yet).
	/// </summary>
	public List<RecruitmentOption> GetUsableRecruitmentOptions(bool consumables, bool traits, bool weapons)
	{
		RecruitmentTile tile = FindAncestor<RecruitmentTile>();
		if (tile == null)
			return new List<RecruitmentOption>();
		return tile.RecruitmentOptions.FindAll(x => !x.IsLocked &&
			((consumables && x.Type == RecruitmentOptionType.CONSUMABLE && x.Count > 0)
			|| (traits && x.Type == RecruitmentOptionType.TRAIT)
			|| (weapons && x.Type == RecruitmentOptionType.WEAPON && x.Count > 0))
			&& (x.UsableByUnitType == null || x.UsableByUnitType[(int)UnitType]));
	}

	/// <summary>
	/// The weapons of the current side.
	/// </summary>
	public List<UnitWeapon> UsableWeapons_OnlyPrimary {
		get { return CurrentSide != null ? CurrentSide.Weapons : new List<UnitWeapon>(); }
	}

	/// <summary>
	/// The weapons of the current side, then those of the usable consumable and weapon options.
	/// </summary>
	public List<UnitWeapon> UsableWeapons {
		get {
			List<UnitWeapon> result = UsableWeapons_OnlyPrimary;
			foreach (RecruitmentOption option in GetUsableRecruitmentOptions(true, false, true)) {
				foreach (UnitWeapon weapon in option.FindAll<UnitWeapon>(null, null, true)) {
					weapon.Unit = this;
					result.Add(weapon);
				}
			}
			return result;
		}
	}

	#endregion

	#region AI

	public double AIStrength { get; set; }
	public double AIImportance { get; set; }
	public double AIOrderSelectionPriority { get; set; }
	public double AIOrderSortingPriority { get; set; }
	public AIUnitRole AIUnitRole { get; set; }
	public bool AIIsTarget { get; set; }
	public bool AIIsLeader { get; set; }
	public bool AIIsAntiTank { get; set; }
	public bool AIIsSniper { get; set; }
	public bool AIIsMortar { get; set; }
	public bool AIIsNearObjective { get; set; }
	public Unit AIDefensiveTarget { get; set; }

	#endregion

	#region XML

	public override void LoadFromXml(XmlNode rootNode, XmlGameEntity root, bool loadChildren, bool isEditMode)
	{
		base.LoadFromXml(rootNode, root, loadChildren, isEditMode);

		frontSide = backSide = null;
		if (X.HasValue && Y.HasValue) {
			squarePosition = new MapPoint(X.Value, Y.Value, Offset_x ?? Offset ?? 0, Offset_y ?? Offset ?? 0);
			square = null;
		}
	}

	public override bool OnBeforeAddToXml(XmlNode node)
	{
		MapPoint position = GetPosition();
		if (position == null) {
			X = Y = Offset_x = Offset_y = Offset = null;
		} else {
			X = position.X;
			Y = position.Y;
			Offset = null;
			Offset_x = position.Offset_x == 0 ? null : (int?)position.Offset_x;
			Offset_y = position.Offset_y == 0 ? null : (int?)position.Offset_y;
		}
		return base.OnBeforeAddToXml(node);
	}

	#endregion
}
