/*
 * Builds, checks and applies one army's orders for a turn. The orders are held as three unit
 * arrays: regular orders indexed by order number, and packed lists of special and bluff orders.
 * ReInit fills the arrays from each unit's current Order, and IsValid compares their sizes and
 * empty slots with the army's counts and limits. DoAction then writes them back onto the units and
 * the army before the base class registers the action.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class OrderAction : PlayerAction
{
	/// <summary>
	/// Sentinel values stored in Unit.Order; any non-negative value is a slot index into Orders.
	/// </summary>
	public const int SPECIAL_ORDER = -2;
	public const int BLUFF_ORDER = -1;
	public const int MAX_ORDERS_COUNT = 10;
	public const int MAX_SPECIAL_ORDERS_COUNT = 2;
	public const int MAX_BLUFF_ORDERS_COUNT = 2;

	/// <summary>
	/// Leaves GameState unset, and ReInit returns at once in that state.
	/// </summary>
	public OrderAction()
	{
	}

	public OrderAction(Army army)
		: base(army.FindAncestor<GameState>())
	{
		Army = army;
		ReInit();
	}

	public OrderAction(GameState gamestate)
		: base(gamestate)
	{
		Army = GameState.CurrentTurnArmy;
		ReInit();
	}

	public OrderAction(GameState gamestate, PlayerSide armySide)
		: base(gamestate)
	{
		Army = GameState.Armies[(int)armySide];
		ReInit();
	}

	static HashSet<string> xmlChildTags = new HashSet<string>();
	public override HashSet<string> XmlChildTags
	{
		get { return xmlChildTags; }
	}

	public override string XmlTag
	{
		get { return "ORDERACTION"; }
	}

	public override PlayerActionType ActionType
	{
		get { return PlayerActionType.ORDER; }
	}

	[XmlGameProperty]
	public Unit[] Orders
	{
		get;
		private set;
	}

	[XmlGameProperty]
	public Unit[] SpecialOrders
	{
		get;
		private set;
	}


	[XmlGameProperty]
	public Unit[] PersonalOrders
	{
		get;
		private set;
	}

	[XmlGameProperty]
	public Unit[] BluffOrders
	{
		get;
		private set;
	}

	public int MissingOrder { get; private set; }
	public Unit MissingPersonalOrder { get; private set;	}

	[XmlGameProperty]
	public Army Army { get; set; }

	/// <summary>
	/// Regular slots start at min(count, 10) and grow to fit the highest order index found: with
	/// three orderable units but one unit holding Order 4, the array gets length 5. Special and
	/// bluff units are packed in the order Army.Units lists them, and each array grows by one slot
	/// once its first size is used up.
	/// </summary>
	public void ReInit()
	{
		if (GameState == null)
		{
			return;
		}

		var regularOrders = new Unit[Math.Min(Army.GetOrders(true, true, false, false, false).Count, MAX_ORDERS_COUNT)];
		var specialOrders = new Unit[Army.GetOrders(false, false, true, false, false).Count];
		// One extra bluff slot is added unless IgnoreBaseBluffOrder is set, and the total is
		// capped at two, so with no bluff-capable units and the extra slot kept the array has
		// length 1.
		var bluffOrders = new Unit[Math.Min(Army.GetOrders(false, false, false, true, false).Count + (GameState.IgnoreBaseBluffOrder ? 0 : 1), MAX_BLUFF_ORDERS_COUNT)];

		int nextBluff = 0;
		int nextSpecial = 0;
		foreach (var unit in Army.Units)
		{
			if (unit.Order.HasValue)
			{
				if (unit.Order == SPECIAL_ORDER)
				{
					if (nextSpecial >= specialOrders.Length)
						Array.Resize(ref specialOrders, nextSpecial + 1);

					specialOrders[nextSpecial++] = unit;
				}
				else if (unit.Order == BLUFF_ORDER)
				{
					if (nextBluff >= bluffOrders.Length)
						Array.Resize(ref bluffOrders, nextBluff + 1);

					bluffOrders[nextBluff++] = unit;
				}
				else
				{
					if (unit.Order >= regularOrders.Length)
						Array.Resize(ref regularOrders, unit.Order.Value + 1);

					regularOrders[unit.Order.Value] = unit;
				}
			}
		}

		Orders = regularOrders;
		SpecialOrders = specialOrders;
		BluffOrders = bluffOrders;
	}

	/// <summary>
	/// Each read resets MissingOrder and MissingPersonalOrder and may set one of them, so read them
	/// after IsValid. Size checks run first, then empty-slot checks, then the personal order check,
	/// and the first failure found is returned.
	/// </summary>
	public OrderActionValidation IsValid
	{
		get
		{
			MissingOrder = 0;
			MissingPersonalOrder = null;

			var validOrders = Army.GetOrders(true, true, false, false, false);
			if (Orders != null && Orders.Length > Math.Min(validOrders.Count, MAX_ORDERS_COUNT))
			{
				return OrderActionValidation.TOO_MANY_ORDERS;
			}

			var validSpecialOrders = Army.GetOrders(false, false, true, false, false);
			if (SpecialOrders != null && SpecialOrders.Length > Math.Min(validSpecialOrders.Count, MAX_SPECIAL_ORDERS_COUNT))
			{
				return OrderActionValidation.TOO_MANY_SPECIAL_ORDERS;
			}

			var validBluffOrders = Army.GetOrders(false, false, false, true, false);
			if (BluffOrders != null && BluffOrders.Length > Math.Min(validBluffOrders.Count + (GameState.IgnoreBaseBluffOrder ? 0 : 1), MAX_BLUFF_ORDERS_COUNT))
			{
				return OrderActionValidation.TOO_MANY_BLUFF_ORDERS;
			}

			var minRequiredOrdersCount = Orders != null ? Orders.Length : 0;
			var minRequiredSpecialOrdersCount = SpecialOrders != null ? SpecialOrders.Length : 0;
			var minRequiredBluffOrdersCount = BluffOrders != null ? BluffOrders.Length : 0;
			var avaiableUnits = Army.Units.FindAll(x => x.IsOnBoard && !x.CurrentSide.IsWreck && !x.IsNpc); // In order to be valid, an action has to contain enough orders
			// Only as many leading slots must be filled as there are units on board, not wrecked
			// and not NPC. Special slots use what the regular slots leave, and bluff slots use
			// what both leave. With 4 such units, 3 regular slots and 2 special slots, all 3
			// regular slots and min(2, 1) = 1 special slot are checked, and no bluff slot.
			if (Orders != null)
			{
				for (int i = 0; i < Math.Min(Orders.Length, avaiableUnits.Count); i++)
				{
					if (Orders[i] == null)
					{
						MissingOrder = i;
						return OrderActionValidation.MISSING_ORDER;
					}
				}
			}

			if (SpecialOrders != null)
			{
				for (int i = 0; i < Math.Min(SpecialOrders.Length, avaiableUnits.Count - minRequiredOrdersCount); i++)
				{
					if (SpecialOrders[i] == null)
					{
						// MissingOrder holds the index inside the array whose case is returned,
						// not a regular order number.
						MissingOrder = i;
						return OrderActionValidation.MISSING_SPECIAL_ORDER;
					}
				}
			}

			if (BluffOrders != null)
			{
				for (int i = 0; i < Math.Min(BluffOrders.Length, avaiableUnits.Count - minRequiredOrdersCount - minRequiredSpecialOrdersCount); i++)
				{
					if (BluffOrders[i] == null)
					{
						MissingOrder = i;
						return OrderActionValidation.MISSING_BLUFF_ORDER;
					}
				}
			}

			// But if a personal order exists, all units with this order must be orderd!
			var unitsWithPersonalOrders = Army.GetOrders(false, true, false, false, false);
			foreach (Unit unitWithPersonalOrder in unitsWithPersonalOrders)
			{
				if (Orders != null && !Orders.Contains(unitWithPersonalOrder))
				{
					MissingPersonalOrder = unitWithPersonalOrder;
					return OrderActionValidation.MISSING_PERSONAL_ORDER;
				}
			}

			return OrderActionValidation.OK;
		}
	}

	/// <summary>
	/// ResetOrders runs first so that units left out of the arrays lose any earlier order, and a
	/// null slot orders no one. The arrays themselves are then assigned to the Army by reference.
	/// </summary>
	public override bool DoAction(bool mustRegister)
	{
		// First, reset all orders
		Army.ResetOrders();

		// Special orders
		if (SpecialOrders != null)
		{
			foreach (var unit in SpecialOrders)
			{
				if (unit != null)
				{
					unit.Order = SPECIAL_ORDER;
				}
			}
		}

		// Bluff orders
		if (BluffOrders != null)
		{
			foreach (var u in BluffOrders)
			{
				if (u != null)
				{
					u.Order = BLUFF_ORDER;
				}
			}
		}

		// Regular orders
		if (Orders != null)
		{
			for (int i = 0; i < Orders.Length; i++)
			{
                if (Orders[i] != null)
                {
                    Orders[i].Order = i;
                }
			}
		}

		Army.BluffOrders = BluffOrders;
		Army.SpecialOrders = SpecialOrders;
		Army.Orders = Orders;

		return base.DoAction(mustRegister);
	}

	/// <summary>
	/// Clears every order in the army rather than restoring the orders that were set before
	/// DoAction.
	/// </summary>
	public override bool UndoAction(bool mustRegister)
	{
		Army.ResetOrders();

		return base.UndoAction(mustRegister);
	}
}
