/*
 * Holds one queued action as an XML string plus its id, side, type and subject, and rebuilds a
 * live PlayerAction from that string on demand.
 */
using System;
using System.Collections.Generic;

public class ActionRecord : XmlGameEntity {

	public ActionRecord() {
	}
	
			private static HashSet<String> xmlChildTags = new HashSet<String>(new String[0]);
	
	public override HashSet<String> XmlChildTags {
		get {
			return xmlChildTags;
		}
	}
	
	public override String XmlTag {
		get {
			return "ACTIONRECORD";
		}
	}
	
			[XmlGameProperty]
	public String XmlString { get; set; }

	[XmlGameProperty]
	public Int32? ActionId {get; set;}
	
	[XmlGameProperty]
	public PlayerSide PlayerSide{ get; set;}
	
	[XmlGameProperty]
	public Unit Subject { get; set; }
	
	[XmlGameProperty]
	public PlayerActionType ActionType { get; set; }
	
	/// <summary>
	/// Unlike the properties above, this has no XmlGameProperty attribute.
	/// </summary>
	public Boolean HasBeenDone { get; set; }
	
	public PlayerAction GetAction(GameState gameState = null) {
		// Without an explicit state, the GameState above this record is used, and that state's
		// Root is passed to the factory.
		if (gameState == null) gameState = FindAncestor<GameState>();
		var result = (PlayerAction) XmlGameEntityFactory.LoadFromXmlString(XmlString, gameState, gameState.Root);
		return result;
	}

}
