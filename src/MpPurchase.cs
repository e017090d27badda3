/*
 * Drives the multiplayer army purchase screen. Start hands the scenario being played and the
 * current army's points to the purchase panel, or returns to the PlayOnline scene when no scenario
 * is set. The Play button validates the orders, moves the game to its next phase and turn side,
 * and uploads the scenario. Update then polls MultiplayerManager's IsUploadedScenario flag and
 * switches to FieldMain when it is this player's deploy turn, or back to PlayOnline otherwise.
 */
using UnityEngine;

public class MpPurchase : MonoBehaviour {
	public PanelPurchase panelPurchase;

	void Start () {
        if (MultiplayerManager.Instance.PlayingScenario != null) {
            panelPurchase.scenario = MultiplayerManager.Instance.PlayingScenario;
            panelPurchase.campaign = new Campaign() {
                Gold = panelPurchase.scenario.GameState.CurrentTurnArmy.Points,
            };
            panelPurchase.playerSide = panelPurchase.scenario.GameState.OwnSide.Value;
            panelPurchase.Init();
        }
        else {
            GameEnvironment.Instance.SceneManager.LoadLevel("PlayOnline", "Transitions/SMFadeTransition");
        }
	}

    void Update() {
        if (MultiplayerManager.Instance.IsUploadedScenario == true) {
            // Clearing the flag first means each upload triggers only one scene change.
            MultiplayerManager.Instance.IsUploadedScenario = false;
            var gameState = panelPurchase.scenario.GameState;
            if (gameState != null) {
                var sceneManager = GameEnvironment.Instance.SceneManager;
                if (gameState.Phase == Phase.DEPLOY && gameState.TurnSide == gameState.OwnSide) {
                    sceneManager.LoadLevel("FieldMain", "Transitions/SMFadeTransition");
                } else {
                    sceneManager.LoadLevel("PlayOnline", "Transitions/SMFadeTransition");
                }
            }
        }
    }

    public void Button_Click() {
        var gameObject = UIButton.current.gameObject;
        // Buttons are told apart by the name of their GameObject.
        if (gameObject.name == "sprBtnBack") {
            var sceneManager = GameEnvironment.Instance.SceneManager;
            sceneManager.LoadLevel("PlayOnline", "Transitions/SMFadeTransition");
        }
        else if (gameObject.name == "sprBtnPlay") {
            OnPlay();
        }
    }

	public void OnPlay() {
		if (panelPurchase.CheckThatOrdersAreOk() == true) {
			var gameState = panelPurchase.scenario.GameState;
			gameState.OwnArmy.HasPurchased = true;
			// Direction 4 is used when the enemy has already bought its army, and 0 when this army
			// buys first.
			gameState.OwnArmy.Direction = gameState.EnemyArmy.HasPurchased ? new Direction45(4) : new Direction45(0);
			gameState.OwnArmy.DumbDeploy();
			// When both armies have purchased, play moves to deployment, starting with the side
			// that holds the initiative. Otherwise the enemy gets the purchase turn.
			if (gameState.EnemyArmy.HasPurchased) {
				gameState.Phase = Phase.DEPLOY;
                gameState.TurnSide = gameState.TurnInitiative;
            } else {
				gameState.Phase = Phase.PURCHASE;
                gameState.TurnSide = gameState.EnemyArmy.PlayerSide;
            }
            WinMessage.Show("Recruiting the army...", false, true, null, null, null, "Please Wait", false);
			UploadScenario();
		}
	}

    public void UploadScenario() {
        var gameState = panelPurchase.scenario.GameState;
        gameState.DoBackup();
        var multiplayerManager = MultiplayerManager.Instance;
        // The own player is the one matching the login name, and the other player is the first one
        // listed under any other name.
        var ownPlayer = multiplayerManager.PlayingGamesList.Players.Find(x => x.Name == multiplayerManager.MainParams.login);
        var otherPlayer = multiplayerManager.PlayingGamesList.Players.Find(x => x.Name != multiplayerManager.MainParams.login);
	    var nextPlayer = (gameState.TurnSide == gameState.OwnSide) ? ownPlayer : otherPlayer;
        // The turn number sent is one past the current TurnCount, and the winning side is always
        // sent as 0.
        multiplayerManager.UploadScenarioInstance(new UploadInstanceGETParameters {
            GameOver = gameState.IsGameOver ? 1 : 0,
            InstanceID = multiplayerManager.PlayingGamesList.InstanceID,
            TurnNum = gameState.TurnCount + 1,
            PlayerNext = nextPlayer.Name,
            SideNext = nextPlayer.Side,
            WinningSide = 0
        }, gameState.FindAncestor<Scenario>());
	}
}
