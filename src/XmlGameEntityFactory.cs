/*
 * Maps XML tag names to game entity types and builds entities from XML. The static constructor
 * fills the name-to-type table and derives the reverse type-to-name table from it. LoadFromXml
 * picks the type by the node's tag name and creates it with its parameterless constructor. It
 * attaches the new entity to the parent, then lets the entity read its own contents against the
 * root. LoadFromXmlString parses text and hands its first node to the same path.
 */
using System;
using System.Collections.Generic;
using System.Xml;

public static class XmlGameEntityFactory
{
    static XmlGameEntityFactory()
    {
        typeNames = new Dictionary<Type, string>();
        types = new Dictionary<string, Type>
            {
                { "CAMPAIGN", typeof(Campaign) },
                { "SCENARIO", typeof(Scenario) },
                { "GAMESTATE", typeof(GameState) },
                { "CHATMESSAGE", typeof(ChatMessage) },
                { "ARMY", typeof(Army) },
                { "RECRUITMENT_TILE", typeof(RecruitmentTile) },
                { "RECRUITMENT_SLOT", typeof(RecruitmentSlot) },
                { "RECRUITMENT_OPTION", typeof(RecruitmentOption) },
                { "UNIT", typeof(Unit) },
                { "UNITSIDE", typeof(UnitSide) },
                { "UNITWEAPON", typeof(UnitWeapon) },
                { "ITEM", typeof(Item) },
                { "MAP", typeof(Map) },
                { "MAPTILE", typeof(MapTile) },
                { "MAPSQUARE", typeof(MapSquare) },
                { "MAPBUILDING", typeof(MapBuilding) },
                { "CONDITIONS", typeof(ConditionSet) },
                { "CONDITION", typeof(Condition) },
                { "CONSEQUENCE", typeof(Consequence) },
                { "ACTIONQUEUE", typeof(ActionQueue) },
                { "ACTIONRECORD", typeof(ActionRecord) },
                { "PLAYERACTION", typeof(PlayerAction) },
                { "ENDTURNACTION", typeof(EndTurnAction) },
                { "ORDERACTION", typeof(OrderAction) },
                { "DEPLOYMENTACTION", typeof(DeploymentAction) },
                { "I_MOVEMENTACTION", typeof(InfantryMovementAction) },
                { "V_MOVEMENTACTION", typeof(VehicleMovementAction) },
                { "TRIPODACTION", typeof(TripodAction) },
                { "AMBUSHACTION", typeof(AmbushAction) },
                { "OPPORTUNITYFIREACTION", typeof(OpportunityFireAction) },
                { "STICKYBOMBACTION", typeof(StickyBombAction) },
                { "W_DESTRUCTIONACTION", typeof(WreckDestructionAction) },
                { "B_DESTRUCTIONACTION", typeof(BuildingDestructionAction) },
                { "AREASHOOTINGACTION", typeof(AreaShootingAction) },
                { "SHOOTINGACTION", typeof(ShootingAction) },
                { "ASSAULTACTION", typeof(AssaultAction) },
                { "DICEROLLLIST", typeof(DiceRollList) },
                { "DICEROLL", typeof(DiceRoll) },
                { "TUTORIAL", typeof(TutorialItem) },
                { "ABILITY", typeof(Ability) },
                { "PURCHASEITEM", typeof(PurchaseItem) }
            };

        // A type listed under two tags would keep only the last tag in the reverse table.
        foreach (var kp in types)
            typeNames[kp.Value] = kp.Key;
    }

    public static Dictionary<Type, string> typeNames;
    public static Dictionary<string, Type> types;

    public static XmlGameEntity LoadFromXml(XmlNode xmlNode, XmlGameEntity parent, XmlGameEntity root)
    {
        XmlGameEntity entity = null;
        // Tag names must match exactly, case included; an unknown tag returns null and the node is
        // not read.
        if (types.ContainsKey(xmlNode.Name))
        {
            // Every mapped type needs a public parameterless constructor and must derive from
            // XmlGameEntity, or the call or the cast throws.
            entity = (XmlGameEntity)Activator.CreateInstance(types[xmlNode.Name]);
            // The child is attached before it loads, so it is already in the parent's tree while
            // its own contents are read.
            if (entity != null && parent != null)
                // Load entity into the XML object tree
                parent.AddChild(entity, false, false);
            // Load the entity itself
            entity.LoadFromXml(xmlNode, root, true, false);
        }
        return entity;
    }

    public static XmlGameEntity LoadFromXmlString(String sXml, XmlGameEntity parent, XmlGameEntity root)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(sXml);
        // The entity element must be the document's first node; if a declaration or comment comes
        // first, its name matches no tag and null is returned.
        return LoadFromXml(doc.FirstChild, parent, root);
    }
}
