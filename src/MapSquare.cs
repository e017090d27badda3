/*
 * Models one square of the map: its terrain and the combat values derived from it, its movement
 * and line-of-sight links to other squares, the ZOC owners for each side, the units on it and any
 * smoke. Terrain-derived defaults come from the Default* properties and are reapplied whenever
 * TerrainType is set. Links loaded from LINK children replace the shared default links built from
 * the Direction45 deltas. GetAdjacentSquares combines those links with the per-instance mapLinks
 * and resolves their offsets through the ancestor GameState. Equality and hashing use the square's
 * position only.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

public class MapSquare : MapEntity, Positionable, System.IEquatable<MapSquare> {

	private static HashSet<string> xmlChildTags = new HashSet<string>(new string[]{});
    private MapTerrainType terrainType;
    /// <summary>
    /// Indexed by (int)PlayerSide, so side values must be 0 or 1. Each set holds that side's units
    /// listed as ZOC owners of this square.
    /// </summary>
    public HashSet<Unit>[] ZocOwners = {new HashSet<Unit>(), new HashSet<Unit>()};
    /// <summary>
    /// Stays null unless LoadFromXml finds LINK children. While it is null, GetBaseLinks falls back
    /// to DefaultLinks.
    /// </summary>
    public List<MapLink> baseMapLinks = null;
    /// <summary>
    /// Keyed by destination position. It must be assigned before AddLinkTo or GetAdjacentSquares
    /// run.
    /// </summary>
    public Dictionary<MapPoint, MapLink> mapLinks;
    public Dictionary<MapPoint, MapLOSPenalty> mapLOSPenalties;
    public HashSet<MapPoint> losBlocks;
    public MapLOSPenalty[] baseMapLOSPenalties = null;
    public static MapLink[] DefaultLinks;

	public MapSquare() {
	}

    /// <summary>
    /// Builds one MOVEMENT link per Direction45 delta, once for the whole type. Every square
    /// without LINK children shares these same instances.
    /// </summary>
    static MapSquare() {
        DefaultLinks = new MapLink[Direction45.deltas.Length];
        for (var i = 0; i < Direction45.deltas.Length; i++) {
            DefaultLinks[i] = new MapLink(Direction45.deltas[i], "MOVEMENT");
        }
    }

    public override HashSet<string> XmlChildTags {
		get {
			return xmlChildTags;
		}
	}

    public override string XmlTag {
        get { return "MAPSQUARE"; }
    }

    public override MapTerrainType DefaultTerrainType {
        get {
            return MapTerrainType.CLEAR;
        }
    }

    public override int Zorder {
        get { return 3; }
    }

    [XmlGameProperty(TagName = "TYPE", Priority = -1, DefaultProperty = "DefaultTerrainType")]
    public override MapTerrainType TerrainType {
        get { return terrainType; }
        // Overwrites DefenseBonus, MustStop, LOSPenalty and RestrictPenaltyToTargetTypes with the
        // new terrain's defaults, so custom values for them must be assigned after the terrain.
        set {
            terrainType = value;
            DefenseBonus = DefaultDefenseBonus;
            MustStop = DefaultMustStop;
            LOSPenalty = DefaultLOSPenalty;
            RestrictPenaltyToTargetTypes = DefaultRestrictPenaltyToTargetTypes;
        }
    }

    [XmlGameProperty(DefaultProperty = "DefaultDefenseBonus")]
    public int DefenseBonus { get; set; }

    [XmlGameProperty(DefaultProperty = "DefaultMustStop")]
    public bool MustStop { get; set; }

    [XmlGameProperty(DefaultProperty = "DefaultLOSPenalty")]
    public int LOSPenalty { get; set; }

    [XmlGameProperty(DefaultProperty = "DefaultRestrictPenaltyToTargetTypes")]
    public bool[] RestrictPenaltyToTargetTypes { get; set; }

    [XmlGameProperty]
    public bool OpportunityFire { get; set; }

    [XmlGameProperty]
    public Direction45 Shift { get; set; }

    [XmlGameProperty]
    public int[] Rails { get; set; }

    [XmlGameProperty]
    public bool[] IsCrossableBy { get; set; }

    [XmlGameProperty]
    public int[] SmokeValues { get; set; }

    [XmlGameProperty]
    public UnitWeapon[] SmokeWeapons { get; set; }

    public int OwnerCount { get; set; }

    public bool Equals(MapSquare other) {
        return Position.Equals(other.Position);
    }

    public override bool Equals(object obj) {
        var other = obj as MapSquare;
        return (other != null) ? Equals(other) : false;
    }

    public override int GetHashCode() {
        return Position.GetHashCode();
    }

    public int DefaultDefenseBonus {
        get {
            return TerrainType.GetDefaultDefenseBonus();
        }
    }

    public bool DefaultMustStop {
        get {
            return terrainType == MapTerrainType.BOCAGE;
        }
    }	

    /// <summary>
    /// Each LINK child is loaded into a MapLink created with a null delta, and each LOSPENALTY
    /// child into a MapLOSPenalty. When a kind has no children, its field is left unchanged.
    /// </summary>
    public override void LoadFromXml(XmlNode rootNode, XmlGameEntity root, bool loadChildren, bool isEditMode) {
        base.LoadFromXml(rootNode, root, loadChildren, isEditMode);
        var linkNodes = rootNode.SelectNodes("LINK");
        if (linkNodes != null && linkNodes.Count > 0) {
            baseMapLinks = new List<MapLink>();
            for (var i = 0; i < linkNodes.Count; i++) {
                var mapLink = new MapLink((MapPoint) null, "MOVEMENT");
                mapLink.LoadFromXml(linkNodes[i]);
                baseMapLinks.Add(mapLink);
            }
        }
        var mapLOSPenaltyNodes = rootNode.SelectNodes("LOSPENALTY");
        if (mapLOSPenaltyNodes != null && mapLOSPenaltyNodes.Count > 0) {
            baseMapLOSPenalties = new MapLOSPenalty[mapLOSPenaltyNodes.Count];
            for (var i = 0; i < baseMapLOSPenalties.Length; i++) {
                var mapLOSPenalty = new MapLOSPenalty(null);
                mapLOSPenalty.LoadFromXml(mapLOSPenaltyNodes[i]);
                baseMapLOSPenalties[i] = mapLOSPenalty;
            }
        }
    }

    /// <summary>
    /// Rotates the loaded link deltas in micro units by mapping (x, y) to (-y, x): (2,0) becomes
    /// (0,2), and (0,2) becomes (-2,0). The shared DefaultLinks are not touched.
    /// </summary>
    public override void RotateClockwise() {
        base.RotateClockwise();
        if (baseMapLinks != null) {
            foreach (var baseMapLink in baseMapLinks) {
                baseMapLink.delta = MapPoint.FromMicro(- baseMapLink.delta.Micro_y, baseMapLink.delta.Micro_x);
            }
        }
        if (baseMapLOSPenalties != null) {
            foreach (var baseMapLOSPenalty in baseMapLOSPenalties) {
                baseMapLOSPenalty.RotateClockwise();
            }
        }
    }

    public MapLink[] GetBaseLinks() {
        // The default array is returned as is and is shared across squares, while loaded links are
        // copied into a new array.
        return (baseMapLinks == null) ? DefaultLinks : baseMapLinks.ToArray();
    }

    public void AddLinkTo(MapSquare destination, string type) {
        // Keeps the first link recorded for a destination, so later calls with another type are
        // ignored.
        if (!mapLinks.ContainsKey(destination.Position)) {
            mapLinks[destination.Position] = new MapLink(this, destination, type);
        }
    }

    public void AddLosBlockTo (MapSquare destination) {
        if (!losBlocks.Contains(destination.Position)) {
            losBlocks.Add(destination.Position);
        }
    }

    public MapBuilding Building {
        get {
            // Without a parent, a debug message is logged and null is returned. A parent whose tag
            // is not MAPBUILDING also gives null.
            if (this.Parent == null) {
                Debug.Log("AHIAHI!");
                return null;
            }
            return (this.Parent.XmlTag == "MAPBUILDING") ? (MapBuilding) this.Parent : null;
        }
    }

    public GameState GameState {
        get {
            return this.FindAncestor<GameState>();
        }
    }

    public bool[] DefaultRestrictPenaltyToTargetTypes {
        get {
            // Only wheatfield gets a value: a fresh array in which just the first target type is
            // flagged. Every other terrain returns null.
            return (TerrainType == MapTerrainType.WHEATFIELD) ? new bool[3] {true, false, false} : null;
        }
    }

    public bool CanBeCrossedBy(Unit unit) {
        // An explicit IsCrossableBy array, indexed by unit type, overrides every terrain rule
        // below.
        if (IsCrossableBy != null) {
            return IsCrossableBy[(int) unit.UnitType];
        }
        switch (terrainType) {
            // Sea and river depend on whether the unit's current side is amphibious, not on the
            // unit's type.
            case MapTerrainType.SEA:
                return unit.CurrentSide.Amphibious;
            case MapTerrainType.RIVER:
                return unit.CurrentSide.Amphibious;
            case MapTerrainType.BOCAGE:
                return (unit.UnitType == UnitType.INFANTRY);
            case MapTerrainType.DEEPFOREST:
                return (unit.UnitType == UnitType.INFANTRY);
            case MapTerrainType.ROOM:
                return (unit.UnitType == UnitType.INFANTRY);
            case MapTerrainType.SWAMP:
                return (unit.UnitType == UnitType.INFANTRY);
            case MapTerrainType.MUD:
                return (unit.UnitType != UnitType.VEHICLE);
            case MapTerrainType.RUINE:
                return (unit.UnitType != UnitType.VEHICLE);
            default:
                return true;
        }
    }

    public bool CanBeCrossedBy2(UnitType ut) {
        if (IsCrossableBy != null) {
            return IsCrossableBy[(int) ut];
        }
        // Unlike CanBeCrossedBy, no side is available here, so SEA and RIVER fall through to the
        // default and return true.
        switch (terrainType) {
            case MapTerrainType.BOCAGE:
                return (ut == UnitType.INFANTRY);
            case MapTerrainType.DEEPFOREST:
                return (ut == UnitType.INFANTRY);
            case MapTerrainType.ROOM:
                return (ut == UnitType.INFANTRY);
            case MapTerrainType.SWAMP:
                return (ut == UnitType.INFANTRY);
            case MapTerrainType.MUD:
                return (ut != UnitType.VEHICLE);
            case MapTerrainType.RUINE:
                return (ut != UnitType.VEHICLE);
            default:
                return true;
        }
    }


    public int DefaultLOSPenalty {
        get {
            // Bocage and room give 100, ruins give 2, wheatfield and both forest kinds give 1, and
            // bushes and every other terrain give 0.
            switch (terrainType) {
                case MapTerrainType.BOCAGE:
                    return 100;
                case MapTerrainType.WHEATFIELD:
                    return 1;
                case MapTerrainType.BUSHES:
                    return 0;
                case MapTerrainType.DEEPFOREST:
                    return 1;
                case MapTerrainType.FOREST:
                    return 1;
                case MapTerrainType.ROOM:
                    return 100;
                case MapTerrainType.RUINE:
                    return 2;
                default:
                    return 0;
            }
        }
    }

    public void ClearZoc() {
        ZocOwners[0].Clear();
        ZocOwners[1].Clear();
    }

    public void AddZocOwner(Unit unit) {
        // Units are filed under their PlayerSide index. Adding the same unit twice for one side
        // stores it once, because the collection is a HashSet.
        ZocOwners[(int)unit.PlayerSide].Add(unit);
    }

    public bool SharesZocOwnerWith(MapSquare other) {
        // True when either side has at least one unit in both squares' ZOC sets.
        return SharesZocOwnerWith(other, PlayerSide.GERMAN) || SharesZocOwnerWith(other, PlayerSide.ALLIES);
    }

    public bool SharesZocOwnerWith(MapSquare other, PlayerSide side) {
        return ZocOwners[(int)side].Overlaps(other.ZocOwners[(int) side]);
    }

	public float DefensiveHeat { get; set; }

	public float OffensiveHeat { get; set; }

    public PlayerSide Owner { get; set; }

    public float OwnerDepth { get; set; }

    /// <summary>
    /// Returns the larger axis difference in whole squares, halving each micro difference with
    /// truncation. Example: micro positions (10,4) and (3,8) give differences 7 and 4, which halve
    /// to 3 and 2, so the result is 3.
    /// </summary>
    public int GetDistanceFrom(MapSquare b) {
        var delta = this.Position - b.Position;
        var dx = System.Math.Abs(delta.Micro_x);
        var dy = System.Math.Abs(delta.Micro_y);
        return System.Math.Max(dx / 2, dy / 2);
    }

    public Unit Unit {
        get {
            // Returns the first entry of Units, or null when the list is empty. Units must already
            // be assigned.
            return (Units.Count > 0) ? Units[0] : null;
        }
    }

    /// <summary>
    /// Explicit link destinations come first. Then each base link delta is added to this position
    /// and looked up in the ancestor GameState. Null results and squares already listed, compared
    /// by position, are skipped.
    /// </summary>
    public List<MapSquare> GetAdjacentSquares() {
        var adjacentSquares = new List<MapSquare>();
        foreach (var mapLink in this.mapLinks.Values) {
            adjacentSquares.Add(mapLink.destination);
        }
        foreach (var baseLink in GetBaseLinks()) {
            var adjacentSquare = this.GameState.GetMapSquareAt(Position + baseLink.delta);
            if (adjacentSquare != null && !adjacentSquares.Contains(adjacentSquare)) {
                adjacentSquares.Add(adjacentSquare);
            }
        }
        return adjacentSquares;
    }

    public List<Unit> Units { get; set; }

    public MapPoint GetPosition() {
        return this.position;
    }

    /// <summary>
    /// SmokeValues and SmokeWeapons are parallel arrays in which index i of one belongs to index i
    /// of the other. Both are rebuilt together, with the new entry at the end.
    /// </summary>
    public void AddSmoke(UnitWeapon weapon) {
        var smokeValues = (SmokeValues ?? new int[0]).ToList();
        var smokeWeapons = (SmokeWeapons ?? new UnitWeapon[0]).ToList();
        smokeValues.Add(weapon.Smoke.Value);
        smokeWeapons.Add(weapon);
        SmokeValues = smokeValues.ToArray();
        SmokeWeapons = smokeWeapons.ToArray();
    }

    /// <summary>
    /// Reduces each smoke value by its weapon's SmokeIncrement and drops entries that reach zero or
    /// below. For example, values [3,1] with increments of 1 become [2]. Empty results reset both
    /// arrays to null. Returns false only when there was no smoke.
    /// </summary>
    public bool DecreaseSmokes() {
        if (SmokeValues == null) {
            return false;
        }
        var newSmokeValues = new List<int>();
        var newSmokeGuns = new List<UnitWeapon>();
        for (var i = 0; i < SmokeValues.Length; i++) {
            var newValue = SmokeValues[i] - SmokeWeapons[i].SmokeIncrement.Value;
            if (newValue > 0) {
                newSmokeValues.Add(newValue);
                newSmokeGuns.Add(SmokeWeapons[i]);
            }
        }
        SmokeValues = (newSmokeValues.Count > 0) ? newSmokeValues.ToArray() : null;
        SmokeWeapons = (newSmokeGuns.Count > 0) ? newSmokeGuns.ToArray() : null;
        return true;
    }

    /// <summary>
    /// Sums the remaining smoke values, giving 0 when SmokeValues is null.
    /// </summary>
    public int SmokePenalty {
        get {
            var sum = 0;
            if (SmokeValues != null) {
                for(var i = 0; i < SmokeValues.Length; i++) {
                    sum += SmokeValues[i];
                }
            }
            return sum;
        }
    }
}
