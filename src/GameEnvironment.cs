using UnityEngine;

/// <summary>
/// The one object that outlives every scene and holds the scene manager. LevelZero carries it:
/// it boots the environment there and goes on to the main menu.
/// </summary>
public class GameEnvironment : MonoBehaviour {
	private static GameEnvironment instance;

	public SMSceneManager SceneManager = new SMSceneManager();

	public static GameEnvironment Instance {
		get {
			if (instance == null) {
				instance = new GameObject("GameEnvironment").AddComponent<GameEnvironment>();
			}
			return instance;
		}
	}

	void Awake() {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	void Start() {
		if (Application.loadedLevelName == "LevelZero") {
			Instance.SceneManager.LoadLevel("MainMenu");
		}
		if (instance != this) {
			Destroy(gameObject);
		}
	}
}
