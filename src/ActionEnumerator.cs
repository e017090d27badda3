/*
 * Base for per-unit action enumerators: subclasses pass each action they find to a callback, and
 * the helpers collect every action into a list, either typed or as PlayerAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public abstract class ActionEnumerator<T> : PlayerActionEnumerator {

		public ActionEnumerator (Unit unit) {
		Unit = unit;
	}

						public Unit Unit {get; protected set;}
	/// <summary>
	/// Read through Unit on each access, so it follows the unit's current GameState.
	/// </summary>
	public GameState Map { get {return Unit.GameState;} }

	public abstract void EnumerateActions (FoundActionDelegate onFoundAction, Boolean checkContext = true);

		public List<T> EnumerateAsList(Boolean checkContext = true) {
		var l = new List<T>();
		// This callback always returns true, so no action is cut off.
		EnumerateActions(action=>{l.Add(action);return true;}, checkContext);
		return l;
	}

		public List<PlayerAction> EnumeratePlayerActions(Boolean checkContext = true) {
		return new List<T>(EnumerateAsList(checkContext)).Cast<PlayerAction>().ToList();
	}

		/// <summary>
		/// Returning false from the callback tells the enumerator to stop searching.
		/// </summary>
		public delegate Boolean FoundActionDelegate(T action);
}
