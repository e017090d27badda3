using UnityEngine;

/// <summary>
/// The main menu's online login window. A login (typed in the window, or tried quietly with the
/// stored id and password) goes through MultiplayerManager.Authenticate; on success ScoreManager
/// stores the login and synchronizes the scores. The server answers on a worker thread, so the
/// result is handled through ThreadManager on the main thread.
/// </summary>
public class PanelLogin : MonoBehaviour {

	public GameObject winLogin;
	public UIInput inputLogin;
	public UIInput inputPassword;
	public UIInput inputEmail;
	public UILabel lblMessage;

	/// <summary>
	/// Set while a login this window did not start is running (MenuStart's quiet login at start):
	/// its result only updates the stored login and leaves the window and menu alone.
	/// </summary>
	[System.NonSerialized]
	public bool avoidLoginAction;

	/// <summary>
	/// The id and password of the login running or last tried.
	/// </summary>
	[System.NonSerialized]
	public string authID;
	[System.NonSerialized]
	public string authPassword;

	private System.Action onLogin;
	private bool listening;

	void Awake()
	{
		Listen();
	}

	/// <summary>
	/// Opens the window with the last id filled in. onDone runs after a successful login; with
	/// null the menu comes back (or the online lobby opens if the menu asked for it).
	/// </summary>
	public void ShowLogin(System.Action onDone)
	{
		Listen();
		onLogin = onDone;
		avoidLoginAction = false;
		winLogin.SetActive(true);
		inputLogin.value = string.IsNullOrEmpty(authID) ? ScoreManager.Window.LoginLastId : authID;
		inputPassword.value = string.Empty;
		lblMessage.text = string.Empty;
	}

	/// <summary>
	/// Logs in with the stored id and password without showing the window; the window opens
	/// only if that login fails.
	/// </summary>
	public void AttemptLogin(System.Action onDone)
	{
		onLogin = onDone;
		Login(ScoreManager.Window.LoginLastId, ScoreManager.Window.LoginLastPassword);
	}

	public void OnLoginButton()
	{
		Login(inputLogin.value, inputPassword.value);
	}

	public void OnRegisterButton()
	{
		Listen();
		avoidLoginAction = false;
		authID = inputLogin.value;
		authPassword = inputPassword.value;
		lblMessage.text = string.Empty;
		MultiplayerManager.Instance.Register(new MainParams() { login = authID, password = authPassword, email = inputEmail.value, serialNum = "new" });
	}

	public void OnCancelButton()
	{
		onLogin = null;
		gameObject.SetActive(false);
		MenuStart menu = FindObjectOfType<MenuStart>();
		if (menu != null)
			menu.Init();
	}

	private void Login(string id, string password)
	{
		Listen();
		avoidLoginAction = false;
		authID = id;
		authPassword = password;
		MultiplayerManager.Instance.Authenticate(new MainParams() { login = id, password = password, serialNum = "new" });
	}

	private void Listen()
	{
		if (!listening)
		{
			MultiplayerManager.Instance.OnFinishedAuthenticate += OnFinishedAuthenticate;
			MultiplayerManager.Instance.OnFinishedRegister += OnFinishedRegister;
			listening = true;
		}
	}

	void OnDestroy()
	{
		if (listening)
		{
			MultiplayerManager.Instance.OnFinishedAuthenticate -= OnFinishedAuthenticate;
			MultiplayerManager.Instance.OnFinishedRegister -= OnFinishedRegister;
		}
	}

	private void OnFinishedAuthenticate(object sender, SerialInformation info)
	{
		int errorCode = info.ErrorCode;
		ThreadManager.AddTask(() => LoginFinished(errorCode));
	}

	private void OnFinishedRegister(object sender, Auth auth)
	{
		int errorCode = auth.ErrorCode;
		ThreadManager.AddTask(() => {
			if (errorCode == 0)
				Login(authID, authPassword);
			else
				lblMessage.text = MultiplayerManager.GetServerMessageDescription(errorCode);
		});
	}

	private void LoginFinished(int errorCode)
	{
		if (avoidLoginAction)
		{
			avoidLoginAction = false;
			if (errorCode == 0)
				ScoreManager.Window.SynchronizeAfterLogin();
			return;
		}

		if (errorCode != 0)
		{
			gameObject.SetActive(true);
			winLogin.SetActive(true);
			lblMessage.text = MultiplayerManager.GetServerMessageDescription(errorCode);
			return;
		}

		ScoreManager.Window.SynchronizeAfterLogin();
		winLogin.SetActive(false);
		gameObject.SetActive(false);

		System.Action done = onLogin;
		onLogin = null;
		if (done != null)
		{
			done();
			return;
		}
		MenuStart menu = FindObjectOfType<MenuStart>();
		if (menu == null)
			return;
		if (menu.shouldOpenMultiplayer)
			GameEnvironment.Instance.SceneManager.LoadLevel("PlayOnline", "Transitions/SMFadeTransition");
		else
			menu.Init();
	}
}
