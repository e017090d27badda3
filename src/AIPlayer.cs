/*
 * Plays one side of a turn-based tactical board game. On each turn change it copies the game
 * state, then Think works through the current phase (deploy, order, activation or supply),
 * performs actions on that copy and calls itself again until the turn belongs to the other side.
 * Choices come from scores: GetAttackValue and GetRisk read the three value tables, and the
 * positional scores pack ranked yes/no tests into decimal digits. AssignRoles, EvaluateMapOwners
 * and EvaluateUnits write the roles, targets, square ownership and depth, and unit strength and
 * importance that these scores read. Candidate moves are tried by setting a unit's square and
 * direction and then restoring them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

#pragma warning disable

public class AIPlayer
{
    #region Fields (Public)

        #region Weitghs (Public)

    #region Orders (Public)

    public double Weight_Importance_OrderStars = 10;
    public double Weight_Importance_ConditionTarget = 100;

    #endregion Orders

    /// <summary>
    /// Defaults to 0. Both order priority methods compare GetWillToFlee's value against it to set
    /// one flag digit.
    /// </summary>
    public double OrderPriority_WillToFlee_Threshold;

    #region Model (Public)

    /// <summary>
    /// These doubles are set from float literals, so each holds the float's widened value, which
    /// differs slightly from the written decimal, and comparisons use that value. FireAtSight and
    /// MinimumFire each set one flag digit in EvaluateUnitOrderSelectionPriority.
    /// </summary>
    public double OrderPriority_FireAtSight_Threshold = 0.799f;
    public double OrderPriority_MinimumFire_Threshold = 0.399f;
    /// <summary>
    /// Added to targetValueMatrix entries when an assault hits an enemy objective.
    /// GetOffensiveValue lowers its assault bar by this value only when it is negative, through
    /// Math.Min(0, ...).
    /// </summary>
    public int Penalty_OffensiveAssaultValue = 0;
    /// <summary>
    /// Left at 0, so in GetDefensiveValue an anti-tank unit passes its depth test on any square
    /// whose OwnerDepth is not negative.
    /// </summary>
    public int AntiTank_SafeDepth_Threshold;
    /// <summary>
    /// FireAtSight makes an activating unit shoot at once. The lower FireBeforeAmbush value lets
    /// DoBestActivationActions shoot rather than ambush, once no move is worth making.
    /// </summary>
    public double Activation_FireAtSight_Threshold = 0.499f;
    public double Activation_FireBeforeAmbush_Threshold = 0.399f;
    /// <summary>
    /// Rows are importance bands of the target: row = floor(3 × AIImportance), capped at 2. Columns
    /// are effect values 1 to 6, at index effect − 1. For a target of importance 0.5 hit at effect
    /// 4: floor(1.5) = 1, column 3, value 0.5. Importance of 1 or more, such as an enemy objective
    /// at 100, lands in row 2. GetRisk uses the same table, with a column taken from hit
    /// probability / 16.
    /// </summary>
    public double[,] fireValueMatrix = new double[,]
  {
    { .05f,  .1f,  .2f,  .25, .35f, 0.4f},
    {.15f,  .25,  .4f,   .5, .65f, 0.8f},
    {.2f ,   .6f,  .8f,  .9f , 1  , 1  }
  };
    /// <summary>
    /// Used in place of fireValueMatrix or assaultValueMatrix when the target has AIIsTarget set
    /// and belongs to the other side. Shots index it by effect − 1 and assaults by the assault
    /// column directly, so effect 3 by fire gives 250. Entries of 100 and more dwarf every other
    /// table value. This lets the priority scores test for such a chance with "above 50", and lets
    /// GetOffensiveValue use a bar near 230.
    /// </summary>
    public double[] targetValueMatrix = new[] { 100.0, 150, 250, 400, 600, 900 };
    /// <summary>
    /// Rows come from Math.Round(defender importance − attacker importance) + 1, clamped to 0..2.
    /// Columns come from probability / 16: GetAttackValue uses that directly as an index clamped to
    /// 0..5, while GetRisk uses max(1, p / 16) − 1. For defender 1.0, attacker 0.2 and probability
    /// 50: Round(0.8) + 1 = 2 and 50 / 16 = 3. That gives 0.9 in GetAttackValue and 0.8 in GetRisk.
    /// </summary>
    public double[,] assaultValueMatrix = new double[,]{
      { 000,   0,   0,   0 , 00, 0.6f },
      {   0,   0,   0,   .2f, .4f, 0.8f },
      { .1f,   .4f,  .8f,  .9f , 1  , 1   }
  };
    /// <summary>
    /// Weight lists handed to ActionValueList.GetValue. attackWeights folds every candidate of
    /// GetAttackValue into one ActionValue, and riskWeights is GetRisk's default. With
    /// singleWeight, GetRisk keeps only the largest single threat and its action instead of
    /// building a list. Its assault part checks for this exact array by reference, not by length.
    /// </summary>
    public double[] attackWeights = new double[] { 1, .1f, .01f };
    public double[] riskWeights = new[] { 1.0, .1f, .01f };
    public double[] singleWeight = new[] { 1.0 };

    #endregion Model

    #region Role Assignment (Public)

    /// <summary>
    /// Distances in squares to the nearest defensive target. Being within Far adds one digit in
    /// GetDefensiveValue and being within Near adds another. Near also bounds how far
    /// GetWillToTripod lets a unit sit from its AIDefensiveTarget.
    /// </summary>
    public int DefensiveTarget_NearDistance_Threshold = 7;
    public int DefensiveTarget_FarDistance_Threshold = 9;
    /// <summary>
    /// These are OwnerDepth levels from EvaluateMapOwners, where 0 is a frontier square. SafeDepth
    /// is the bar for a unit that is itself a target to defend. UnsafeDepth is the lower bar that
    /// earns a separate digit.
    /// </summary>
    public int DefensiveTarget_SafeDepth_Threshold = 4;
    public int DefensiveTarget_UnsafeDepth_Threshold = 2;
    /// <summary>
    /// Minimum OwnerDepth each kind of unit wants in GetDefensiveValue. The tripod value also gates
    /// GetWillToTripod, and the offensive leader value is read in GetOffensiveValue.
    /// </summary>
    public int Tripod_SafeDepth_Threshold = 2;
    public int Leader_SafeDepth_Threshold = 2;
    public int Sniper_SafeDepth_Threshold = 2;
    public int Leader_Offensive_SafeDepth_Threshold = 3;
    /// <summary>
    /// GetWillToTripod and GetWillToUntripod count visible enemy frontier squares and possible
    /// shots. Reaching either count favours setting the tripod up and blocks taking it down.
    /// </summary>
    public int Tripod_FrontSquareToSee_Threshold = 2;
    public int Tripod_EnemiesToSee_Threshold = 2;

    #endregion Role Assignment

    #region Few Unit Activation (Public)

    /// <summary>
    /// Risk at or under this value counts as acceptable. Vehicle planning treats lower risk as zero
    /// and stops searching for retreats once below it, and GetDefensiveValue gives vehicles a digit
    /// for it.
    /// </summary>
    public double LightVehicle_AcceptableRisk_Threshold = 0.18;

    #endregion Few Unit Activation

    #region Target Assignment 

    /// <summary>
    /// An area shot counts only if its summed value is above this. With the default 1.0 one
    /// ordinary target cannot pass, since fireValueMatrix entries reach at most 1. Passing takes
    /// several targets or an objective priced from targetValueMatrix.
    /// </summary>
    public double AreaWeapon_MinAttackValue_Threshold = 1.0;

    #endregion

    #endregion Weitghs

    /// <summary>
    /// Non-null only while GetBestActivationActionsForVehicle runs. While it is set, GetRisk
    /// returns the stored value for a repeated position-and-direction key, whatever canFire,
    /// canAssault, weights or shootingAction are passed. Every call in that window therefore sees
    /// the first value computed for that spot.
    /// </summary>
    public Dictionary<string, ActionValue> riskCache;
    /// <summary>
    /// Filled by EvaluateMapOwners with the frontier squares (OwnerDepth 0) not owned by this
    /// PlayerSide. The frontier sight counts read this list and use each square's OwnerCount as a
    /// tally.
    /// </summary>
    public List<MapSquare> OwnedEnemyFrontierSquares = new List<MapSquare>();
    public Stopwatch swa = new Stopwatch();

    #endregion Fields

    #region Constructors (Public)

    public AIPlayer()
    {
    }

    #endregion Constructors

    #region Properties (Public)

    public PlayerSide PlayerSide { get; set; }

    /// <summary>
    /// The setter does not keep the given object. It serializes value.Parent to XML, loads that
    /// into a new Scenario and replays the queued actions on the copy with DoAction(false).
    /// Everything the AI does afterwards changes only that copy, which is what the getter returns.
    /// </summary>
    public GameState GameState
    {
        get { return gameState; }
        set
        {
            var s = new Scenario();
            s.LoadFromXml(value.Parent.ToXmlString());
            gameState = s.GameState;
            gameState.ActionsQueue.DoActions(false);
        }
    }

    /// <summary>
    /// Set when thinking ends, so the caller can collect the actions made on the copy. Think leaves
    /// it null when it stops through MustStop.
    /// </summary>
    public ActionQueue ActionQueue { get; set; }

    public bool IsThreaded { get; set; }

    public bool MustDebugThoughts { get; set; }

    public bool CanAssault { get; set; }

    public bool CanShoot { get; set; }
    public bool CanMove { get; set; }
    public bool CanAmbush { get; set; }
    public bool CanTripod { get; set; }

    /// <summary>
    /// Write-only. The assigned value is ignored, and any assignment turns all five Can flags on.
    /// </summary>
    public bool CanDoEverything
    {
        set
        {
            this.CanTripod = this.CanAmbush = this.CanMove = this.CanShoot = this.CanAssault = true;
        }
    }

    public bool MustStop { get; set; }

    /// <summary>
    /// Guarded by m_Handle because the thinking thread clears it while other code may poll it.
    /// </summary>
    public bool IsThinking
    {
        get
        {
            lock (m_Handle)
                return this.isThinking;
        }
        set
        {
            lock (m_Handle)
                this.isThinking = value;
        }
    }

    /// <summary>
    /// Read from the copy's own army; null until GameState has been set.
    /// </summary>
    public Unit BerserkTarget
    {
        get { return this.GameState == null ? null : this.GameState.OwnArmy.BerserkTarget; }
    }
    #endregion Properties

    #region Methods (Public)

    /// <summary>
    /// Entry point for a new turn. It backs up the incoming state, copies it through the GameState
    /// setter and sets OwnSide on the copy to this PlayerSide. IsThreaded is set to true just above
    /// the test, so from here Think runs on a new thread each call. The caller learns it has
    /// finished through IsThinking and picks up the result from ActionQueue.
    /// </summary>
    public void HandleOnTurnChanged(ActionQueue actionQueue)
    {
        this.IsThreaded = true;
        this.IsThinking = true;
        this.MustDebugThoughts = false;
        var gs = actionQueue.GameState;
        gs.DoBackup();
        UnityEngine.Debug.Log("CPU's: Before Actions: " + this.GameState.ToXmlString());
        // The berserk target is read before the copy and written onto the copy's army afterwards.
        // The copy therefore points at the unit object of the incoming state rather than at its
        // clone.
        var berserk = gs.OwnArmy.BerserkTarget;
        this.GameState = gs;
        this.GameState.OwnSide = this.PlayerSide;
        this.GameState.OwnArmy.BerserkTarget = berserk;
        UnityEngine.Debug.Log("CPU's: After Actions: " + this.GameState.ToXmlString());

        if (this.IsThreaded)
        {
            this.m_Thread = new Thread(this.RunThink);
            this.m_Thread.Start();
        }
        else
            this.RunThink();
    }

    /// <summary>
    /// Rebuilds a second copy from gameState.Root and diffs it against the given state. A non-empty
    /// difference is queued as a crash-report log with both states in XML. Tutorials are skipped,
    /// and any exception, here or in the queued task, is swallowed.
    /// </summary>
    void ReportIfThereAreConsistencyProblems(GameState playerGameState)
    {
        if (!playerGameState.IsTutorial)
        {
            try
            {
                Scenario s = new Scenario();
                s.LoadFromXml(gameState.Root.ToXmlString());
                var internalDif = s.GameState.GetInternalDifference(playerGameState);
                // The XML strings are built now, so the queued delegate reads only captured
                // strings and touches no game state when it runs later.
                var gamestate = s.GameState.ToXmlString();
                var playerGamestate = playerGameState.ToXmlString();
                if (internalDif != string.Empty)
                {
                    ThreadManager.AddTask(delegate
                    {
                        try
                        {
                            CrashReporter.CaptureLog("AI GAMESTATE CONFLICT!", "AI GAMESTATE:\n\n" + gamestate + "\n\nPLAYER GAMESTATE:\n\n" + playerGamestate + "\n\nINTERNAL DIFFERENCE\n\n" + internalDif, UnityEngine.LogType.Assert);
                        }
                        catch
                        {
                        }
                    });
                }
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Resets the static getUnitAtCount counter and MustStop before each think. In threaded mode an
    /// exception is logged and a crash report is handed to ThreadManager; without threading the
    /// exception reaches the caller.
    /// </summary>
    protected void RunThink()
    {
        GameState.getUnitAtCount = 0;

        this.MustStop = false;
        if (this.IsThreaded)
        {
            try
            {
                this.Think();
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.Log("Error in thread!" + e.ToString());
                ThreadManager.AddTask(delegate
                {
                    CrashReporter.CaptureLog(e.Message, e.ToString(), UnityEngine.LogType.Exception);
                });
            }
        }
        else
            this.Think();
    }

    /// <summary>
    /// Runs one step of the current phase, then calls itself. Each branch that does not return ends
    /// a turn segment with EndTurnAction, so the recursion goes on while the copy keeps giving the
    /// turn back to this side, for example across successive activations. It ends when TurnSide
    /// changes, when MustStop is set, after a followed tutorial, or after the supply phase.
    /// </summary>
    protected void Think()
    {
        
        if (this.GameState.TurnSide != this.PlayerSide)
        {
            this.DebugThought("It's not my turn anymore. I can stop thinking.");
            ActionQueue = GameState.ActionsQueue;
            this.IsThinking = false;
            return;
        }
        // MustStop is set by the order phase when its action is invalid. The next call then ends
        // here with ActionQueue null instead of looping.
        if (this.MustStop)
        {
            this.DebugThought("Stopping to avoid an infinite cycle");
            ActionQueue = null;
            this.IsThinking = false;
            return;
        }



        // Tutorial items are played from their scripted actions with IgnoreTutorial on, and each
        // is marked reached. The loop ends when CurrentTutorialItem becomes null, or returns early
        // once the turn passes to the other side.
        this.GameState.IgnoreTutorial = false;
        bool tutorialFollowed = this.GameState.CurrentTutorialItem != null;
        while (this.GameState.CurrentTutorialItem != null)
        {
            var tutorialItem = this.GameState.CurrentTutorialItem;
            this.GameState.IgnoreTutorial = true;
            var a = tutorialItem.GetAction(null);
            if (a != null)
                a.DoAction(true);
            tutorialItem.IsReached = true;
            this.GameState.IgnoreTutorial = false;
            if (this.GameState.TurnSide != this.PlayerSide)
            {
                DebugThought("The tutorial has been executed to completion. I don't even need to think.");
                this.ActionQueue = GameState.ActionsQueue;
                this.IsThinking = false;
                return;
            }
        }
        this.GameState.IgnoreTutorial = true;
        // After following a tutorial the AI does no planning of its own and just ends its turn.
        if (tutorialFollowed)
        {
            new EndTurnAction(this.GameState).DoAction(true);
            this.ActionQueue = GameState.ActionsQueue;
            this.IsThinking = false;
            return;
        }

        // Roles and target lists are refreshed before any phase, so every scorer below reads
        // current values.
        this.AssignRoles();

        switch (this.GameState.Phase)
        {
            case Phase.DEPLOY:
                this.DoBestDeploymentAction();
                new EndTurnAction(GameState).DoAction(true);
                break;

            case Phase.ORDER:
                this.DebugThought("I must place my orders. Let's see...");
                // FindBestOrderAction decides which units receive orders. An invalid result is not
                // performed, but the turn is still ended, and MustStop halts the next call.
                var action = this.FindBestOrderAction(this.GameState);
                if (action.IsValid != OrderActionValidation.OK)
                {
                    this.DebugThought("Error! My order action is invalid! This is NOT supposed to happen, ever! " +
                        "\nI will try to end my turn, but I might get stuck in an infinite cycle!");
                    MustStop = true;
                }
                else
                    action.DoAction(true);

                var eta = new EndTurnAction(this.GameState);

                // While the berserk target is alive, the end-turn action carries a chat message
                // and an avatar chosen by side.
                if (BerserkTarget != null && !BerserkTarget.IsDestroyed)
                {
                    eta.ChatMessage = "Is this really all you can do? WATCH THIS!";
                    eta.ChatMessageType = "BERSERK";
                    eta.ChatMessageAvatar = "phase_leader_" + (PlayerSide == PlayerSide.ALLIES ? "us" : "ger");
                }
                eta.DoAction(true);
                break;

            case Phase.ACTIVATION:
                this.DebugThought("I do my activation n#" + this.GameState.ActivationCount + " for turn " + this.GameState.TurnCount);
                // Order of play: autonomous units first take only the opportunistic actions of
                // DoActivationActionsIfGood. Then the unit holding the current order gets the full
                // DoBestActivationActions, and finally the autonomous units are visited again.
                foreach (var unit in this.GameState.CurrentTurnArmy.AutonomousUnitsToActivate)
                    this.DoActivationActionsIfGood(unit);

                var unitWithCurrentOrder = this.GameState.CurrentTurnArmy.UnitWithCurrentOrder;
                // Keeps live, unactivated, uncharmed units that have an order, sorted by the
                // order's two-digit text in descending order. The padding keeps text order equal
                // to number order for 0 to 99, so 10 ("10") comes before 3 ("03").
                var orderUnits = this.GameState.CurrentTurnArmy.Orders.
                    Where(x =>
                        x != null && !x.IsDestroyed && x.IsActivated == false && x.Order.HasValue &&
                        !(x.IsOrderCharmed)).OrderByDescending(x => x.Order.Value.ToString("00")).ToList();

                // True when the unit with the current order heads that list, that is, when it
                // holds the highest remaining order. Only then do autonomous units get full
                // activation in the second pass.
                var evaluateUnitOrderSelectionPriority = (unitWithCurrentOrder != null && orderUnits.Count > 0 && orderUnits[0] == unitWithCurrentOrder);

                if (unitWithCurrentOrder != null && !unitWithCurrentOrder.IsDestroyed && !unitWithCurrentOrder.IsOrderCharmed)
                {
                    this.DoBestActivationActions(unitWithCurrentOrder);
                }

                foreach (var unit in GameState.CurrentTurnArmy.AutonomousUnitsToActivate)
                    if (evaluateUnitOrderSelectionPriority)
                        this.DoBestActivationActions(unit);
                    else
                        this.DoActivationActionsIfGood(unit);

                new EndTurnAction(this.GameState).DoAction(true);
                break;

            case Phase.SUPPLY:
                this.DebugThought("I do the supply phase for turn" + this.GameState.TurnCount);
                // DoBestSupplyActions returns true as soon as the queue holds an action, and then
                // the turn is not ended here. In both cases Think returns without calling itself.
                if (!this.DoBestSupplyActions())
                    new EndTurnAction(this.GameState).DoAction(true);
                this.ActionQueue = GameState.ActionsQueue;
                this.IsThinking = false;
                return;

            default:
                new EndTurnAction(this.GameState).DoAction(true);
                break;
        }
        this.Think();
    }

    /// <summary>
    /// Packs ranked tests into decimal digits, so a plain numeric sort compares them in order:
    /// personal order stars, not autonomous, an objective-sized attack value, fire-at-sight, will
    /// to flee, minimum fire, then AIStrength last. Take both flags set, attack value 250, the flee
    /// test failing and strength 0.6: 11, 111, 1,110,000, 1,110,250, 1,110,251, 111,025,100,
    /// 111,025,101, 1,110,251,010.6, then × 10 = 11,102,510,106.
    /// </summary>
    public double EvaluateUnitOrderSelectionPriority(Unit unit, ActionValue cachedFireValue = null)
    {
        var priority = 10.0;

        var a = cachedFireValue ?? GetAttackValue(unit, true, true, null, true);
        var ww = GetWillToFlee(unit);

        if (unit.UnitType != UnitType.INFANTRY)
        {
            // For a vehicle this runs the whole move-and-risk search of
            // GetBestActivationActionsForVehicle, and uses its fire value when the search returns
            // one.
            var fvveh = this.GetBestActivationActionsForVehicle(unit).fireValue;
            if (fvveh != null) a = fvveh;
        }
        
        if (unit.CurrentSide != null && unit.CurrentSide.PersonalOrderStars > 0)
        {
            priority += 1;
        }
        priority *= 10;
        if (unit.CurrentSide != null && !unit.CurrentSide.Autonomous)
        {
            priority += 1;
        }
        priority *= 10;
        // Three digits are reserved for the target attack value, below the flags above. Fire and
        // assault table entries never exceed 1, so only a value from targetValueMatrix (100 and
        // up) can pass 50.
        priority *= 1000;
        if (a.Value > 50)
        {
            priority += (int)a.Value;
        }
        // The truncation discards any fraction before the flag digits are appended.
        priority = (int)priority;
        if (a.Value > this.OrderPriority_FireAtSight_Threshold)
        {
            priority += 1;
        }
        priority *= 10;
        if (ww.Value > this.OrderPriority_WillToFlee_Threshold)
        {
            priority += 1;
        }
        priority *= 10;
        if (a.Value > this.OrderPriority_MinimumFire_Threshold)
        {
            priority += 1;
        }
        priority *= 10;
        priority += unit.AIStrength;
        priority *= 10;
        return priority;
    }
    /// <summary>
    /// Same digit scheme, used for the order in which the chosen units are listed. Here the attack
    /// value is added before the × 1000, so it sits above the autonomy flag and can carry into it.
    /// A non-autonomous unit with 250 gives 1, 10, 260, 260,000, while an autonomous one with 900
    /// gives 900,000. The final digit adds 1 − AIStrength, so weaker units rank higher among
    /// otherwise equal ones.
    /// </summary>
    public double EvaluateUnitOrderSortingPriority(Unit unit, ActionValue cachedFireValue = null)
    {
        double priority = 0;

        var a = cachedFireValue ?? GetAttackValue(unit, true, true, null, true);

        if (unit.CurrentSide != null && !unit.CurrentSide.Autonomous) priority += 1;
        priority *= 10;

        if (a.Value > 50)
        {
          priority += (int)a.Value;
        }

        priority *= 1000;
        priority = (int)priority;
        if (a.Value > this.OrderPriority_FireAtSight_Threshold)
        {
            priority += 1;
        }
        priority *= 10;
        if (this.GetWillToFlee(unit).Value > this.OrderPriority_WillToFlee_Threshold)
        {
            priority += 1;
        }
        priority *= 10;
        priority += (1 - unit.AIStrength);
        priority *= 10;
        return priority;
    }
    /// <summary>
    /// Raw strength is the unit's Kudos; NormalizeUnits later scales it to 0..1.
    /// </summary>
    public double EvaluateUnitStrength(Unit unit)
    {
        var priority = unit.Kudos;
        return priority;
    }
    /// <summary>
    /// Adds one point for having order stars when the army's order count from GetOrders does not
    /// exceed them, and one for being near an objective. Then it adds either a target bonus (100
    /// for an enemy target, 1 for an own one) or the normalized strength. An enemy objective
    /// therefore scores at least 100 and lands in the top row of fireValueMatrix. A plain unit of
    /// strength 0.4 with neither point scores 0.4, which is row floor(1.2) = 1.
    /// </summary>
    public double EvaluateUnitImportance(Unit unit)
    {
        var importance = 0.0;

        if (!unit.IsDestroyed && (unit.CurrentSide.OrderStars > 0 && unit.Army.GetOrders(true, true, true, false, false, false).Count() <= unit.CurrentSide.OrderStars))
        {
            importance += 1;
        }
        if (unit.AIIsNearObjective)
        {
            importance += 1;
        }
        if (unit.AIIsTarget)
        {
            importance += (unit.PlayerSide != this.PlayerSide ? 100 : 1);
        }
        else
        {
            importance += unit.AIStrength;
        }

        return importance;
    }
    /// <summary>
    /// Order matters. Strengths are computed and normalized first, AssignRoles then resets and sets
    /// AIIsTarget, and importance reads both. The order-phase priorities come last because
    /// GetAttackValue reads importance through the value tables.
    /// </summary>
    public void EvaluateUnits()
    {
        foreach (var unit in gameState.Units.Where(x => x != null))
        {

            if (unit == null || unit.IsDestroyed)
                continue;
            this.DebugThought("Evaluating strength for " + unit.Name);
            unit.AIStrength = this.EvaluateUnitStrength(unit);

        }
        this.DebugThought("Normalizing");
        this.NormalizeUnits();

        this.DebugThought("Assigning Roles");
        AssignRoles();
        foreach (var unit in gameState.Units.Where(x => x != null))
        {

            if (unit == null || unit.IsDestroyed)
                continue;
            this.DebugThought("Evaluating importance for " + unit.Name);
            unit.AIImportance = this.EvaluateUnitImportance(unit);

        }
        // Priorities are needed only in the order phase, and only for this side's army. The attack
        // value is computed once and shared by both priority methods.
        if (gameState.Phase == Phase.ORDER)
            foreach (var unit in gameState.Armies[(int)PlayerSide].Units.Where(x => x != null))
            {

                if (unit == null || unit.IsDestroyed)
                    continue;
                this.DebugThought("Evaluating attack value for " + unit.Name);
                var av = this.GetAttackValue(unit, true, true, null, true);
                this.DebugThought("Evaluating order selection priority for " + unit.Name);
                unit.AIOrderSelectionPriority = this.EvaluateUnitOrderSelectionPriority(unit, av);
                this.DebugThought("Evaluating order sorting priority for " + unit.Name);
                unit.AIOrderSortingPriority = this.EvaluateUnitOrderSortingPriority(unit, av);

            }
    }

    public void DebugThought(string thought)
    {
        if (this.MustDebugThoughts)
            UnityEngine.Debug.Log(thought);
    }

    /// <summary>
    /// Divides each live unit's strength by the largest, so the strongest becomes 1: strengths 40,
    /// 20 and 10 become 1, 0.5 and 0.25. With no live unit, the loops do nothing.
    /// </summary>
    public void NormalizeUnits()
    {
        var biggestStrengthValue = -1.0;
        foreach (var unit in gameState.Units)
        {

            if (unit == null || unit.IsDestroyed)
                continue;
            biggestStrengthValue = Math.Max(unit.AIStrength, biggestStrengthValue);

        }
        var normalizationFactor = 1.0 / biggestStrengthValue;
        foreach (var unit in gameState.Units)
        {
            if (unit == null || unit.IsDestroyed)
                continue;
            unit.AIStrength *= normalizationFactor;

        }
    }

    /// <summary>
    /// Marks which side holds each square, then how deep inside that side each square lies. First
    /// each square goes to the side with more infantry among its nearest units. Then same-owner
    /// squares are grouped into connected regions, and thinly held regions flip to the enemy.
    /// Finally OwnerDepth counts the steps from the frontier, where owners change.
    /// </summary>
    public void EvaluateMapOwners()
    {
        // Despite its name, the list holds live infantry of both sides, and each unit votes for
        // its own PlayerSide.
        var ownUnits = gameState.Units.Where(x => !x.IsDestroyed && x.UnitType == UnitType.INFANTRY).ToList();
        {
            foreach (var square in gameState.Squares)
            {
                // Units are sorted by distance to this square, then whole rings at equal distance
                // are counted until one side leads. votes[0] counts ALLIES and votes[1] GERMAN, as
                // the assignment below reads them. If the nearest ring, at distance 2, holds one
                // unit of each side, the next ring at distance 3 with one GERMAN unit decides for
                // GERMAN. A tie after all units, or no units at all, gives the square to this
                // PlayerSide.
                ownUnits.Sort((x, y) => x.Square.GetDistanceFrom(square).CompareTo(y.Square.GetDistanceFrom(square)));
                int[] votes = new int[2];
                int cursor = 0;
                int lookUpCursor = 0;
                while (votes[0] == votes[1] && lookUpCursor < ownUnits.Count)
                {
                    lookUpCursor = cursor;
                    for (; lookUpCursor < ownUnits.Count && ownUnits[lookUpCursor].Square.GetDistanceFrom(square) ==
                        ownUnits[cursor].Square.GetDistanceFrom(square); lookUpCursor++)
                        votes[(int)ownUnits[lookUpCursor].PlayerSide]++;
                    cursor = lookUpCursor;
                }
                square.Owner = (votes[0] > votes[1] ? PlayerSide.ALLIES : (votes[1] > votes[0] ? PlayerSide.GERMAN : PlayerSide));
                // -1 marks the square as not yet reached by the depth search below.
                square.OwnerDepth = -1;
            }
        }

        // Breadth-first flood fill over adjacent squares with the same owner. squareToRegion keeps
        // a square from being claimed by two regions.
        var regions = new List<HashSet<MapSquare>>();
        var squareToRegion = new Dictionary<MapSquare, HashSet<MapSquare>>();
        foreach (var square in gameState.Squares)
        {
            if (!squareToRegion.ContainsKey(square))
            {
                var region = new HashSet<MapSquare>() { square };
                regions.Add(region);
                squareToRegion.Add(square, region);
                var open = new List<MapSquare>() { square };
                while (open.Count > 0)
                {
                    var tmpOpen = open;
                    open = new List<MapSquare>();
                    foreach (var sq in tmpOpen)
                    {
                        foreach (var k in sq.GetAdjacentSquares())
                        {
                            if (k.Owner == sq.Owner && !squareToRegion.ContainsKey(k))
                            {
                                region.Add(k);
                                squareToRegion.Add(k, region);
                                open.Add(k);
                            }
                        }
                    }
                }
            }
        }

        // AssignRoles runs here so that DefensiveTargets is current for the region test below.
        this.AssignRoles();
        foreach (var region in regions)
        {
            var ownSide = region.First().Owner;
            var enSide = ownSide.Enemy();
            int unitsCount = region.Count(x => x.Unit != null && x.Unit.PlayerSide == ownSide && x.Unit.UnitType == UnitType.INFANTRY);
            // A region holding two or fewer infantry of its owner is handed to the enemy. The
            // exception is a region on gameState.OwnSide's side that contains a defensive target's
            // position. Regions are not rebuilt afterwards; the depth search below works from the
            // new owners.
            if (unitsCount <= 2 && (ownSide != this.gameState.OwnSide || this.DefensiveTargets == null || this.DefensiveTargets.Count == 0 || !region.Any(x => this.DefensiveTargets.Any(y => y.GetPosition() == x.Position))))
                foreach (var square in region)
                {
                    square.Owner = enSide;
                }
        }

        var open2 = new List<MapSquare>();
        var tmpOpen2 = new List<MapSquare>();
        this.OwnedEnemyFrontierSquares.Clear();
        // A square is on the frontier (depth 0) if any neighbour has another owner. Frontier
        // squares not owned by this PlayerSide are collected for the sight counts.
        foreach (var square in gameState.Squares)
        {
            foreach (var sq in square.GetAdjacentSquares())
            {
                if (sq.Owner != square.Owner)
                {
                    square.OwnerDepth = 0;
                    open2.Add(square);
                    if (square.Owner != this.PlayerSide)
                        this.OwnedEnemyFrontierSquares.Add(square);
                    break;
                }
            }
        }
        // Searches inward level by level: each square not yet reached gets its neighbour's depth
        // plus one. Squares in a region with no frontier, as when one side owns the whole map,
        // keep -1.
        while (open2.Count > 0)
        {
            tmpOpen2 = open2;
            open2 = new List<MapSquare>();
            foreach (var sq in tmpOpen2)
            {
                foreach (var k in sq.GetAdjacentSquares())
                {
                    if (k.Owner == sq.Owner && k.OwnerDepth < 0)
                    {
                        k.OwnerDepth = sq.OwnerDepth + 1;
                        open2.Add(k);
                    }
                }
            }
        }
        // River squares are set to depth 1, whatever the search found.
        foreach (var square in gameState.Squares)
        {
            if (square.TerrainType == MapTerrainType.RIVER)
                square.OwnerDepth = 1;
        }

    }

    /// <summary>
    /// Counts the collected enemy frontier squares within the unit's line of sight. With
    /// incrementCount, each seen square's OwnerCount also goes up by one. A missing or destroyed
    /// unit counts 0.
    /// </summary>
    public int GetEnemyFrontierSquaresSeenBy(Unit unit, bool incrementCount)
    {
        int ret = 0;
        if (unit != null && !unit.IsDestroyed)
            foreach (var front in this.OwnedEnemyFrontierSquares)
            {
                var los = new LOSChecker { TargetSquare = front, Watcher = unit };
                if (los.CheckLOS())
                {
                    if (incrementCount)
                        front.OwnerCount++;
                    ret++;
                }
            }
        return ret;
    }

    /// <summary>
    /// Scores how much of the enemy frontier the whole army watches: 100 per square seen by at
    /// least one unit, plus one per sighting. If square A is seen by two units and square B by one,
    /// the result is 100 × 2 + 3 = 203. OwnerCount is reset first because the tally lives on the
    /// squares.
    /// </summary>
    public int GetOwnedEnemyFrontierSquares()
    {
        int ret = 0;
        int count = 0;
        foreach (var front in this.OwnedEnemyFrontierSquares)
        {
            front.OwnerCount = 0;
        }
        foreach (var unit in gameState.Armies[(int)this.PlayerSide].Units)
            ret += this.GetEnemyFrontierSquaresSeenBy(unit, true);
        foreach (var front in this.OwnedEnemyFrontierSquares)
        {
            if (front.OwnerCount > 0)
            {
                count++;
            }
        }
        return 100 * count + ret;
    }

    public List<Positionable> DefensiveTargets { get; set; }
    public List<Positionable> OffensiveTargets { get; set; }

    /// <summary>
    /// Gives each unit on the board one role, and the first match wins. The order is anti-tank
    /// (infantry with a reusable weapon whose attack value at index 2 is positive), leader
    /// (infantry with more than one order star), sniper, mortar, then normal defensive. AIIsTarget
    /// is cleared per unit and set again from conditions. DefensiveTargets and OffensiveTargets are
    /// rebuilt from unreached conditions that lead to victory, with fallbacks when no target
    /// exists.
    /// </summary>
    public void AssignRoles()
    {
        foreach (var unit in this.GameState.Units.Where(x => x != null && x.IsOnBoard))
        {
            unit.AIIsAntiTank = unit.UnitType == UnitType.INFANTRY && unit.UsableWeapons.Find(x => !x.IsConsumable && x.AttackValues[2].HasValue && x.AttackValues[2].Value > 0) != null;
            unit.AIIsSniper = unit.UsableWeapons.Any(x => x.IsSniper);
            unit.AIIsLeader = unit.UnitType == UnitType.INFANTRY && unit.CurrentSide.OrderStars > 1;
            unit.AIIsTarget = false;
            unit.AIIsMortar = unit.UsableWeapons.Any(x => x.WeaponType == eWeaponType.Mortar);
            if (unit.AIIsAntiTank)
            {
                unit.AIUnitRole = AIUnitRole.ANTI_TANK;
            }
            else if (unit.AIIsLeader)
            {
                unit.AIUnitRole = AIUnitRole.LEADER;
                unit.AIIsLeader = true;
            }
            else if (unit.AIIsSniper)
            {
                unit.AIUnitRole = AIUnitRole.SNIPER;
            }
            else if (unit.AIIsMortar)
            {
                unit.AIUnitRole = AIUnitRole.MORTAR;
            }
            else
            {
                unit.AIUnitRole = AIUnitRole.NORMAL_DEFENSIVE;
            }
        }
        this.DefensiveTargets = new List<Positionable>();
        this.OffensiveTargets = new List<Positionable>();
        // Only conditions that are not yet reached and have a VICTORY consequence count. SURVIVE
        // conditions take their actors, while ELIMINATE and USE take their targets, and the
        // foreach casts each entity to Unit.
        foreach (var condition in this.GameState.ConditionSet.Conditions)
        {
            if (!condition.IsReached)
            {
                if (condition.Consequences.Any(x => x.Action == ConsequenceAction.VICTORY))
                {
                    if (condition.Action == ConditionAction.SURVIVE || condition.Action == ConditionAction.ELIMINATE || condition.Action == ConditionAction.USE)
                    {
                        XmlGameEntity[] entities = condition.Action == ConditionAction.SURVIVE ? condition.Actors : condition.Targets;
                        foreach (Unit unit in entities)
                        {
                            unit.AIIsTarget = true;
                            if (condition.Action != ConditionAction.USE)
                            {
                                // Own units named by the condition are to be protected and go to
                                // DefensiveTargets, while enemy ones go to OffensiveTargets. Both
                                // kinds get the TARGET_TO_DEFEND role.
                                if (unit.PlayerSide == this.PlayerSide)
                                {
                                    if (!((object)unit is Item))
                                    {
                                        DefensiveTargets.Add(unit);
                                        unit.AIUnitRole = AIUnitRole.TARGET_TO_DEFEND;
                                    }
                                }
                                else
                                {
                                    OffensiveTargets.Add(unit);
                                    unit.AIUnitRole = AIUnitRole.TARGET_TO_DEFEND;
                                    unit.AIIsTarget = true;
                                    this.DebugThought("******* FOUND TARGET" + unit.Name);
                                }
                            }
                            else
                            {
                                // For USE, an item carried by a unit makes its owner an offensive
                                // target. An unowned item adds the condition's locations to
                                // DefensiveTargets, or the items themselves if there are no
                                // locations.
                                foreach (Item item in condition.Targets)
                                {
                                    if (item.Owner != null)
                                    {
                                        OffensiveTargets.Add(item.Owner);
                                        item.Owner.AIIsTarget = true;
                                    }
                                    else
                                    {
                                        if (condition.Locations.Length > 0)
                                        {
                                            DefensiveTargets.AddRange(condition.Locations);
                                        }
                                        else 
                                        {
                                            foreach (var itemTarget in condition.Targets)
                                            {
                                                DefensiveTargets.Add( itemTarget as Item );
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // For an OCCUPY condition of the other side, its live units (the actors, or
                    // the whole army when none are named) are flagged near the objective when a
                    // crossable location lies within their movement. Its locations then become
                    // defensive targets. For an own OCCUPY condition, the locations and any enemy
                    // unit standing on them become offensive targets.
                    if (condition.Action == ConditionAction.OCCUPY)
                    {
                        if (condition.PlayerSide != this.PlayerSide)
                        {
                            var units = condition.Actors == null ? gameState.Armies[(int)condition.PlayerSide].Units : condition.Actors.Cast<Unit>().ToList();
                            foreach (var unit in units)
                            {
                                if (!unit.IsDestroyed)
                                {
                                    foreach (var loc in condition.Locations)
                                    {
                                        // A unit already flagged as a target is not also flagged
                                        // as near the objective.
                                        if (unit.AIIsTarget) break;
                                        MapSquare square = gameState.GetMapSquareAt(loc);
                                        if (square != null && square.CanBeCrossedBy(unit))
                                        {
                                            if (unit.Square.GetDistanceFrom(square) <= unit.CurrentSide.Movements)
                                                unit.AIIsNearObjective = true;
                                        }
                                    }
                                }
                            }
                        }
                        foreach (var loc in condition.Locations)
                        {
                            if (condition.PlayerSide != this.PlayerSide)
                            {
                                DefensiveTargets.Add(loc);
                            }
                            else
                            {
                                OffensiveTargets.Add(loc);
                                Unit unit = this.GameState.GetUnitAt(loc);
                                if (unit != null && unit.PlayerSide != this.PlayerSide)
                                {
                                    unit.AIIsTarget = true;
                                    OffensiveTargets.Add(unit);
                                }
                            }
                        }

                    }
                }
            }
        }
        // When conditions give no offensive target, a living berserk target becomes one.
        if (this.OffensiveTargets.Count == 0 && this.BerserkTarget != null && !this.BerserkTarget.IsDestroyed)
        {
            OffensiveTargets.Add(this.BerserkTarget);
        }
        // With no target at all, a random square on row Y = 2 becomes a defensive target. On maps
        // wider than 7, a second square three steps toward the middle is added. It is looked up in
        // mapLine by an index computed from the first square's X: on a width of 10, X = 8 is past
        // 5, so index 5 is used. A new Random is created on each call.
        if (OffensiveTargets.Count == 0 && DefensiveTargets.Count == 0)
        {
            MapSquare[] mapLine = gameState.Squares.Where(x => x.Y == 2).ToArray();
            var random = new Random();
            MapSquare start = mapLine[random.Next(0, mapLine.Length)];
            DefensiveTargets.Add(start);
            if (gameState.Map.Width > 7)
            {
                MapSquare target2 = mapLine[start.X > gameState.Map.Width / 2 ? start.X - 3 : start.X + 3];
                DefensiveTargets.Add(target2);
            }
        }

    }

    /// <summary>
    /// Chooses who gets orders once map ownership and unit values are refreshed. Live non-NPC units
    /// are ranked by selection priority, and the top orderCount (normal plus special orders) keep a
    /// place. The next ones fill the bluff orders, and the kept units are re-ranked by sorting
    /// priority to fill oa.Orders. With 3 normal orders, 1 special order and 7 units, ranked units
    /// 5 onward fill the bluff slots. Units 1 to 4 are kept, and after re-sorting the first three
    /// take Orders[0..2].
    /// </summary>
    public OrderAction FindBestOrderAction(GameState gameState)
    {
        this.DebugThought("Evaluating Owned Squares...");
        this.EvaluateMapOwners();
        var army = gameState.Armies[(int)PlayerSide];
        this.DebugThought("Getting my orders");
        var oa = new OrderAction(gameState, PlayerSide);
        var orderCount = oa.Orders.Length + oa.SpecialOrders.Length;
        this.DebugThought("I have " + orderCount + " orders to assign. To whom?");
        this.DebugThought("I am going to rate the strength of my units.");
        var units = new List<Unit>();

        this.EvaluateUnits();

        foreach (var unit in army.Units)
        {

            if (unit.IsDestroyed)
                this.DebugThought("UNIT IS DESTROYED??? " + unit.Name + " " + unit.Square);
            if (unit == null || unit.IsDestroyed || unit.IsNpc)
                continue;

            this.DebugThought("UNIT: " + unit.Name);
            units.Add(unit);

        }
        units.Sort((x, y) => y.AIOrderSelectionPriority.CompareTo(x.AIOrderSelectionPriority));
        this.DebugThought("Sorted them by Selection Priority: ");
        foreach (var unit in units)
        {
            this.DebugThought(unit.AIOrderSelectionPriority + " - " + unit.Name + " - Strength: " + unit.AIStrength + " - Importance: " + unit.AIImportance);
        }
        this.DebugThought("Assigning bluff order(s)");
        // Bluff orders take the units ranked just below the cut, while slots and units remain.
        for (int i = 0; i < oa.BluffOrders.Length && i < (units.Count - orderCount); i++)
        {
            oa.BluffOrders[i] = units[i + orderCount];
        }
        this.DebugThought("Filtering out the units without orders");
        if (units.Count > orderCount)
            units.RemoveRange(orderCount, units.Count - orderCount);
        this.DebugThought("Reordering the units for Sorting Priority");
        units.Sort((x, y) => y.AIOrderSortingPriority.CompareTo(x.AIOrderSortingPriority));
        foreach (var unit in units)
        {
            this.DebugThought(unit.AIOrderSortingPriority + " - " + unit.Name + " - Strength: " + unit.AIStrength + " - Importance: " + unit.AIImportance);
        }
        for (int i = 0, k = 0; k < oa.Orders.Length && i < units.Count; i++, k++)
            oa.Orders[k] = units[i];
        return oa;

    }

    /// <summary>
    /// Opportunistic activation. Each pass refreshes roles and takes the first action that
    /// qualifies, then repeats because the state has changed. The choices are a shot above the
    /// fire-at-sight threshold, a move to a better tripod square followed by setting up the tripod,
    /// or taking the tripod down. It stops when a pass finds nothing, and vehicles are handed once
    /// to DoBestActivationActionsForVehicle. A strength of 0 is read as units not yet evaluated.
    /// </summary>
    public void DoActivationActionsIfGood(Unit unit)
    {
        if (unit == null || unit.IsDestroyed) return;

        if (unit.AIStrength == 0)
            this.EvaluateUnits();

        this.DebugThought("Evaluating activation for " + unit.Descr + " in " + unit.GetPosition());
        var canKeepOn = true;
        while (canKeepOn)
        {
            canKeepOn = false;
            this.AssignRoles();
            if (unit.UnitType != UnitType.INFANTRY)
            {
                this.DoBestActivationActionsForVehicle(unit);
                break;
            }
            var attackValue = this.GetAttackValue(unit, true, true, null, true);
            this.DebugThought("My fire value is " + attackValue.Value);
            this.DebugThought("Checking if I really want to shoot at sight: " + (attackValue.Value > this.Activation_FireAtSight_Threshold));
            if (attackValue.Value > this.Activation_FireAtSight_Threshold)
            {
                attackValue.Action.DoAction(true);
                canKeepOn = true;
            }
            else if (unit.AIUnitRole != AIUnitRole.MORTAR)
            {
                var movement = this.GetBestMovementActionForTripod(unit);
                if (movement != null)
                {
                    movement.DoAction(true);
                    new TripodAction(unit).DoAction(true);
                    canKeepOn = true;
                }
                else if (this.GetWillToUntripod(unit) > 0)
                {
                    new TripodAction(unit).DoAction(true);
                    canKeepOn = true;
                }
            }
        }
    }

    /// <summary>
    /// Full activation. Each pass takes the first action down this ladder and starts over: a shot
    /// above the fire-at-sight threshold, a tripod move, taking the tripod down, a better position,
    /// or a shot above the lower fire-before-ambush threshold. After those come an ambush, if the
    /// unit can and is not already ambushing, then any shot worth more than 0. Mortars skip the
    /// tripod steps. The loop ends when nothing applies or when the unit is destroyed.
    /// </summary>
    public void DoBestActivationActions(Unit unit)
    {

        if (unit.AIStrength == 0)
            this.EvaluateUnits();

        this.DebugThought("Evaluating activation for " + unit.Descr + " in " + unit.GetPosition());
        while (true)
        {
            this.AssignRoles();
            if (unit == null || unit.IsDestroyed)
            {
                this.DebugThought("Unfortunately, my opponent destroyed it! That bastard! I can only switch turn...");
                return;
            }
            if (unit.UnitType != UnitType.INFANTRY)
            {
                this.DoBestActivationActionsForVehicle(unit);
                return;
            }
            var attackValue = this.GetAttackValue(unit, true, true, null, true);
            this.DebugThought("My fire value is " + attackValue.Value);
            this.DebugThought("Checking if I really want to shoot at sight: " + (attackValue.Value > this.Activation_FireAtSight_Threshold));
            if (attackValue.Value > this.Activation_FireAtSight_Threshold)
            {
                attackValue.Action.DoAction(true);
                continue;
            }
            if (unit.AIUnitRole != AIUnitRole.MORTAR)
            {
                var movement = this.GetBestMovementActionForTripod(unit);
                if (movement != null)
                {
                    movement.DoAction(true);
                    new TripodAction(unit).DoAction(true);
                    continue;
                }
                else if (this.GetWillToUntripod(unit) > 0)
                {
                    new TripodAction(unit).DoAction(true);
                    continue;
                }
            }
            var movement2 = this.GetBestMovementActionFor(unit);
            this.DebugThought("Checking if I want to go in a better position: " + (movement2 != null));
            if (movement2 != null)
            {
                movement2.DoAction(true);
                continue;
            }
            this.DebugThought("Checking if I want to shoot instead of ambushing: " + (attackValue.Value > this.Activation_FireBeforeAmbush_Threshold));
            if (attackValue.Value > this.Activation_FireBeforeAmbush_Threshold)
            {
                attackValue.Action.DoAction(true);
                continue;
            }
            // Ambush.HasValue means the side can ambush, and a false value means it is not
            // ambushing yet.
            if (unit.CurrentSide.Ambush.HasValue)
                if (!unit.CurrentSide.Ambush.Value)
                {
                    var ambAct = new AmbushAction(unit);
                    if (ambAct != null && ambAct.Consequence_CanDoAction)
                    {
                        ambAct.DoAction(true);
                        continue;
                    }
                }

            this.DebugThought("Checking if I can to shoot: " + (attackValue.Value > 0));
            if (attackValue.Value > 0)
            {
                attackValue.Action.DoAction(true);
                continue;
            }

            this.DebugThought("No more action is possible.");
            break;
        }
    }

    /// <summary>
    /// Result of vehicle planning. Both fields stay null when no plan beats staying put.
    /// </summary>
    public class VehicleBestAction
    {
        public ActionValue fireValue;
        public MovementAction movement;
    }

    /// <summary>
    /// Plans a vehicle's move and shot, with the risk cache on for the whole search. The baseline
    /// is the best fire value from here minus the risk of taking that shot. Each enumerated move,
    /// plus null for staying, is done on the copy without opportunity fire or consequences, then
    /// scored and undone. A move wins if its fire value minus its risk beats the best so far. Risk
    /// above the acceptable threshold first prompts a search for a safer retreat, and risk below it
    /// counts as zero.
    /// </summary>
    public VehicleBestAction GetBestActivationActionsForVehicle(Unit unit)
    {
        this.riskCache = new Dictionary<string, ActionValue>();
        this.DebugThought("Getting initial Risk");
        var initialRisk = this.GetRisk(unit, true, true, this.singleWeight);

        this.DebugThought("Initial risk is " + initialRisk.Value);

        MovementAction bestRetreatMovementAction = null;

        MovementAction bestMovementAction = null;
        this.DebugThought("Getting fire value");
        // The baseline fire value uses the first weapon only and no assaults.
        var bestFireValue = this.GetAttackValue(unit, true, false, usableWeapon: unit.UsableWeapons[0]);

        var wpns = unit.UsableWeapons;
        // With two weapons where the second is reusable, a crew-damaged vehicle uses the better of
        // the two, and otherwise both fire values are added. For example, 0.4 and 0.25 give 0.65
        // when undamaged, and 0.4 when the crew is damaged.
        if (wpns.Count > 1 && !wpns[1].IsConsumable)
        {
            if (unit.GetDamageMarker(DamageMarker.CREW) > 0)
            {
                var fv2 = this.GetAttackValue(unit, true, false, usableWeapon: wpns[1]);
                if (fv2.Value > bestFireValue.Value)
                {
                    bestFireValue = fv2;
                }
            }
            else
            {
                bestFireValue.Value += this.GetAttackValue(unit, true, false, usableWeapon: wpns[1]).Value;
            }
        }
        // Starting advantage: the fire value minus the risk of firing that shot from here.
        var currentBestAdvantage = bestFireValue.Value - this.GetRisk(unit, true, true, this.singleWeight, (ShootingAction)bestFireValue.Action).Value;
        // HasMoved is true while moves are tried, and is set to false at the end.
        unit.HasMoved = true;
        var mvmts = unit.MovementEnumerator.EnumerateAsList();
        // A null entry scores staying where the unit is, through the same code path.
        mvmts.Insert(0, null);
        foreach (var mvmt in mvmts)
        {
            if (mvmt != null)
            {
                DebugThought("Doing Movement to " + mvmt.DestPos);
                mvmt.MustIgnoreOpportunityFire = true;
                mvmt.MustIgnoreConsequences = true;
                mvmt.DoAction(false);
                DebugThought("Done " + mvmt.DestPos);
            }
            this.DebugThought("Getting Fire Value ");
            // Fire value on the trial square, using any weapon and still without assaults.
            var fireValue = this.GetAttackValue(unit, true, false, usableWeapon: null);
            DebugThought("Got Fire Value " + fireValue.Value);
            if (fireValue.Action != null)
            {
                // Risk is worth computing only when the fire value alone could beat the current
                // best advantage.
                if (fireValue.Value > currentBestAdvantage)
                {
                    var leastRiskValue = this.GetRisk(unit, true, true, this.singleWeight, (ShootingAction)fireValue.Action);
                    this.DebugThought("Risk without moving is " + leastRiskValue);
                    if (leastRiskValue.Value > this.LightVehicle_AcceptableRisk_Threshold)
                    {
                        // The callback moves the unit onto each retreat square, measures risk,
                        // restores square and direction, and returns whether to keep going. The
                        // enumeration therefore stops at the first square whose risk is
                        // acceptable.
                        unit.MovementEnumerator.EnumerateActions((retreatMovementAction) =>
                        {
                            unit.Square = retreatMovementAction.Destination;
                            unit.Direction = retreatMovementAction.DirectionAfter;
                            var riskValue = this.GetRisk(unit, true, true, this.singleWeight, (ShootingAction)fireValue.Action);
                            if (riskValue.Value < leastRiskValue.Value)
                            {
                                bestRetreatMovementAction = retreatMovementAction;
                                leastRiskValue = riskValue;
                            }
                            unit.Square = retreatMovementAction.Source;
                            unit.Direction = retreatMovementAction.DirectionBefore;
                            return leastRiskValue.Value > this.LightVehicle_AcceptableRisk_Threshold;
                        }, true);
                    }
                    // Risk under the threshold is forgiven entirely, so a safe shot scores its
                    // full fire value.
                    if (leastRiskValue.Value < this.LightVehicle_AcceptableRisk_Threshold) leastRiskValue.Value = 0.0;
                    var advantage = fireValue.Value - leastRiskValue.Value;
                    if (advantage > currentBestAdvantage)
                    {
                        currentBestAdvantage = advantage;
                        bestMovementAction = mvmt;
                        bestFireValue = fireValue;
                    }
                }                
            }
            if (mvmt != null)
                mvmt.UndoAction(false);
        }
        unit.HasMoved = false;
        this.riskCache = null;

        this.DebugThought("GOT BEST ACTION");
        // The plan is kept only if its advantage beats the negated risk of standing still. With an
        // initial risk of 0.4, an advantage of -0.3 is kept and -0.5 is not.
        if (currentBestAdvantage > -initialRisk.Value)
            return new VehicleBestAction { fireValue = bestFireValue, movement = bestMovementAction };

        return new VehicleBestAction();

    }

    /// <summary>
    /// Carries out the plan for real. The chosen move runs with opportunity fire and consequences
    /// back on, then the planned shot, then a second shot with any weapon if one is found, then a
    /// positional move. Roles are refreshed after each shot. unit.IsDestroyed is checked between
    /// steps because the move now runs with opportunity fire.
    /// </summary>
    public void DoBestActivationActionsForVehicle(Unit unit)
    {
        var bestFireValue = this.GetBestActivationActionsForVehicle(unit);

        if (bestFireValue != null && !unit.IsDestroyed)
        {
            if (bestFireValue.movement != null)
            {
                bestFireValue.movement.MustIgnoreConsequences = false;
                bestFireValue.movement.MustIgnoreOpportunityFire = false;
                bestFireValue.movement.DoAction(true);
            }
            if (!unit.IsDestroyed)
                if (bestFireValue.fireValue != null && bestFireValue.fireValue.Action != null)
                {
                    bestFireValue.fireValue.Action.DoAction(true);
                    this.AssignRoles();
                    var bestFireValue2 = this.GetAttackValue(unit, true, false, null, true);
                    if (bestFireValue2.Action != null)
                    {
                        bestFireValue2.Action.DoAction(true);

                        this.AssignRoles();
                    }

                }
            var movement = this.GetBestMovementActionFor(unit);

            if (movement != null)
            {
                movement.DoAction(true);
            }

        }
    }

    /// <summary>
    /// Candidate that pairs a move with a sticky bomb attack made from the move's destination.
    /// </summary>
    private class BomberCandidate
    {
        public MovementAction Movement { get; set; }

        public StickyBombAction Action { get; set; }

        /// <summary>
        /// (bomber importance − target importance + destination defense bonus) × 100 + required
        /// movements. For bomber 0.8, target 0.3 and bonus 1: 1.5 × 100 + 2 moves = 152. A longer
        /// route adds to the rating.
        /// </summary>
        public double Rating
        {
            get
            {
                return (this.Action.Bomber.AIImportance - this.Action.Target.AIImportance + this.Movement.Destination.DefenseBonus) * 100 + this.Movement.RequiredMovements;
            }
        }
    }

    /// <summary>
    /// Supply-phase sticky bombs. Every move of every bomber is tried by placing the bomber on the
    /// destination square, listing its sticky bomb actions there and putting it back. The
    /// best-rated pair is carried out: first the move, then sticky bombs on the same target while
    /// the weapon's RecruitmentOption list is not empty.
    /// </summary>
    public void DoBestStickyBombSupplyAction(List<Unit> supplyUnits)
    {
        var bombers = supplyUnits.Where(x => x.UsableWeapons.Any(w => w.IsStickyBomb));
        var compiledBomberMovements = new List<BomberCandidate>();
        foreach (var bomber in bombers)
        {
            var movements = bomber.MovementEnumerator.EnumerateAsList();
            var hereSquare = bomber.Square;
            var w = bomber.UsableWeapons.Find(x => x.IsStickyBomb);

            foreach (var mv in movements)
            {
                bomber.Square = mv.Destination;
                var stickyActions = w.GetStickyBombEnumerator(bomber).EnumerateAsList();
                foreach (var sa in stickyActions)
                {
                    compiledBomberMovements.Add(new BomberCandidate { Action = sa, Movement = mv });
                }
                bomber.Square = hereSquare;
            }
        }
        compiledBomberMovements.Sort((x, y) => y.Rating.CompareTo(x.Rating));

        if (compiledBomberMovements.Count > 0)
        {
            compiledBomberMovements[0].Movement.DoAction(true);
            while (compiledBomberMovements[0].Action.Weapon.RecruitmentOption.Count > 0)
            {
                // The actions are listed again each time because each bomb changes the state. If
                // none of them targets the same unit any more, the loop stops.
                var stickyAction = compiledBomberMovements[0].Action.Weapon.GetStickyBombEnumerator(compiledBomberMovements[0].Action.Bomber).EnumerateAsList().Where(x => x.Target == compiledBomberMovements[0].Action.Target).ToList();
                if (stickyAction.Count == 0)
                {
                    this.DebugThought("Error in Sticky Bomb process, something's wrong. Exiting to avoid infinite cycle. Check code in AIPlayer.DoBestStickyBombSupplyAction @954");
                    break;
                }
                stickyAction[0].DoAction(true);
            }
        }
    }

    /// <summary>
    /// Ranks unactivated, non-NPC units on the board by importance and gives sticky bombs the first
    /// go. Before each unit, it returns true if the action queue holds anything, so the caller
    /// leaves the turn open. Other units set up tripods, take them down, move to a better place if
    /// they have not moved, and ambush; mortars only look for a mortar square. Returning false lets
    /// Think end the turn.
    /// </summary>
    public bool DoBestSupplyActions()
    {

        // A strength of 0 on the first unit is taken to mean that values were never computed.
        if (gameState.Units[0].AIStrength == 0)
            this.EvaluateUnits();

        var units = this.GameState.CurrentTurnArmy.Units.Where(x => x != null && x.IsOnBoard && !x.IsActivated && !x.IsNpc).ToList();
        units.Sort((x, y) => y.AIImportance.CompareTo(x.AIImportance));

        this.DoBestStickyBombSupplyAction(units);
        foreach (var unit in units)
        {
            if (this.GameState.ActionsQueue.ChildCount > 0) return true;
            if (unit.AIUnitRole != AIUnitRole.MORTAR)
            {
                var movement = this.GetBestMovementActionForTripod(unit);
                if (movement != null)
                {
                    movement.DoAction(true);
                    new TripodAction(unit).DoAction(true);
                }
                if (this.GetWillToUntripod(unit) > 0)
                {
                    new TripodAction(unit).DoAction(true);
                }
                if (!unit.HasMoved)
                {
                    var movement2 = this.GetBestMovementActionFor(unit);
                    if (movement2 != null)
                    {
                        this.DebugThought("DOING A MOVEMENT ACTION TO " + movement2.DestPos + " (I'm " + movement2.MovingUnit.Descr + ", by the way)");
                        movement2.DoAction(true);
                    }
                }
                if (unit.CurrentSide.Ambush.HasValue)
                    if (!unit.CurrentSide.Ambush.Value)
                    {
                        var ambAct = new AmbushAction(unit);
                        if (ambAct != null && ambAct.Consequence_CanDoAction)
                        {
                            ambAct.DoAction(true);
                        }
                    }
            }
            else
            {
                var movement = this.GetBestMovementActionForMortar(unit);
                if (movement != null)
                {
                    movement.DoAction(true);
                    new TripodAction(unit).DoAction(true);
                }
            }

        }
        return false;
    }
    #endregion Methods

    /// <summary>
    /// Finds the best positional move. Each plain movement is tried by setting the unit's square
    /// and direction, then scored with GetPositionalValue against the distance to the nearest
    /// offensive target from the starting square. A move must beat the current square's score, and
    /// ties between candidates go to fewer required movements. Square, direction and HasMoved are
    /// restored, and null means stay. Units with a set-up tripod do not move, and mortars use their
    /// own search.
    /// </summary>
    public MovementAction GetBestMovementActionFor(Unit unit)
    {
        if (unit.IsDestroyed) return null;
        if (unit.CurrentSide.Tripod.HasValue && unit.CurrentSide.Tripod.Value) return null;
        if (unit.AIUnitRole == AIUnitRole.MORTAR)
            return this.GetBestMovementActionForMortar(unit);
        MovementAction bestMovementAction = null;

        var oldDistanceFromNearestOffensiveTarget = this.GetDistanceFromNearestOffensiveTarget(unit);

        var value = this.GetPositionalValue(unit, oldDistanceFromNearestOffensiveTarget);
        var oldDir = unit.Direction;
        var oldSquare = unit.Square;
        var oldHasMoved = unit.HasMoved;
        unit.HasMoved = true;
        var mvmts = unit.MovementEnumerator.EnumerateAsList();
        foreach (var mvmt in mvmts)
        {
            if (mvmt.ActionType == PlayerActionType.MOVEMENT)
            {
                unit.Direction = mvmt.DirectionAfter;
                unit.Square = mvmt.Destination;
                var value2 = this.GetPositionalValue(unit, oldDistanceFromNearestOffensiveTarget);
                // Example: staying scores 210,096, and two moves each score 210,097 with 3 and 2
                // movements. The first move is taken, then the second replaces it on the tie
                // because it needs fewer movements.
                if (value2 > value || (bestMovementAction != null && value2 == value && mvmt.RequiredMovements < bestMovementAction.RequiredMovements))
                {
                    bestMovementAction = mvmt;
                    value = value2;
                }
            }

        }
        unit.HasMoved = oldHasMoved;
        unit.Direction = oldDir;
        unit.Square = oldSquare;
        return bestMovementAction;
    }
    /// <summary>
    /// Only for units whose tripod side exists and is not set up, and only if a tripod action is
    /// possible where they stand. Moves are scored by GetWillToTripod, using the same
    /// try-and-restore steps as GetBestMovementActionFor.
    /// </summary>
    public MovementAction GetBestMovementActionForTripod(Unit unit)
    {
        if (unit.IsDestroyed) return null;
        if (!(unit.CurrentSide.Tripod.HasValue && !unit.CurrentSide.Tripod.Value)) return null;

        var tripodAction = new TripodAction(unit);
        if (!tripodAction.Consequence_CanDoAction) return null;
        MovementAction bestMovementAction = null;

        var value = this.GetWillToTripod(unit);
        var oldDir = unit.Direction;
        var oldSquare = unit.Square;
        var oldHasMoved = unit.HasMoved;
        unit.HasMoved = true;
        var mvmts = unit.MovementEnumerator.EnumerateAsList();
        foreach (var mvmt in mvmts)
        {
            if (mvmt.ActionType == PlayerActionType.MOVEMENT)
            {
                unit.Direction = mvmt.DirectionAfter;
                unit.Square = mvmt.Destination;
                var value2 = this.GetWillToTripod(unit);
                if (value2 > value || (bestMovementAction != null && value2 == value && mvmt.RequiredMovements < bestMovementAction.RequiredMovements))
                {
                    bestMovementAction = mvmt;
                    value = value2;
                }
            }

        }
        unit.HasMoved = oldHasMoved;
        unit.Direction = oldDir;
        unit.Square = oldSquare;
        return bestMovementAction;
    }

    /// <summary>
    /// Same search for mortars, scored by GetWillToMortar. Unlike the tripod search, it does not
    /// require a tripod action to be possible on the starting square.
    /// </summary>
    public MovementAction GetBestMovementActionForMortar(Unit unit)
    {
        if (unit.IsDestroyed) return null;
        if (!(unit.CurrentSide.Tripod.HasValue && !unit.CurrentSide.Tripod.Value)) return null;

        MovementAction bestMovementAction = null;

        var value = this.GetWillToMortar(unit);
        var oldDir = unit.Direction;
        var oldSquare = unit.Square;
        var oldHasMoved = unit.HasMoved;
        unit.HasMoved = true;
        var mvmts = unit.MovementEnumerator.EnumerateAsList();
        foreach (var mvmt in mvmts)
        {
            if (mvmt.ActionType == PlayerActionType.MOVEMENT)
            {
                unit.Direction = mvmt.DirectionAfter;
                unit.Square = mvmt.Destination;
                var value2 = this.GetWillToMortar(unit);
                if (value2 > value || (bestMovementAction != null && value2 == value && mvmt.RequiredMovements < bestMovementAction.RequiredMovements))
                {
                    bestMovementAction = mvmt;
                    value = value2;
                }
            }

        }
        unit.HasMoved = oldHasMoved;
        unit.Direction = oldDir;
        unit.Square = oldSquare;
        return bestMovementAction;
    }

    /// <summary>
    /// Returns 0 unless the mortar's tripod is not set up, the square gives cover, is not a ROOM
    /// and allows a tripod action. Otherwise it returns OwnerDepth + 1 on an own square, so depth 2
    /// gives 3, and 0 on an enemy square or at depth -1.
    /// </summary>
    public int GetWillToMortar(Unit unit)
    {
        if (unit.IsDestroyed || !(unit.CurrentSide.Tripod.HasValue && !unit.CurrentSide.Tripod.Value) || (unit.Square.DefenseBonus <= 0 || unit.Square.TerrainType == MapTerrainType.ROOM))
            return 0;
        var pcAction = new TripodAction(unit);
        if (!pcAction.Consequence_CanDoAction)
            return 0;
        return unit.Square.Owner == unit.PlayerSide ? (int)unit.Square.OwnerDepth + 1 : 0;
    }

    /// <summary>
    /// Uses offensive scoring while any offensive target exists, and defensive scoring otherwise.
    /// </summary>
    public double GetPositionalValue(Unit unit, double oldDistanceFromNearestOffensiveTarget = 1000)
    {
        if (this.OffensiveTargets.Count > 0)
            return this.GetOffensiveValue(unit, oldDistanceFromNearestOffensiveTarget);

        return this.GetDefensiveValue(unit, oldDistanceFromNearestOffensiveTarget);
    }

    /// <summary>
    /// Digit-packed score for attacking. Vehicles, and anti-tank units when no offensive target is
    /// a vehicle, are scored defensively instead. An anti-tank unit is set to NORMAL_DEFENSIVE when
    /// GetAntiTankTargets finds nothing, which lasts until AssignRoles runs again. From high to low
    /// the digits are: leader cover and depth, assault possible, closing in, cover, ambush and low
    /// risk for anti-tank and sniper roles, and an objective within fire. The last three digits
    /// hold 100 − distance.
    /// </summary>
    public double GetOffensiveValue(Unit unit, double oldDistanceFromNearestOffensiveTarget = 1000)
    {
        if (unit.UnitType == UnitType.VEHICLE)
        {
            return this.GetDefensiveValue(unit, oldDistanceFromNearestOffensiveTarget);
        }
        if (unit.AIUnitRole == AIUnitRole.ANTI_TANK && this.GetAntiTankTargets(unit.PlayerSide).Count == 0)
        {
            unit.AIUnitRole = AIUnitRole.NORMAL_DEFENSIVE;
        }
        if (unit.AIUnitRole == AIUnitRole.ANTI_TANK && !this.OffensiveTargets.Exists(x => x is Unit && (x as Unit).UnitType == UnitType.VEHICLE))
        {
            return this.GetDefensiveValue(unit, oldDistanceFromNearestOffensiveTarget);
        }

        var result = 0;

        var distance = this.GetDistanceFromNearestOffensiveTarget(unit);
        var fireValue = this.GetAttackValue(unit, checkContext: false);
        // With the default penalty the bar is 250 − 20 = 230. That is far above any
        // fireValueMatrix or assaultValueMatrix entry, so this asks whether an attack valued from
        // targetValueMatrix is available.
        var assaultCanBeDone = fireValue.Value >= this.targetValueMatrix[2] + Math.Min(0, this.Penalty_OffensiveAssaultValue) - 20;

        if (unit.AIIsLeader || unit.AIUnitRole == AIUnitRole.LEADER || unit.AIUnitRole == AIUnitRole.TARGET_TO_DEFEND)
        {
            result *= 10;
            if (unit.Square.DefenseBonus > 0)
            {
                result++;
            }
            result *= 10;
            result += unit.Square.OwnerDepth >= this.Leader_Offensive_SafeDepth_Threshold ? 1 : 0;
        }
        // Take a plain unit with no assault, now closer than before, in cover, with no objective
        // in fire, at distance 4. The value goes 0, 0, 2, 21, 210, 210,000, then + 96 gives
        // 210,096.
        result *= 10;
        if (assaultCanBeDone)
        {
            result++;
        }
        result *= 10;
        if (!assaultCanBeDone)
        {
            if (distance < oldDistanceFromNearestOffensiveTarget)
            {
                result += 2;
            }
            else if (distance == oldDistanceFromNearestOffensiveTarget)
            {
                result += 1;
            }
        }
        result *= 10;
        if (unit.Square.DefenseBonus > 0)
        {
            result += 1;
        }

        if (unit.AIUnitRole == AIUnitRole.ANTI_TANK || unit.AIUnitRole == AIUnitRole.SNIPER)
        {
            result *= 10;
            bool ambushing = false;

            if (unit.CurrentSide.Ambush.HasValue && unit.CurrentSide.Ambush.Value)
            {
                ambushing = true;
            }
            else
            {

                var ambAct = new AmbushAction(unit);

                ambushing = ambAct.Consequence_CanDoAction;
                
            }
            result += ambushing ? 1 : 0;

            result *= 10;
            var rv = this.GetRisk(unit, false);
            result += rv.Value > 0.5 ? 0 : 1;

        }


        result *= 10;

        if (fireValue.Action != null && fireValue.Action.Objectives.Any(x => x.AIIsTarget && x.PlayerSide != this.PlayerSide)) result++;
        result *= 1000;
        result += 100 - (int)distance;
        this.DebugThought("Attack Value at: " + unit.GetPosition() + " = " + result + " (firevalue) " + fireValue.Value);
        return result;
    }

    /// <summary>
    /// Digit-packed score for holding ground. Only the ranking of squares for a single unit
    /// matters, since different roles produce different numbers of digits. Vehicles favour, in
    /// order: moving away from offensive targets, acceptable risk, the army's view of the enemy
    /// frontier, depth, and low risk. A unit that is itself a target favours depth, own ground,
    /// cover, low risk and not being seen. Other infantry favour role depth, own ground, nearness
    /// to defensive targets, cover, sighted targets and frontier view.
    /// </summary>
    public double GetDefensiveValue(Unit unit, double oldDistanceFromNearestOffensiveTarget = 1000)
    {

        // Set when an anti-tank or sniper unit sees a target; it only switches on the debug line
        // at the end.
        bool onderkant = false;
        var result = 1.0;
        if (unit == null || unit.IsDestroyed)
        {
            return 0;
        }
        if (unit.UnitType != UnitType.INFANTRY)
        {
            var risk = this.GetRisk(unit);
            if (this.OffensiveTargets.Count > 0 && oldDistanceFromNearestOffensiveTarget < 1000)
            {
                this.DebugThought("THERE ARE OFFENSIVE TARGETS");
                result *= 10;
                if (this.GetDistanceFromNearestOffensiveTarget(unit) > oldDistanceFromNearestOffensiveTarget)
                    result += 1;
            }
            this.DebugThought("Risk at " + unit.GetPosition() + " is " + risk.Value);
            result *= 10;
            if (risk.Value <= this.LightVehicle_AcceptableRisk_Threshold)
            {
                result += 1;
            }
            this.DebugThought("" + " + Acceptable Risk " + result);
            // Leaves four digits for GetOwnedEnemyFrontierSquares, which counts for the whole army
            // with this unit on its current trial square.
            result *= 10000;
            result += this.GetOwnedEnemyFrontierSquares();
            this.DebugThought(" + Frontier squares " + result);
            result *= 10;
            if (unit.Square.OwnerDepth >= this.DefensiveTarget_UnsafeDepth_Threshold)
            {
                result += 1;
            }
            this.DebugThought("+ Unsafe distance " + result);
            result *= 10;

            // 9 − risk keeps the last part positive and higher for lower risk; risk 0.3 adds 8.7.
            result += (9 - risk.Value);
            this.DebugThought("+ risk " + result);

            return result;
        }
        else
        {
            // Take depth 5, an own square, cover 2, risk 0.3 and 4 frontier squares seen. The
            // value goes 1, 11, 111, 1112, 11121, 111210.7, 11,121,070, then 11,121,165.
            // DefenseBonus is added as a number, not as a flag. Fewer frontier squares in view
            // score higher.
            if (unit.AIUnitRole == AIUnitRole.TARGET_TO_DEFEND)
            {
                result *= 10;

                if (unit.Square.OwnerDepth >= this.DefensiveTarget_SafeDepth_Threshold)
                {
                    result += 1;
                }
                result *= 10;
                if (unit.Square.Owner == this.PlayerSide)
                {
                    result += 1;
                }
                result *= 10;
                result += unit.Square.DefenseBonus;
                result *= 10;

                if (unit.Square.OwnerDepth >= this.DefensiveTarget_UnsafeDepth_Threshold)
                {
                    result += 1;
                }


                result *= 10;
                this.DebugThought("This unit is has a risk value of " + this.GetRisk(unit));
                result += 1 - Math.Min(1, this.GetRisk(unit).Value);
                result *= 100;
                this.DebugThought("This unit is has a frontier value of " + this.GetEnemyFrontierSquaresSeenBy(unit, false));
                result += 99 - this.GetEnemyFrontierSquaresSeenBy(unit, false);

                return result;

            }
            else
            {

                if (unit.AIUnitRole == AIUnitRole.ANTI_TANK || unit.AIUnitRole == AIUnitRole.SNIPER)
                {
                    result *= 10;
                    bool ambushing = false;

                    if (unit.CurrentSide.Ambush.HasValue && unit.CurrentSide.Ambush.Value)
                    {
                        ambushing = true;
                    }
                    else
                    {

                        var ambAct = new AmbushAction(unit);

                        ambushing = ambAct.Consequence_CanDoAction;

                    }
                    result += ambushing ? 1 : 0;

                    result *= 10;
                    var rv = this.GetRisk(unit);
                    result += rv.Value > 0.5 ? 0 : 1;

                }


                // Depth bar by role, first match: leader, anti-tank, sniper, then any unit with a
                // tripod side. Other units get no depth digit.
                var depth = unit.AIIsLeader ? this.Leader_SafeDepth_Threshold : (unit.AIIsAntiTank ? this.AntiTank_SafeDepth_Threshold : (unit.AIIsSniper ? this.Sniper_SafeDepth_Threshold : (unit.CurrentSide.Tripod.HasValue ? this.Tripod_SafeDepth_Threshold : -1)));

                if (depth > -1)
                {
                    result *= 10;
                    result += (unit.Square.OwnerDepth >= depth ? 1 : 0);
                }

                result *= 10;
                if (unit.Square.Owner == this.PlayerSide)
                {
                    result += 1;
                }

                result *= 10;
                if (this.GetDistanceFromNearestDefensiveTarget(unit) <= this.DefensiveTarget_FarDistance_Threshold)
                    result += 1;

                result *= 10;
                if (unit.Square.DefenseBonus > 0)
                {
                    result += 1;
                }

                // Opportunity fire adds into the same digit as cover, so that digit can reach 2.
                if (unit.Square.OpportunityFire && !unit.CurrentSide.OpportunityFire.HasValue)
                {
                  result += 1;
                }

                // Anti-tank and sniper units get two digits for how many enemy tanks or infantry
                // they can see within their first weapon's range.
                if (unit.AIUnitRole == AIUnitRole.ANTI_TANK || unit.AIUnitRole == AIUnitRole.SNIPER)
                {
                    var c = 0;
                    result *= 100;
                    var weaponsList = unit.AIUnitRole == AIUnitRole.ANTI_TANK ? this.GetAntiTankTargets(unit.PlayerSide.Enemy()) : this.GetSniperTargets(unit.PlayerSide.Enemy());
                    foreach (var tank in weaponsList)
                    {
                        var losTest = new LOSChecker { Watcher = unit, Target = tank, LimitedRange = unit.UsableWeapons[0].LimitedRange };
                        var chk = losTest.CheckLOS();
                        onderkant |= chk;
                        if (chk)
                        {
                            this.DebugThought("I am at " + unit.Square.Position + " I think I can see " + tank.Descr + " at " + tank.Square.Position);
                            c++;
                        }
                    }
                    result += c;
                    this.DebugThought("This antitank/sniper unit sees " + c + " targets");
                }

                result *= 10;
                if (this.GetDistanceFromNearestDefensiveTarget(unit) <= this.DefensiveTarget_NearDistance_Threshold)
                    result += 1;

                // Units that are not anti-tank add the army's frontier view. Anti-tank units
                // instead count, below, the visible squares that enemy vehicles hold or can reach.
                if (unit.AIUnitRole != AIUnitRole.ANTI_TANK)
                {
                    result *= 10000;
                    result += this.GetOwnedEnemyFrontierSquares();

                }
                result *= 100;
                if (unit.AIUnitRole == AIUnitRole.ANTI_TANK)
                {
                    var sqrs = this.GetSquaresReachableByVehicles(unit.PlayerSide.Enemy());
                    var unpopularSquare = 0;
                    foreach (var squa in sqrs)
                    {
                        var losTest = new LOSChecker { TargetSquare = squa, Watcher = unit, LimitedRange = unit.UsableWeapons[0].LimitedRange };
                        if (losTest.CheckLOS())
                        {
                            unpopularSquare++;
                        }
                    }
                    result += unpopularSquare;
                }
                else
                {
                    // Other units end the score with their attack value from this square.
                    result += this.GetAttackValue(unit).Value;
                }
                if (onderkant)
                {
                    this.DebugThought("At " + unit.Square.Position + " I Have " + result + " points ");
                }
                return result;
            }
        }
    }

    public List<Unit> GetSniperTargets(PlayerSide playerSide)
    {
        return this.GameState.Armies[(int)playerSide].Units.Where(x => x.UnitType == UnitType.INFANTRY && !x.IsDestroyed).ToList();
    }

    /// <summary>
    /// Returns the side's live tanks, or, only if there are none, its live units of type VEHICLE.
    /// </summary>
    public List<Unit> GetAntiTankTargets(PlayerSide playerSide)
    {
        var vehicles = this.GameState.Armies[(int)playerSide].Units.Where(x => x.UnitType == UnitType.TANK && !x.IsDestroyed).ToList();
        if (vehicles.Count == 0)
            vehicles = this.GameState.Armies[(int)playerSide].Units.Where(x => x.UnitType == UnitType.VEHICLE && !x.IsDestroyed).ToList();
        return vehicles;
    }

    /// <summary>
    /// Collects the squares under the front and rear of each anti-tank target, plus every square
    /// its plain movements can reach.
    /// </summary>
    public HashSet<MapSquare> GetSquaresReachableByVehicles(PlayerSide playerSide)
    {
        var squares = new HashSet<MapSquare>();
        var units = this.GetAntiTankTargets(playerSide);
        foreach (var unit in units)
        {
            if (!squares.Contains(unit.Front))
                squares.Add(unit.Front);
            if (!squares.Contains(unit.Rear))
                squares.Add(unit.Rear);

            var mvmts = unit.MovementEnumerator.EnumerateAsList(false);
            foreach (var mv in mvmts)
            {
                if (mv.ActionType == PlayerActionType.MOVEMENT && !squares.Contains(mv.Destination))
                    squares.Add(mv.Destination);
            }
        }

        return squares;
    }

    /// <summary>
    /// Fewest squares from the unit to any offensive target whose position maps to a square. 1000
    /// stands for no target, which covers a missing or destroyed unit and targets whose position or
    /// square is null.
    /// </summary>
    public double GetDistanceFromNearestOffensiveTarget(Unit unit)
    {
        if (unit == null || unit.IsDestroyed || this.OffensiveTargets == null || this.OffensiveTargets.Count == 0)
            return 1000;
        int min = 1000;
        foreach (var ot in this.OffensiveTargets)
        {
            var p = ot.GetPosition();
            if (p != null)
            {
                var s = this.GameState.GetMapSquareAt(p);
                if (s != null)
                {
                    int dist = s.GetDistanceFrom(unit.Square);
                    min = Math.Min(min, dist);
                }
            }
        }
        return min;
    }
    /// <summary>
    /// Same search over DefensiveTargets, with the same 1000 when nothing is found.
    /// </summary>
    public double GetDistanceFromNearestDefensiveTarget(Unit unit)
    {
        if (unit == null || unit.IsDestroyed || this.DefensiveTargets == null || this.DefensiveTargets.Count == 0)
            return 1000;
        int min = 1000;
        foreach (var ot in this.DefensiveTargets)
        {
            var p = ot.GetPosition();
            if (p != null)
            {
                var s = this.GameState.GetMapSquareAt(p);
                if (s != null)
                {
                    int dist = s.GetDistanceFrom(unit.Square);
                    min = Math.Min(min, dist);
                }
            }
        }
        return min;
    }
    /// <summary>
    /// Returns 0 unless the tripod is not set up, the square gives cover and OwnerDepth reaches
    /// Tripod_SafeDepth_Threshold. The unit must also be within the near distance of its
    /// AIDefensiveTarget when it has one, and a tripod action must be possible. It then returns the
    /// count of enemy frontier squares seen if that reaches its threshold. Failing that, it returns
    /// the count of shots the other side's first weapon has from here if that reaches its
    /// threshold, else 0. Seeing 1 square with 3 shots gives 3.
    /// </summary>
    public int GetWillToTripod(Unit unit)
    {
        if (unit.IsDestroyed || !(unit.CurrentSide.Tripod.HasValue && !unit.CurrentSide.Tripod.Value) || (unit.Square.DefenseBonus <= 0 || unit.Square.OwnerDepth < this.Tripod_SafeDepth_Threshold || (unit.AIDefensiveTarget != null && unit.Square.GetDistanceFrom(unit.AIDefensiveTarget.Square) > this.DefensiveTarget_NearDistance_Threshold)))
            return 0;
        var pcAction = new TripodAction(unit);
        if (!pcAction.Consequence_CanDoAction)
            return 0;

        var vision = this.GetEnemyFrontierSquaresSeenBy(unit, false);
        if (vision >= this.Tripod_FrontSquareToSee_Threshold)
            return vision;

        var otherWeapon = unit.OtherSide.Weapons[0];
        var shootings = otherWeapon.GetShootingEnumerator(unit).EnumerateAsList(false);
        var count = shootings.Count;
        if (count >= this.Tripod_EnemiesToSee_Threshold)
            return count;

        return 0;
    }
    /// <summary>
    /// Mirror of GetWillToTripod for a tripod that is set up. It returns 1, meaning take it down,
    /// only when neither the frontier sight count nor the shot count reaches its threshold, and 0
    /// otherwise.
    /// </summary>
    public int GetWillToUntripod(Unit unit)
    {
        if (unit.IsDestroyed || !(unit.CurrentSide.Tripod.HasValue && unit.CurrentSide.Tripod.Value))
            return 0;
        var pcAction = new TripodAction(unit);
        if (!pcAction.Consequence_CanDoAction)
            return 0;

        var vision = this.GetEnemyFrontierSquaresSeenBy(unit, false);
        if (vision >= this.Tripod_FrontSquareToSee_Threshold)
            return 0;

        var otherWeapon = unit.OtherSide.Weapons[0];
        var shootings = otherWeapon.GetShootingEnumerator(unit).EnumerateAsList(false);
        var count = shootings.Count;
        if (count >= this.Tripod_EnemiesToSee_Threshold)
            return 0;

        return 1;
    }

    /// <summary>
    /// Returns a fresh ActionValue with nothing set, so the flee digit in the priority methods
    /// depends only on ActionValue's default Value.
    /// </summary>
    public ActionValue GetWillToFlee(Unit unit)
    {
        var ret = new ActionValue();

        return ret;
    }

    /// <summary>
    /// Estimates how much harm the enemy can do to the unit where it stands. For each live enemy
    /// weapon with an attack value against the unit's type, it takes one shooting action at the
    /// unit. For each enemy able to assault within its movement plus 1 squares, it takes that
    /// enemy's assault actions. Each threat is priced in the value tables, and either the largest
    /// is kept or all are weighted by ActionValueList.GetValue. shootingAction, when given, is the
    /// unit's own planned shot, and its target's threats are scaled by the chance that target
    /// survives.
    /// </summary>
    public ActionValue GetRisk(Unit unit, bool canFire = true, bool canAssault = true, double[] weights = null, ShootingAction shootingAction = null)
    {
        string key = null;
        if (this.riskCache != null)
        {
            // Cache key: position plus a direction ring. One-square units use 0, non-tanks fold
            // directions 4 and above onto value − 4 so that 5 and 1 share a key, and tanks keep
            // the full direction.
            var dirRing = unit.Length == 1 ? "0" : (unit.UnitType != UnitType.TANK && unit.Direction.DirectionValue > 3) ? "" + (unit.Direction.DirectionValue - 4) : "" + (unit.Direction.DirectionValue);
            key = unit.GetPosition().ToString() + ";" + dirRing;
            if (this.riskCache.ContainsKey(key))
            {
                return this.riskCache[key];
            }
        }


        var targeted = shootingAction != null ? shootingAction.Target : null;

        weights = weights ?? this.riskWeights;

        var oneWeightLoop = weights.Length == 1;

        var mustStore = new ActionValueList();
        var storedVal = new ActionValue();

        if (canFire)
        {
            foreach (var enemy in this.GameState.EnemyArmy.Units)
            {
                if (enemy.IsDestroyed) continue;
                foreach (var wpn in enemy.UsableWeapons)
                {
                    int? attackValue = wpn.AttackValues[(int)unit.UnitType];
                    if (attackValue == null) continue;
                    ShootingAction shootAct = null;
                    int probability = 0;
                    if (wpn.IsAreaWeapon)
                    {
                        var areaShootings = wpn.GetAreaShootingEnumerator(enemy).GetAreaShootingActionsForTarget(unit, a => false);
                        if (areaShootings != null && areaShootings.Count > 0 && areaShootings[0].BlastArea.ShootingActions.Count > 0)
                        {
                            shootAct = areaShootings[0].BlastArea.ShootingActions[0];
                            probability = shootAct.Consequence_Probability;
                            if (areaShootings[0].MustRollDispersalDice)
                                probability /= 3;
                        }
                    }
                    else
                    {
                        shootAct = wpn.GetShootingEnumerator(enemy).GetShootingActionForTarget(unit, false);
                        if (shootAct != null)
                        {
                            probability = (int)shootAct.Consequence_Probability;
                        }
                    }
                    if (shootAct != null)
                    {
                        // If this enemy is the target of the planned shot, its threat is scaled by
                        // 1 − hit chance: with a 50% planned shot, a 60% threat becomes 30.
                        var attackChance = (double)(enemy == targeted ? 1 - shootingAction.Consequence_Probability / 100f : 1);

                        var riskValue = (int)(attackChance * (double)shootAct.Consequence_Probability);
                        // The column comes from the scaled chance / 16, at least 1, and the row
                        // from the importance band of the shot's target. 30 gives column 0, so
                        // importance 0.5 yields 0.15, while the unscaled 60 gives column 2 and
                        // 0.4.
                        var effectV = Math.Max(1, riskValue / 16);

                        if (riskValue > 0)
                        {
                            var ogm = Math.Min(this.fireValueMatrix.GetLength(0) - 1, (int)((double)this.fireValueMatrix.GetLength(0) * shootAct.Target.AIImportance));
                            var value = this.fireValueMatrix[ogm, effectV - 1];

                            if (oneWeightLoop)
                            {
                                if (storedVal.Value < value)
                                {
                                    storedVal.Value = value;
                                    storedVal.Action = shootAct;
                                }

                            }
                            else
                            {
                                mustStore.ActionValues.Add(new ActionValue { Action = shootAct, Value = value });
                            }
                        }



                    }
                }
            }
        }

        if (canAssault)
        {
            foreach (var enemy in this.GameState.EnemyArmy.Units)
            {
                if (enemy.IsDestroyed) continue;
                var asside = enemy.CurrentSide.Assault.HasValue ? enemy.CurrentSide : (enemy.OtherSide.Assault.HasValue ? enemy.OtherSide : null);
                if (asside != null && enemy.Square.GetDistanceFrom(unit.Square) <= asside.Movements + 1)
                {
                    var mvmts = enemy.MovementEnumerator.EnumerateAsList(false);
                    foreach (var mvmt in mvmts)
                    {
                        var asltAct = mvmt as AssaultAction;
                        if (asltAct != null && asltAct.Consequence_Probability > 0)
                        {
                            // The row is defender importance minus this unit's importance,
                            // rounded, plus 1, clamped to 0..2. The column is clamped to 1..6 and
                            // then used as index − 1.
                            var ogm = Math.Max(0, Math.Min(this.assaultValueMatrix.GetLength(0) - 1, (int)Math.Round(asltAct.Defender.AIImportance - unit.AIImportance, 0) + 1));
                            var attackChance = (double)(enemy == targeted ? 1 - shootingAction.Consequence_Probability / 100f : 1);
                            var finalAssaultp = (int)(asltAct.Consequence_Probability * attackChance);
                            var effectV = Math.Max(Math.Min(Math.Max(1, finalAssaultp / 16), this.assaultValueMatrix.GetLength(1)), 1);
                            if (finalAssaultp > 0)
                            {

                                var value = this.assaultValueMatrix[ogm, effectV - 1];

                                if (weights == this.singleWeight)
                                {
                                    if (storedVal.Value < value)
                                    {
                                        storedVal.Value = value;
                                        storedVal.Action = asltAct;
                                    }

                                }
                                else
                                {
                                    mustStore.ActionValues.Add(new ActionValue { Action = asltAct, Value = value });
                                }
                            }
                        }
                    }
                }
            }
        }
        // The result is stored only while riskCache is on.
        var val = oneWeightLoop ? storedVal : mustStore.GetValue(weights);
        if (this.riskCache != null)
            this.riskCache.Add(key, val);

        return val;
    }

    /// <summary>
    /// Values the unit's best offensive option from where it stands. Every usable weapon, or only
    /// usableWeapon when one is given, yields candidate shots. Area weapons yield blast areas, and
    /// an assault side yields assault moves. Each candidate is priced in the value tables and the
    /// list is folded by attackWeights; the returned ActionValue carries the chosen Action. A
    /// mortar whose tripod is not set up gets an empty ActionValue.
    /// </summary>
    public ActionValue GetAttackValue(Unit unit, bool canFire = true, bool canAssault = true, UnitWeapon usableWeapon = null, bool checkContext = true)
    {
        if (unit.AIUnitRole == AIUnitRole.MORTAR && !unit.CurrentSide.Tripod.Value)
        {
            return new ActionValue();
        }
        var ret = new ActionValueList();
        if (unit != null && !unit.IsDestroyed)
        {
            if (canFire)
            {
                foreach (var w in unit.UsableWeapons)
                {
                    if (usableWeapon != null && w != usableWeapon) continue;
                    if (w.IgnoreDamageRoll) continue;
                    if (w.IsAreaWeapon)
                    {
                        var areas = w.GetAreaShootingEnumerator(unit).EnumerateAsList(checkContext);
                        foreach (var area in areas)
                        {
                            double areaValue = 0;
                            foreach (var shootAct in area.BlastArea.ShootingActions)
                            {
                                // Effect value = 7 − defender modifiers + attacker modifiers,
                                // clamped to 1..6, and effect 1 counts as no effect. Modifiers of
                                // 3 and 1 give 5: column 4, which is 0.65 in the middle row, or
                                // 600 if the target is an enemy objective.
                                int effectValue = Math.Max(1, Math.Min(6, 7 - shootAct.DefenderModifiersSum + shootAct.AttackerModifiersSum));
                                if (effectValue > 1)
                                {
                                    var ogm = Math.Min(this.fireValueMatrix.GetLength(0) - 1, (int)((double)this.fireValueMatrix.GetLength(0) * shootAct.Target.AIImportance));
                                    var damageValue = this.fireValueMatrix[ogm, effectValue - 1];
                                    if (shootAct.Target.AIIsTarget && shootAct.Target.PlayerSide != this.PlayerSide)
                                    {
                                        damageValue = this.targetValueMatrix[effectValue - 1];
                                    }
                                    // Hits on own units inside the blast subtract from the area's
                                    // value.
                                    if (shootAct.Target.PlayerSide == this.PlayerSide)
                                    {
                                        areaValue -= damageValue;
                                    }
                                    else
                                    {
                                        areaValue += damageValue;
                                    }
                                }
                            }
                            if (areaValue > this.AreaWeapon_MinAttackValue_Threshold)
                            {
                                // With dispersal, the aimed area counts double, each scatter area
                                // is added, and the sum is divided by 6. An aimed value of 1.2
                                // with scatter areas of 0.5, 0, −0.3 and 0.2 gives (2.4 + 0.4) / 6
                                // ≈ 0.47.
                                if (area.MustRollDispersalDice)
                                {
                                    areaValue *= 2;
                                    foreach (var scatterArea in area.ScatterAreas)
                                    {
                                        double scatterAreaValue = 0;
                                        foreach (var shootAct in scatterArea.ShootingActions)
                                        {
                                            int effectValue = Math.Max(1, Math.Min(6, 7 - shootAct.DefenderModifiersSum + shootAct.AttackerModifiersSum));
                                            if (effectValue > 1)
                                            {
                                                var ogm = Math.Min(this.fireValueMatrix.GetLength(0) - 1, (int)((double)this.fireValueMatrix.GetLength(0) * shootAct.Target.AIImportance));
                                                var damageValue = this.fireValueMatrix[ogm, effectValue - 1];
                                                if (shootAct.Target.AIIsTarget && shootAct.Target.PlayerSide != this.PlayerSide)
                                                {
                                                    damageValue = this.targetValueMatrix[effectValue - 1];
                                                }

                                                if (shootAct.Target.PlayerSide == this.PlayerSide)
                                                {
                                                    scatterAreaValue -= damageValue;
                                                }
                                                else
                                                {
                                                    scatterAreaValue += damageValue;
                                                }
                                            }
                                        }
                                        areaValue += scatterAreaValue;
                                    }
                                    areaValue /= 6;
                                }
                                ret.ActionValues.Add(new ActionValue { Action = area, Value = areaValue });
                            }
                        }
                    }
                    else
                    {
                        var shootings = w.GetShootingEnumerator(unit).EnumerateAsList(checkContext);
                        foreach (var shootAct in shootings)
                        {
                            int effectValue = Math.Max(1, Math.Min(6, 7 - shootAct.DefenderModifiersSum + shootAct.AttackerModifiersSum));
                            if (effectValue > 1)
                            {
                                var ogm = Math.Min(this.fireValueMatrix.GetLength(0) - 1, (int)((double)this.fireValueMatrix.GetLength(0) * shootAct.Target.AIImportance));
                                var damageValue = this.fireValueMatrix[ogm, effectValue - 1];
                                if (shootAct.Target.AIIsTarget && shootAct.Target.PlayerSide != this.PlayerSide)
                                {
                                    damageValue = this.targetValueMatrix[effectValue - 1];
                                }

                                ret.ActionValues.Add(new ActionValue { Action = shootAct, Value = damageValue });
                            }
                            else if (w.SuppressiveFire)
                            {
                              // A suppressive weapon with no damaging effect is checked again with
                              // the shot marked suppressive. If the effect then exceeds 1, it is
                              // priced at the first column minus 0.02: in the lowest row 0.05 −
                              // 0.02 = 0.03, below any damaging hit on that band.
                              shootAct.IsSuppressiveFire = true;
                              effectValue = Math.Max(1, Math.Min(6, 7 - shootAct.DefenderModifiersSum + shootAct.AttackerModifiersSum));
                              if (effectValue > 1)
                              {
                                var ogm = Math.Min(this.fireValueMatrix.GetLength(0) - 1, (int)((double)this.fireValueMatrix.GetLength(0) * shootAct.Target.AIImportance));
                                ret.ActionValues.Add(new ActionValue { Action = shootAct, Value = (this.fireValueMatrix[ogm, 0] - .02) });
                              }
                            }
                        }
                    }
                }
            }
            if (canAssault)
            {
                if (unit.CurrentSide.Assault.HasValue)
                {
                    var mvmts = unit.MovementEnumerator.EnumerateAsList(checkContext);

                    foreach (var mv in mvmts)
                    {
                        var asltAct = mv as AssaultAction;
                        if (asltAct != null && asltAct.Consequence_Probability > 0)
                        {
                            var ogm = Math.Max(Math.Min(this.assaultValueMatrix.GetLength(0) - 1, (int)Math.Round(asltAct.Defender.AIImportance - unit.AIImportance, 0) + 1), 0);
                            // Column = probability / 16, used directly as an index and clamped to
                            // 0..5, unlike GetRisk. Probability 40 against a defender of 1.0 by an
                            // attacker of 0.2 gives row 2, column 2, so 0.8. Against an enemy
                            // objective it is targetValueMatrix[2] + penalty = 250.
                            var effectValue = asltAct.Consequence_Probability / 16;

                            if (effectValue >= this.assaultValueMatrix.GetLength(1))
                                effectValue = this.assaultValueMatrix.GetLength(1) - 1;
                            if (effectValue <= 0) effectValue = 0;

                            var value = this.assaultValueMatrix[ogm, effectValue];
                            if (asltAct.Defender.AIIsTarget && asltAct.Defender.PlayerSide != this.PlayerSide)
                            {
                                value = this.targetValueMatrix[effectValue] + this.Penalty_OffensiveAssaultValue;
                            }
                            ret.ActionValues.Add(new ActionValue { Action = asltAct, Value = value });

                        }
                    }
                }
            }
        }

        var act = ret.GetValue(this.attackWeights);
        return act;
    }

    public void DoBestDeploymentAction()
    {
        var action = this.GetBestDeploymentAction();
        if (action != null)
            action.DoAction(true);
    }

    /// <summary>
    /// Places every deployable unit not fixed by design. Units are ranked by importance and taken
    /// off the board. Each is flipped to its back side when that side offers ambush or tripod, and
    /// faced in the army's direction. Unit types are then handled from numeric value 2 down to 0.
    /// Each unit goes to the legal square with the highest 100 × defensive value + attack value;
    /// scouts may use any square, others only the army's deployment squares. Units placed earlier
    /// stay on the board while later ones are scored, and the returned DeploymentAction is built
    /// after all placements.
    /// </summary>
    public DeploymentAction GetBestDeploymentAction()
    {
        Army ownerArmy = this.GameState.OwnArmy;
        var allDeployableUnits = new DeploymentAction(ownerArmy).DeployableUnits.Where(x => !x.IsDeployedByDesign).ToList();
        if (allDeployableUnits.Count == 0) return null;
        this.EvaluateMapOwners();
        this.EvaluateUnits();
        allDeployableUnits.Sort((x, y) => y.AIImportance.CompareTo(x.AIImportance));
        foreach (var unit in allDeployableUnits)
        {
            unit.Square = null;
            unit.CurrentSide = unit.BackSide.Ambush.HasValue || unit.BackSide.Tripod.HasValue ? unit.BackSide : unit.FrontSide;
            unit.Direction = ownerArmy.Direction;
        }
        for (int i = 2; i >= 0; i--)
        {
            foreach (var unit in allDeployableUnits.Where(x => (int)x.UnitType == i))
            {
                var bAD = double.MinValue;
                MapSquare current = null;
                foreach (var square in unit.CurrentSide.Scout.HasValue ? this.gameState.Squares : ownerArmy.DeploymentSquares)
                {
                    // Units of type value 0 consider only squares with a defense bonus.
                    if (i == 0 && square.DefenseBonus == 0)
                        continue;
                    if (unit.CanBeDeployedAt(square, ownerArmy.Direction))
                    {
                        unit.Square = square;
                        var ad = 100 * this.GetDefensiveValue(unit) + this.GetAttackValue(unit).Value;
                        if (ad > bAD)
                        {
                            current = unit.Square;
                            bAD = ad;
                        }
                        unit.Square = null;
                    }
                }
                // A unit with no legal square is left with Square null.
                unit.Square = current;
            }
        }
        return new DeploymentAction(ownerArmy);
    }
    #region Private Fields
    /// <summary>
    /// Lock object for isThinking.
    /// </summary>
    private object m_Handle = new object();

    /// <summary>
    /// Backing field holding the AI's own copy of the state.
    /// </summary>
    private GameState gameState;

    /// <summary>
    /// Thread started by HandleOnTurnChanged for each turn.
    /// </summary>
    private Thread m_Thread;

    private bool isThinking;
    #endregion Private Fields


}
