/*
 * Turns the scenario built in the skirmish menu into a playable game state and then loads the
 * battle scene. It adds a points-based victory condition and an occupy side objective for each
 * building that has room squares. It also drops random bonus items, each tied by a USE condition
 * to a locked prize recruitment option. Both armies are then deployed, turn order and enemy
 * berserk chances are set, a backup is taken and "FieldMain" is loaded. It reads LastTurn and
 * PointsForSideObjective, which SelectMapButton and the static fields set beforehand.
 */
using System.Linq;
using UnityEngine;
using LinqTools;

public partial class PanelQuickMenu : MonoBehaviour
{
    private void StartNewGame()
    {
        var g = Scenario.GameState;
        // Any existing condition means setup has already run, so the method returns rather than
        // adding a second set of victory, occupy and unlock conditions.
        if (g.ConditionSet.Conditions.Count > 0)
            return;

        g.CacheMap();

        foreach (var army in g.Armies)
        {
            army.Src = null;
        }

        g.LastTurn = LastTurn;

        // Create the VICTORY consequence
        var cVictory = new Condition()
        {
            Action = ConditionAction.POINTS,
            TargetQuantity = g.EnemyArmy.KillableWinPoints / 2 / 10 * 10,
            PlayerSide = g.OwnSide.Value,
        };

        // The victory threshold is half the enemy's killable win points, rounded down to a
        // multiple of ten by integer division: 1234 gives 617, then 61, then 610.
        cVictory.AddChild(new Consequence()
        {
            Action = ConsequenceAction.VICTORY,
            PlayerSide = g.OwnSide.Value
        });

        g.ConditionSet.AddChild(cVictory);

        // Random Instant Action. Loops through the buildings with terrain type of room,
        // and if it finds a match, creates the conditions
        g.PointsForSideObjective = PointsForSideObjective;

        foreach (var aBuilding in g.Buildings)
        {
            // Only ROOM squares count as targets; a building with none of them gets no occupy
            // objective.
            var finalLocation = aBuilding.Squares.Where(x => x.TerrainType == MapTerrainType.ROOM).Select(x => x.Position).ToArray();
            if (finalLocation.Length > 0)
            {
                // Create the OCCUPY condition. (Yellow and brown flags)
                var cOccupy = new Condition()
                {
                    Action = ConditionAction.OCCUPY,
                    MustBeAlone = true,
                    Locations = finalLocation,
                    PlayerSide = g.OwnSide.Value,
                    ActorsQuantity = 1
                };

                // Create the SIDE_OBJECTIVE consequence
                cOccupy.AddChild(new Consequence()
                {
                    Action = ConsequenceAction.SIDE_OBJECTIVE,
                    PlayerSide = g.OwnSide.Value
                });

                g.ConditionSet.AddChild(cOccupy);
            }
        }
        g.EnemyArmy.Direction = new Direction45(4);

        g.OwnArmy.Direction = new Direction45(8);

        Debug.Log(g.ToXmlString());

        // ITEMS
        // ============================================

        var items = XmlGameEntity.GetAllFromRepository<Item>(true, false).Where(x => x.IsBonus).ToList();
        Debug.Log("Found " + items.Count + " items");
        foreach (var item in items)
        {
            Debug.Log("Item is " + item.PlayerSide + " " + item.Name);
        }

        // There is one item for every 7 map columns, so a map 14 wide gets 2 items; the same count
        // drives the recruitment unlocks below.
        int nItems = g.Map.Width / 7;
        
        // Random.value <= 0.2 adds the extra item about one time in five; inserting it at index 0
        // makes it the first item placed.
        bool addRexTank = UnityEngine.Random.value <= REX_PROBABILITY;

        if (addRexTank)
        {
            items.Insert(0, new Item(){
                Src = "ITEM_REX"
            });
        }

        var bogusInfantry = new Unit() { Src = "GE_HERO_LUDWIG"}; // A fake unit to check what squares are crossed out
        // Random selection of squares where the items can be dropped
        var possibleLocations = g.Squares.Where(x => x.Y >= MIN_ITEMS_DROP_Y && x.Y <= MAX_ITEMS_DROP_Y && x.CanBeCrossedBy(bogusInfantry)).ToArray();
        

        for (int i = 0; i < nItems; ++i)
        {
            g.AddChild(items[i]);

            // Random squares within the allowed rows are drawn until one holds no item yet; the
            // item's Square stays null until then.
            while (items[i].Square == null)
            {
                var aSquare = possibleLocations[UnityEngine.Random.Range(0, possibleLocations.Length)];
                if (g.GetItemsAt(aSquare.Position).Count == 0)
                {
                    items[i].Square = aSquare;
                }
            }
        }

        // ============================================

        // LOCKED RECRUITMENT OPTIONS
        var options = XmlGameEntity.GetAllFromRepository<RecruitmentOption>()
                            .Where(x => x.PlayerSide == g.OwnSide.Value && x.IsPrize).ToList();
        options.Shuffle();
        // Recruitment tile on the own side that is not visible
        var rt = g.OwnArmy.RecruitmentTiles.Find(x => !x.VisibleInEditor);
        // Item i and recruitment option i are paired, so using that item unlocks that option.
        for (int i = 0; i < nItems; ++i)
        {
            var rs = new RecruitmentSlot();
            rt.AddChild(rs);

            // The repository option is replaced in the list by a new locked option that refers to
            // it by name; this copy is both attached to the slot and named as the consequence's
            // actor.
            options[i] = new RecruitmentOption()
            {
                Src = options[i].Name,
                IsLocked = true
            };                

            rs.AddChild(options[i]);


            var unlocker = new Condition()
            {
                Action = ConditionAction.USE,
                Targets = new XmlGameEntity[] { items[i] },
                TargetQuantity = 1,
                PlayerSide = g.OwnSide.Value,
            };
            var consequence = new Consequence()
            {
                Action = ConsequenceAction.OPTIONS_UNLOCK,
                Actors = new XmlGameEntity[] { options[i] },
                PlayerSide = g.OwnSide.Value
            };
            unlocker.AddChild(consequence);

            g.ConditionSet.AddChild(unlocker);
        }

        // Create the units
        foreach (var a in new[] { g.OwnArmy, g.EnemyArmy })
        {
            a.DumbDeploy();
        }

        g.Phase = Phase.DEPLOY;
        g.TurnSide = g.OwnArmy.PlayerSide;
        g.TurnInitiative = g.OwnArmy.PlayerSide;
        // The array has LastTurn + 1 entries, but the loop fills only the first LastTurn of them,
        // rising linearly from 0 to 100. With LastTurn 4 the values are 0, 33, 66 and 100, and the
        // last entry stays 0.
        g.EnemyArmy.BerserkChances = new int[g.LastTurn + 1];
        for (int i = 0; i < g.LastTurn; ++i)
        {
            g.EnemyArmy.BerserkChances[i] = (100 * i) / (g.LastTurn - 1);
        }

        // The backup is taken after deployment and turn setup, so it holds the state the battle
        // starts from.
        g.DoBackup();
        Debug.Log(g.ToXmlString());
        var sceneManager = GameEnvironment.Instance.SceneManager;
        sceneManager.LoadLevel("FieldMain", "Transitions/SMFadeTransition");
    }
}
