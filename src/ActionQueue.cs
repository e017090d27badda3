/*
 * Keeps a game's action history as ACTIONRECORD children. Each appended action is stored as its
 * XML string together with its side, id, type and subject. Replaying rebuilds each action from its
 * record and runs it, in child order.
 */
using System;
using System.Collections.Generic;

public class ActionQueue : XmlGameEntity {

	public ActionQueue() {
	}
	
	private static HashSet<String> xmlChildTags = new HashSet<String>(new String[]
					{
						"ACTIONRECORD"
					}
	);
	
	public override HashSet<String> XmlChildTags {
		get {
			return xmlChildTags;
		}
	}

			public GameState GameState {
		get {return FindAncestor<GameState>();}
	}

	public List<ActionRecord> Actions {
		get {
			return FindAll<ActionRecord>(null, null, true);
		}
	}

	public override String XmlTag {
		get{ return "ACTIONQUEUE";}
	}
	

	public void AppendAction(PlayerAction action) {
		// Missing side and id are filled in from the owning GameState before serialization, so the
		// stored XML already carries them.
		if (!action.PlayerSide.HasValue) action.PlayerSide = GameState.TurnSide;
		if (!action.ActionId.HasValue) action.ActionId = GameState.ActionCount;
		
		AddChild(new ActionRecord {
			XmlString = action.ToXmlString(),
			ActionId = action.ActionId,
			PlayerSide = action.PlayerSide.Value,
			ActionType = action.ActionType,
			Subject = action.Subject
		}, false);
		
	}

	public void RemoveLastAction() {
		RemoveLastChild();
	}
	public void DoActions(Boolean mustRegister, GameState gameState = null) {
		// Passing a gameState rebuilds the actions against that state instead of the queue's
		// ancestor.
		foreach (var actionRecord in Actions)
			actionRecord.GetAction(gameState).DoAction(mustRegister);
	}
}
