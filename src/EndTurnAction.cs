/*
 * Works out what ending the current step does to the game and then applies it.
 * RecalculateConsequences copies phase, turn and activation counters from GameState into the
 * Consequence_ properties, and the phase handlers advance them without touching GameState. The
 * handlers chain into each other: deploy leads to order, order to activation, activation to
 * supply, and supply to the next turn's order phase. During supply, pending NPC moves and sticky
 * bomb shots come out one at a time, and DoAction runs each and recalculates. DoAction then writes
 * the result into GameState and checks victory, berserk and charm. UndoAction restores the values
 * kept in the _Before and Winner*Before properties.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using JsonFx.Json;
using UnityEngine;

public class EndTurnAction : PlayerAction
{
    public EndTurnAction() : base() { }

    public EndTurnAction(GameState gameState) : base(gameState)
    {
        RecalculateConsequences();
    }


    public override string XmlTag
    {
        get { return "ENDTURNACTION"; }
    }

    public override PlayerActionType ActionType { get { return PlayerActionType.ENDTURN; } }

    public int Consequence_TurnCount { get; private set; }

    public PlayerSide Consequence_TurnInitiative { get; private set; }

    public PlayerSide Consequence_TurnSide { get; private set; }

    public int Consequence_ActivationTurnCount { get; private set; }

    public int Consequence_ActivationSideCount { get; private set; }

    public Phase Consequence_Phase { get; private set; }

    public OrderAction Consequence_OrderAction { get; private set; }

    public Unit[] Consequence_ActiveUnits { get; private set; }

    public bool[] Consequence_HasOrder { get; private set; }

    public int TurnCount_Before { get; private set; }
    public PlayerSide TurnInitiative_Before { get; private set; }
    public PlayerSide TurnSide_Before { get; private set; }
    public int ActivationTurnCount_Before { get; private set; }
    public int ActivationSideCount_Before { get; private set; }
    public Phase Phase_Before { get; private set; }
    public OrderAction OrderAction_Before { get; private set; }
    public Unit[] ActiveUnits_Before { get; private set; }
    public bool[] HasOrder_Before { get; private set; }

    public Unit Consequence_UnitMarkedAsActivated { get; private set; }

    public List<CharmedUnitEvent> CharmedUnitEvents { get; private set; }

    [XmlGamePropertyAttribute]
    public bool HasCharmingEvent { get; set; }

    [XmlGamePropertyAttribute]
    public bool MustSwitchTurn { get; set; }

    [XmlGamePropertyAttribute]
    public bool HasResigned { get; set; }

    public MovementAction Consequence_NextNpcMovementAction { get; set; }

    public ShootingAction Consequence_NextStickyBombAction { get; set; }

    public Dictionary<Unit, int> Consequence_SuppressionCountForUnits { get; set; }

    /// <summary>
    /// The NPC move takes precedence, so a sticky bomb shot is reported only when no NPC move is
    /// pending.
    /// </summary>
    public PlayerAction Consequence_NextSupplyAutomaticAction
    {
        get
        {
            return Consequence_NextNpcMovementAction ?? (PlayerAction)Consequence_NextStickyBombAction;
        }
    }

    public void HandleConsequencePhase()
    {
        switch (Consequence_Phase)
        {
            case Phase.DEPLOY:
                HandleDeployPhaseConsequences();
                break;
            case Phase.ORDER:
                HandleOrderPhaseConsequences();
                break;
            case Phase.ACTIVATION:
                HandleActivationPhaseConsequences();
                break;
            case Phase.SUPPLY:
                HandleSupplyPhaseConsequences();
                break;
        }

    }



    /// <summary>
    /// Each deploy step hands play to the other side and counts one step in ActivationSideCount.
    /// For example, a count of 0 becomes 1 on the first step; the second step reaches 2, which
    /// resets the counters to 0 and -1, gives the turn to the initiative side and resolves the
    /// order phase at once.
    /// </summary>
    public void HandleDeployPhaseConsequences()
    {
        Consequence_TurnSide = GameState.TurnSide.Enemy();
        Consequence_ActivationSideCount++;
        if (Consequence_ActivationSideCount >= 2)
        {
            Consequence_ActivationTurnCount = 0;
            Consequence_ActivationSideCount = -1;
            Consequence_TurnSide = GameState.TurnInitiative;
            Consequence_Phase = Phase.ORDER;
            HandleOrderPhaseConsequences();
        }
    }

    /// <summary>
    /// The count must pass 1 before supply resolves. Until then the phase and counters stay as they
    /// are.
    /// </summary>
    public void HandleSupplyPhaseConsequences()
    { 
        Consequence_ActivationSideCount++;
        if (Consequence_ActivationSideCount > 1)
        {
            // When the action was loaded from XML, or the turn has already changed, no automatic
            // action is generated, so the turn ends directly. Returning with a move pending keeps
            // the phase at SUPPLY, which lets DoAction execute the move and recalculate.
            Consequence_NextNpcMovementAction = (IsLoadedFromXml || HasTurnChanged) ? null : GetNextNpcMovementAction();
            if (Consequence_NextNpcMovementAction != null) { return; }
            Consequence_NextStickyBombAction = (IsLoadedFromXml || HasTurnChanged) ? null : GetNextStickyBombAction();
            if (Consequence_NextStickyBombAction != null)
            {
                // Dice are rolled here, so the shot is fully resolved before DoAction executes it.
                if (Consequence_NextStickyBombAction.MustRollDice)
                {
                    Consequence_NextStickyBombAction.RollDice(null);
                }
                if (Consequence_NextStickyBombAction.MustRollDamageMarkerDice)
                {
                    Consequence_NextStickyBombAction.RollDamageMarkerDice(null);
                }
            }
            else
            {
                // The turn ends here. New suppression counts are only collected, each one lower by
                // one; DoAction writes them to the units. Sticky bombs are cleared from every
                // unit, and all orders are reset for the new order phase.
                HasTurnChanged = true;
                Consequence_SuppressionCountForUnits = new Dictionary<Unit, int>();
                foreach (Unit unit in GameState.Units)
                {
                    if (unit != null && !unit.IsDestroyed && unit.SuppressedCount > 0 && !Consequence_SuppressionCountForUnits.ContainsKey(unit))
                    {
                        Consequence_SuppressionCountForUnits[unit] = unit.SuppressedCount - 1;
                    }
                    unit.StickyBombs = null;
                    unit.StickyBombers = null;
                }
                GameState.Armies[0].ResetOrders();
                GameState.Armies[1].ResetOrders();
                Consequence_Phase = Phase.ORDER;
                Consequence_TurnCount++;
                // Initiative alternates every turn, and the side that gains it plays first in the
                // new order phase.
                Consequence_TurnInitiative = Consequence_TurnInitiative.Enemy();
                Consequence_TurnSide = Consequence_TurnInitiative;
                HandleOrderPhaseConsequences();

            }
        }

    }

    /// <summary>
    /// The initiative side is checked before its enemy. The first side with no orders, or with an
    /// order set that is not OK, gets the turn and the phase stays ORDER. Once both sides are
    /// valid, charms are resolved and play moves to ACTIVATION through the dispatcher.
    /// </summary>
    public void HandleOrderPhaseConsequences()
    {
        for (int i = 0; i < 2; i++)
        {
            var turnSide = (i == 0) ? Consequence_TurnInitiative : Consequence_TurnInitiative.Enemy();
            var army = GameState.Armies[(int)turnSide];
            var data = new OrderAction(army);
            if (army.Orders == null || data.IsValid != OrderActionValidation.OK)
            {
                Consequence_TurnSide = turnSide;
                return;
            }
        }

        Debug.Log("All orders have been set switching turn to " + GameState.TurnInitiative);
        CheckForCharmedUnitEvents();
        Consequence_ActivationTurnCount = 0;
        Consequence_ActivationSideCount = -1;
        Consequence_TurnSide = GameState.TurnInitiative;
        Consequence_Phase = Phase.ACTIVATION;
        HandleConsequencePhase();
    }

    /// <summary>
    /// A unit is a charmer when its current side has a Charm value, which is used as the LOS range.
    /// Each live charmer claims at most one enemy unit. It picks the nearest one that has an order,
    /// is alive, is in clear LOS and has not been claimed yet, and ties go to the lower order
    /// value. Charmers earlier in Armies and Units order claim first.
    /// </summary>
    protected void CheckForCharmedUnitEvents()
    {
        CharmedUnitEvents = null;
        foreach (var army in GameState.Armies)
        {
            foreach (var charmer in army.Units)
            {
                var charm = charmer.CurrentSide.Charm;
                if (!charm.HasValue) { continue; } //It's not a charmer according rules
                if (charmer.IsDestroyed) { continue; }
                var possibleEvents = new List<CharmedUnitEvent>();
                foreach (var target in army.EnemyArmy.Units)
                {
                    if (!target.Order.HasValue) { continue; } //Has no order
                    if (target.IsDestroyed) { continue; } //Already destroyed
                    if (CharmedUnitEvents != null && CharmedUnitEvents.Any(x => x.Target == target)) { continue; } //A previous charmer got to him

                    var LOSChecker = new LOSChecker()
                    {
                        Watcher = charmer,
                        Target = target,
                        LimitedRange = charm.Value,
                        DistanceForPenalty = null,
                        MustShotBeClear = true
                    };
                    if (!LOSChecker.CheckLOS()) { continue; } //Out of range or no Line of sight
                    possibleEvents.Add(new CharmedUnitEvent()
                    {
                        Charmer = charmer,
                        Target = target,
                        CharmerSquare = LOSChecker.WatcherSquare,
                        TargetSquare = LOSChecker.TargetSquare
                    });
                }
                if (possibleEvents.Count > 0)
                {
                    possibleEvents.Sort(delegate (CharmedUnitEvent x, CharmedUnitEvent y)
                    {
                        var xDistance = x.CharmerSquare.GetDistanceFrom(x.TargetSquare);
                        var yDistance = y.CharmerSquare.GetDistanceFrom(y.TargetSquare);
                        if (xDistance != yDistance) return xDistance.CompareTo(yDistance);
                        return x.Target.Order.Value.CompareTo(y.Target.Order.Value);
                    });
                    if (CharmedUnitEvents == null)
                    {
                        CharmedUnitEvents = new List<CharmedUnitEvent>();
                    }
                    CharmedUnitEvents.Add(possibleEvents[0]);
                }
            }
        }
    }

    /// <summary>
    /// Lower values activate first, and -1 excludes the unit. The order value is most significant,
    /// then whether an initiative-raising recruitment option is usable (0 if so), then the side (0
    /// for initiative). For example, order 2 with the option on the initiative side gives 200,
    /// while order 2 without it on the other side gives ((2*10)+1)*10+1 = 211.
    /// </summary>
    public int GetOrderPriority(Unit unit)
    {
        if (unit == null || !unit.Order.HasValue || unit.IsDestroyed || unit.IsOrderCharmed || unit.IsActivated)
        {
            return -1;
        }
        var result = 0;
        result *= 100;
        result += unit.Order.Value;
        result *= 10;
        result += unit.GetUsableRecruitmentOptions(false, true, false).Any(x => x.IncreaseInitiative.HasValue) ? 0 : 1;
        result *= 10;
        result += unit.PlayerSide == GameState.TurnInitiative ? 0 : 1;

        return result;
    }
    public void HandleActivationPhaseConsequences()
    {
        // Only a call made while already in activation marks the unit that just used its order as
        // activated. A charmed order does not count as the unit's own activation.
        if (GameState.Phase == Phase.ACTIVATION)
        {
            var currentActiveUnit = GameState.CurrentTurnArmy.UnitWithCurrentOrder;
            if (currentActiveUnit != null && !currentActiveUnit.IsOrderCharmed)
            {
                Consequence_UnitMarkedAsActivated = currentActiveUnit;
            }
        }
        Consequence_TurnSide = Consequence_TurnInitiative;
        // The unit just marked is excluded by hand, because GameState has not yet recorded it as
        // activated.
        var remainingUnits = GameState.Armies.SelectMany(x => x.Orders).Where(x => x != Consequence_UnitMarkedAsActivated && GetOrderPriority(x) >= 0).ToArray();
        if (remainingUnits.Length > 0)
        {
            var orderedUnits = remainingUnits.OrderBy(x => GetOrderPriority(x)).ToArray();
            var nextPlayerActiveUnit = orderedUnits[0];
            Consequence_Phase = Phase.ACTIVATION;
            Consequence_TurnSide = nextPlayerActiveUnit.PlayerSide;
            // The counters are set from the chosen unit: its order value and its side index.
            Consequence_ActivationTurnCount = nextPlayerActiveUnit.Order.Value;
            Consequence_ActivationSideCount = (int)nextPlayerActiveUnit.PlayerSide;
        }
        else
        {
            // When no usable order remains, the activation phase ends and supply resolves at once.
            Consequence_Phase = Phase.SUPPLY;
            Consequence_ActivationSideCount = -1;
            Consequence_ActivationTurnCount = 0;
            HandleSupplyPhaseConsequences();
        }
    }

    /// <summary>
    /// The default consequence hands the turn to the opponent, and the phase handlers overwrite it
    /// where their rules pick another side. MustSwitchTurn, which is serialized, finally forces the
    /// turn to the side opposite TurnSide_Before.
    /// </summary>
    public void RecalculateConsequences()
    {
        Consequence_Phase = GameState.Phase;
        Consequence_TurnCount = GameState.TurnCount;
        Consequence_TurnInitiative = GameState.TurnInitiative;
        Consequence_TurnSide = GameState.TurnSide.Enemy();
        Consequence_ActivationTurnCount = GameState.ActivationCount;
        Consequence_ActivationSideCount = GameState.ActivationStep;
        Consequence_ActiveUnits = null;
        HandleConsequencePhase();
        if (MustSwitchTurn) { Consequence_TurnSide = TurnSide_Before.Enemy(); }
    }

    /// <summary>
    /// Returns a shot for the first live unit that carries sticky bombs. The unit is both the
    /// target and the square hit. The shooter is its first bomber, firing from that bomber's
    /// current square, with ShotSide 1 and no LOS penalties. It returns null when no unit carries
    /// any.
    /// </summary>
    public ShootingAction GetNextStickyBombAction()
    {
        IEnumerable<Unit> units = GameState.Units.Where(x => x != null && !x.IsDestroyed && x.StickyBombs != null && x.StickyBombs.Length > 0);
        foreach (Unit unit in units)
        {
            if (unit.IsDestroyed) { continue; }
            var result = new ShootingAction()
            {
                Weapon = unit.StickyBombs[0],
                Target = unit,
                TargetSquare = unit.Square,
                Shooter = unit.StickyBombers[0],
                ShooterSquare = unit.StickyBombers[0].Square,
                ShotSide = 1,
                LOSPenalties = new List<BonusModifier>()
            };
            return result;

        }
        return null;
    }

    /// <summary>
    /// Candidates are live NPC units, followed by NPC items that are on the board and have no
    /// owner. The first candidate that has not moved returns a random move from its enumerated
    /// moves. Random.Next(0, 0) returns 0, so the else branch is reached only when the list is
    /// empty. MustStop then makes InfantryMovementEnumerator return nothing for that unit when
    /// context is checked.
    /// </summary>
    MovementAction GetNextNpcMovementAction()
    {
        var units = GameState.Units.Where(x => x != null && x.IsNpc && !x.IsDestroyed).Concat(GameState.Items.Where(x => x != null && x.IsNpc && x.IsOnBoard && x.Owner == null).Cast<Unit>());
        foreach (Unit unit in units)
        {
            if (unit.IsDestroyed || unit.HasMoved) { continue; }
            var actions = unit.MovementEnumerator.EnumerateAsList(true);
            var index = new System.Random().Next(0, actions.Count);
            if (index < actions.Count)
            {
                var action = actions[index];
                action.IsNpc = true;
                return action;
            }
            else
            {
                unit.MustStop = true;
            }
        }
        return null;
    }

    /// <summary>
    /// Skipped entirely in AI games. CurrentBerserkChance works as a percentage: the roll is 0–99,
    /// so a chance of 30 triggers on rolls 0–29.
    /// </summary>
    public void GoBerserkIfNeeded()
    {
        if (GameState.IsAI) { return; }
        foreach (var army in GameState.Armies)
        {
            if (army.CurrentBerserkChance == 0) { continue; }
            var roll = (new System.Random()).Next(0, 100);
            if (roll < army.CurrentBerserkChance)
            {
                army.BerserkTarget = null;
                var candidates = army.EnemyArmy.Units.Where(x => !x.IsDestroyed).ToList();
                if (candidates.Count > 0)
                {
                    // Sorts in descending order of a packed score, so candidates[0] is the top
                    // target. Order stars count most, then the infantry hero flag, then infantry
                    // kudos, then kudos of non-infantry units.
                    candidates.Sort(delegate(Unit x, Unit y)
                    {
                        int[] kudos = new int[2];
                        Unit[] pair = new Unit[] { x, y };
                        for (int idx = 0; idx < 2; idx++)
                        {
                            Unit unit = pair[idx];
                            kudos[idx] += unit.CurrentSide.OrderStars;
                            kudos[idx] *= 10;
                            kudos[idx] += (unit.IsHero && unit.UnitType == UnitType.INFANTRY) ? 1 : 0;
                            kudos[idx] *= 10;
                            kudos[idx] += (unit.UnitType == UnitType.INFANTRY) ? unit.Kudos : 0;
                            kudos[idx] *= 1000;
                            kudos[idx] += (unit.UnitType != UnitType.INFANTRY) ? unit.Kudos : 0;
                            kudos[idx] *= 1000;
                        }
                        return kudos[1].CompareTo(kudos[0]);
                    });
                    army.BerserkTarget = candidates[0];
                }
            }
        }
    }

    public PlayerSide? WinnerBefore { get; set; }

    public Condition WinnerConditionBefore { get; set; }

    public ReasonForVictory ReasonForVictoryBefore { get; set; }

    public override bool DoAction(bool mustRegister)
    {
        // On resignation the resigning player is the current turn side. The enemy of the current
        // turn army wins and is given the turn. All consequence computation is skipped.
        if (HasResigned)
        {
            PlayerSide = GameState.TurnSide;
            GameState.Winner = GameState.CurrentTurnEnemyArmy.PlayerSide;
            GameState.ReasonForVictory = ReasonForVictory.OPPONENT_RESIGNED;
            GameState.TurnSide = GameState.Winner.Value;
            GameState.VictoryEmitter = GameState.OwnSide;
            return base.DoAction(mustRegister);
        }

        // The winner fields are stored before anything can change them, so UndoAction can put them
        // back.
        WinnerBefore = GameState.Winner;
        WinnerConditionBefore = GameState.WinnerCondition;
        ReasonForVictoryBefore = GameState.ReasonForVictory;

        PlayerSide = GameState.TurnSide;

        RecalculateConsequences();
        // Each automatic action runs and then the consequences are recomputed, until supply
        // reports no more. NPC moves are exhausted before any sticky bomb shot is taken.
        while (Consequence_NextNpcMovementAction != null)
        {
            Consequence_NextNpcMovementAction.DoAction(mustRegister);
            RecalculateConsequences();
        }
        while (Consequence_NextStickyBombAction != null)
        {
            Consequence_NextStickyBombAction.DoAction(mustRegister);
            RecalculateConsequences();
        }
        if (Consequence_SuppressionCountForUnits != null)
        {
            foreach (KeyValuePair<Unit, int> pair in Consequence_SuppressionCountForUnits)
            {
                pair.Key.SuppressedCount = pair.Value;
            }
        }
        if (CharmedUnitEvents != null)
        {
            foreach (var charmEvent in CharmedUnitEvents) {
                charmEvent.Target.IsOrderCharmed = true;
                // HasCharmingEvent is serialized, so the charm outcome is recorded with the
                // action.
                HasCharmingEvent = true;
            }
        }
        if (HasTurnChanged)
        {
            foreach (MapSquare square in GameState.Squares)
            {
                var result = square.DecreaseSmokes();
                Consequence_AreSmokesChanged = Consequence_AreSmokesChanged || result;
            }
        }


        // This must be computed before GameState.Phase is overwritten below. It is true only when
        // play enters ORDER from another phase.
        var activationChanged = GameState.Phase != Phase.ORDER && Consequence_Phase == Phase.ORDER;

        GameState.TurnSide = Consequence_TurnSide;
        GameState.Phase = Consequence_Phase;
        GameState.TurnCount = Consequence_TurnCount;
        GameState.TurnInitiative = Consequence_TurnInitiative;
        GameState.ActivationCount = Consequence_ActivationTurnCount;
        GameState.ActivationStep = Consequence_ActivationSideCount;
        if (Consequence_ActiveUnits != null && Consequence_ActiveUnits[(int)Consequence_TurnSide] != null)
        {
            this.Subject = Consequence_ActiveUnits[(int)Consequence_TurnSide];
        }

        // At the last turn the first matching rule applies. An existing winner is kept. Otherwise
        // the higher win points win if that is allowed and the points differ. Otherwise the
        // default winner wins. Otherwise there is no winner and the result is a double defeat.
        if (GameState.TurnCount >= GameState.LastTurn)
        {
            if (GameState.Winner.HasValue) { /* NOOP */ }
            else if (GameState.CanWinAtPoints && (GameState.OwnArmy.TotalWinPoints != GameState.EnemyArmy.TotalWinPoints))
            {
                GameState.Winner = GameState.OwnArmy.TotalWinPoints > GameState.EnemyArmy.TotalWinPoints ? GameState.OwnSide : GameState.EnemyArmy.PlayerSide;
            }
            else if (GameState.DefaultWinner.HasValue)
            {
                GameState.Winner = GameState.DefaultWinner;
                GameState.ReasonForVictory = ReasonForVictory.VICTORY_CONDITION_NOT_REACHED;
            }
            else
            {
                GameState.Winner = null;
                GameState.ReasonForVictory = ReasonForVictory.DOUBLE_DEFEAT;
            }
        }
        else
        {
            //An army without orders or without non destroyed units is defeated
            foreach (var army in GameState.Armies)
            {
                // An army loses when none of its units is alive and unfrozen, or when it has no
                // usable orders. The first such army in Armies order decides, and the loop stops
                // there.
                if (!army.Units.Exists(x => x != null && !x.IsDestroyed && !x.IsFrozen))
                {
                    GameState.Winner = army.PlayerSide.Enemy();
                    GameState.ReasonForVictory = ReasonForVictory.NO_MORE_UNITS;
                    break;
                }
                if (army.GetOrders(true, true, true, false, false, false).Count == 0)
                {
                    GameState.Winner = army.PlayerSide.Enemy();
                    GameState.ReasonForVictory = ReasonForVictory.NO_MORE_ORDERS;
                    break;
                }
            }

        }

        // Berserk is rolled once at the start of a new order phase, and only while the game goes
        // on.
        if (!GameState.IsGameOver && activationChanged)
        {
            GoBerserkIfNeeded();
        }

        if (GameState.IsGameOver)
        {
            if (!GameState.VictoryEmitter.HasValue)
            {
                GameState.VictoryEmitter = GameState.OwnSide;
            }
        }

        if (Consequence_UnitMarkedAsActivated != null)
        {
            // The unit that just acted is added to the activated list from GetActivatedUnits.
            consequence_ActivatedUnits = GetActivatedUnits();
            consequence_ActivatedUnits.Add(Consequence_UnitMarkedAsActivated);
        }

        return base.DoAction(mustRegister);
    }

    /// <summary>
    /// Rolls back the winner fields and the turn, phase and counter fields, and clears the
    /// smoke-change flag before the base undo.
    /// </summary>
    public override bool UndoAction(bool mustRegister)
    {
        GameState.Winner = WinnerBefore;
        GameState.WinnerCondition = WinnerConditionBefore;
        GameState.ReasonForVictory = ReasonForVictoryBefore;
        GameState.TurnSide = TurnSide_Before;
        GameState.Phase = Phase_Before;
        GameState.TurnCount = TurnCount_Before;
        GameState.TurnInitiative = TurnInitiative_Before;
        GameState.ActivationCount = ActivationTurnCount_Before;
        GameState.ActivationStep = ActivationSideCount_Before;
        Consequence_AreSmokesChanged = false;
        return base.UndoAction(mustRegister);
    }
}
