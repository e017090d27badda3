/*
 * Pairs an action with a score, and combines a list of such scores into one weighted total
 * credited to the best-scored action.
 */
using System;
using System.Collections.Generic;

public class ActionValue : IComparable<ActionValue> {
	public ActionValue () {
	}

		public PlayerAction Action;
	public Double Value;
	
	public int CompareTo (ActionValue b) {
		// The comparison is reversed, comparing b against this, so List.Sort orders values from
		// highest to lowest.
		return b.Value.CompareTo(Value);
	}
}

public class ActionValueList {
	public ActionValueList () {
		ActionValues = new List<ActionValue>();
	}

	public List<ActionValue> ActionValues {get; set;}

	public void Sort() {
	}
	
	public ActionValue GetValue(Double[] weights = null)
	{
		// With weights, only the top min(weights, count) values are summed: values 5, 3, 1 with
		// weights {1, 0.5} give 5 + 1.5 = 6.5, credited to the action scored 5.
		var count = weights == null ? ActionValues.Count : Math.Min(weights.Length, ActionValues.Count);
		ActionValues.Sort();
		var value = 0.0;
		for (var i = 0; i < count; i++)
			value += ActionValues[i].Value * (weights == null ? 1 : weights[i]);
		// A total of zero or less yields an empty ActionValue with a null Action and Value 0.
		if (value > 0) return new ActionValue {Action = ActionValues[0].Action, Value = value};
		return new ActionValue ();
	}
}
