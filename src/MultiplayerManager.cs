/*
 * Client for a play-by-email game server. Each request is an HTTP GET or POST to a PHP script
 * picked by ScriptsList, and the public properties of a parameter object become the query string.
 * Every script call, whether made inline or on a new thread, goes through CallServerFunction. That
 * method runs one request at a time under a lock, splits the reply into a numeric status line and
 * a body line, and passes both to a callback. Callbacks store results in lock-guarded properties
 * that callers poll. Authentication must come first, because its reply sets the session cookie for
 * later requests and the login used to tell the opponent apart.
 */
using UnityEngine;
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Xml;
using Parse;
using Pathfinding.Serialization.JsonFx;

public class MultiplayerManager
{
    public string serialNum;
    /// <summary>
    /// Last status code from IssueChallenge, AcceptChallenge or a download callback, whichever
    /// finished last. The two synchronous calls set it to -1 when the reply's first line is not a
    /// number. It is written from worker threads without a lock.
    /// </summary>
    public int ErrorCode = 0;
	
	/// <summary>
	/// Holds only the most recently started worker; earlier threads keep running with no reference
	/// kept here.
	/// </summary>
	private Thread m_Thread;
	/// <summary>
	/// A new client is created for each request inside the lock. FetchCookie reads this field, so
	/// it sees the headers of whichever request assigned it last.
	/// </summary>
	public WebClient client;

    static MultiplayerManager instance = null;

    /// <summary>
    /// ScriptsList file names are appended directly to this, so it must end with '/'.
    /// </summary>
    public string BaseHref = "https://www.pbem-server.example/PBEM2/hon_iPad/";

    PbemCrc32 pbemCrc32 = new PbemCrc32();
	
	/// <summary>
	/// Set only when a reply carries a nonzero status; nothing in this class resets it to zero.
	/// </summary>
	int serverErrorCode = 0;
		
    public Scenario PlayingScenario { get; set; }
    public GamesList PlayingGamesList { get; set; }

    /// <summary>
    /// Returns the first player whose name differs from the login. If there is no such player, Find
    /// returns null and reading Name throws.
    /// </summary>
    public string OpponentName
    {
        get
        { return PlayingGamesList.Players.Find(x => x.Name != MainParams.login).Name; }
    }

    public string OwnName
    {
        get
        { return MainParams.login; }
    }

    /// <summary>
    /// Set by Authenticate or Register; its login is filled in from the serial lookup during
    /// authentication.
    /// </summary>
    public MainParams MainParams { get; set; }

    /// <summary>
    /// Captured from a Set-Cookie header by FetchCookie and sent back on every later request by
    /// AddCookie.
    /// </summary>
    public string AuthCookie { get; set; }
    public string CookieName { get; set; }

    /// <summary>
    /// Becomes true only in OnSerialInformation. OnGetGamesList drops its results while this is
    /// false.
    /// </summary>
    public bool IsAuthenticated { get; set; }
    public bool IsAuthenticating { get; set; }

    public delegate void OnFinishedAuthenticateEvent(object sender, SerialInformation serialinformation);
    public event OnFinishedAuthenticateEvent OnFinishedAuthenticate;
   
    public delegate void OnFinishedRegisterEvent(object sender, Auth auth);
    public event OnFinishedRegisterEvent OnFinishedRegister;
	
    /// <summary>
    /// The server sends games lists as a bare JSON array, so the reply is wrapped as {"result":
    /// ...} to give JsonReader an object to map.
    /// </summary>
    public class GamesListResult {
		public List<GamesList> result;
	}
    /// <summary>
    /// Two copies are kept, each from its own deserialization, so changes through one never show in
    /// the other.
    /// </summary>
    private GamesListResult gamesLists = null;
    private GamesListResult gamesListsForSwitcher = null;

    public class ListChallengesResult {
		public List<ListChallenges> result;
	}
    private ListChallengesResult listChallenges = null;

    public int AcceptChallengeErrorCode;

    /// <summary>
    /// Null while a download is in progress or after one fails; filled only by the matching
    /// callback.
    /// </summary>
    private string downloadedScenarioInstance = null;
    private bool isDownloadingScenarioInstance = false;
    private string downloadedScenarioInstanceForSwitcher = null;
    private bool isDownloadingScenarioInstanceForSwitcher = false;
    /// <summary>
    /// Checked and set by UploadScenarioInstance and cleared by its callback, so a second upload is
    /// refused until the first reply arrives. No lock guards it.
    /// </summary>
    public bool IsUploadingInstance = false;
    private bool isUploadedScenario = false;

    /// <summary>
    /// Held around each whole request, including its callback, so callbacks run one at a time.
    /// </summary>
    public object clientReading_lock = new object();
    private object serverErrorCode_lock = new object();
    private object gamesList_lock = new object();
    private object gamesListForSwitcher_lock = new object();
    private object listChallenges_lock = new object();
    private object downloadedScenarioInstance_lock = new object();
    private object isDownloadingScenarioInstance_lock = new object();
    private object downloadedScenarioInstanceForSwitcher_lock = new object();
    private object isDownloadingScenarioInstanceForSwitcher_lock = new object();
    private object isUploadedScenario_lock = new object();

    private MultiplayerManager() {}
	
	// Singleton instance accessor
    public static MultiplayerManager Instance { get { 
		return instance == null ? instance = new MultiplayerManager() : instance;
    }}

    public int ServerErrorCode { get {
			int pub_ServerErrorCode;
			lock (serverErrorCode_lock) {
				pub_ServerErrorCode = serverErrorCode;
			}
			return pub_ServerErrorCode;
		}
		set {
			lock (serverErrorCode_lock) {
				serverErrorCode = value;
			}
		}
	}

    /// <summary>
    /// Starts a two-step chain on a worker thread: the auth reply goes to OnAuthenticate, which
    /// runs the serial lookup, which reaches OnSerialInformation. OnFinishedAuthenticate fires
    /// once, at whichever step ends the chain.
    /// </summary>
    public void Authenticate(MainParams authParams)
	{
        this.MainParams = authParams;

		IsAuthenticated = false;
		IsAuthenticating = true;
		
        CallServerFunctionAsync(ServerFunction.Auth, authParams, null, OnAuthenticate);
	}

    protected void OnAuthenticate(int errorCode, string bodyText, string fullServerResponse) {
        Debug.Log("FetchCookie");
        // Reads the session cookie from the auth reply before the serial lookup, so that lookup
        // request carries it.
        this.FetchCookie();
        Debug.Log("Auth");
        // The body is a one-element JSON array such as [{...}]. Trimming the brackets leaves the
        // bare object. On a nonzero code nothing is parsed and an Auth with that code is built
        // instead; a failed connection gives -1.
        Auth packet = errorCode == 0 ? JsonReader.Deserialize<Auth>(bodyText.Trim(new char[] {'[', ']'})) : new Auth() { ErrorCode = errorCode };
        Debug.Log("Called OnAuthenticate");
        // Error?
		if (packet.ErrorCode != 0)
		{
			IsAuthenticating = false;
            if (OnFinishedAuthenticate != null)
                OnFinishedAuthenticate(this, new SerialInformation {ErrorCode = packet.ErrorCode});
			
            return;	
		}
		else
		{
            // get login from serialnumber
			this.SerialInformation(new MainParams{serialNum = packet.SerialNum});
		}
    }

    protected void OnSerialInformation(int errorCode, string bodyText, string fullServerResponse) {
        this.FetchCookie();
        Debug.Log("Called ONSerialInfo");
        // Trims the one-element array the same way OnAuthenticate does. A nonzero code produces a
        // packet with that ErrorCode and no login.
        SerialInformation packet = errorCode == 0 ? JsonReader.Deserialize<SerialInformation>(bodyText.Trim(new char[] {'[', ']'})) : new SerialInformation() { ErrorCode = errorCode };
        this.MainParams.login = packet.login;
        // Authentication is marked complete whatever the errorCode, so handlers must check the
        // packet's ErrorCode themselves.
        IsAuthenticated = true;
        IsAuthenticating = false;

        if (OnFinishedAuthenticate != null)
            OnFinishedAuthenticate(this, packet);
    }

    protected void SerialInformation(MainParams authParams)
	{
        // Overwrites the password field with a fixed value, replacing anything the caller set.
        authParams.password = "YOUR_EXCHANGE_PASSWORD";
		IsAuthenticated = false;
        CallServerFunction(ServerFunction.SerialInformation, authParams, null, OnSerialInformation);
	}

    public void Register(MainParams authParams)
	{
        this.MainParams = authParams;
        CallServerFunctionAsync(ServerFunction.Register, authParams, null, OnRegister);
    }

    /// <summary>
    /// Produces an error packet when the code is nonzero or when deserialization returns null. For
    /// example, a connection failure reaches handlers as ErrorCode -1.
    /// </summary>
    protected void OnRegister(int errorCode, string bodyText, string fullServerResponse) {
        this.FetchCookie();

        Auth packet = null;
        if (errorCode == 0) {
            packet = JsonReader.Deserialize<Auth>(bodyText.Trim(new char[] {'[', ']'}));
        }
        if (packet == null) {
            packet = new Auth() { ErrorCode = errorCode };
        }
        if (OnFinishedRegister != null)
            OnFinishedRegister(this, packet);
    }
	
    /// <summary>
    /// Returns a new wrapper and a new list under the lock. The GamesList objects inside are shared
    /// with the stored copy, not cloned.
    /// </summary>
    public GamesListResult GamesLists { get {
			GamesListResult pub_GamesLists;
			lock (gamesList_lock) {
                pub_GamesLists = gamesLists == null ? null : new GamesListResult() {
                    result = gamesLists.result == null ? null : gamesLists.result.ToList()
                };
			}
			return pub_GamesLists;
		}
		set {
			lock (gamesList_lock) {
				gamesLists = value;
			}
		}
	}

    public GamesListResult GamesListsForSwitcher
    {
        get
        {
            GamesListResult pub_GamesListForSwitcher;
            lock (gamesListForSwitcher_lock)
            {
                pub_GamesListForSwitcher = gamesListsForSwitcher == null ? null : new GamesListResult()
                {
                    result = gamesListsForSwitcher.result == null ? null : gamesListsForSwitcher.result.ToList()
                };
            }
            return pub_GamesListForSwitcher;
        }
        set
        {
            lock (gamesListForSwitcher_lock)
            {
                gamesListsForSwitcher = value;
            }
        }
    }

    public void GetGamesList()
    {
        CallServerFunctionAsync(ServerFunction.GamesList, null, null, OnGetGamesList);
    }

    /// <summary>
    /// A nonzero code leaves both stored lists unchanged. A reply that arrives before
    /// authentication finishes is dropped.
    /// </summary>
    protected void OnGetGamesList(int errorCode, string bodyText, string fullServerResponse) {
        if (!IsAuthenticated) {
            return;
        }
        if (errorCode == 0) { 
            // For example, a body of [{...},{...}] becomes {"result": [{...},{...}]}. The same
            // text is parsed a second time below to build the independent switcher copy.
            GamesListResult games = JsonReader.Deserialize<GamesListResult>("{\"result\": "+bodyText+"}");
            GamesLists = games;
            GamesListResult games2 = JsonReader.Deserialize<GamesListResult>("{\"result\": "+bodyText+"}");
            GamesListsForSwitcher = games2;
        }
    }

    /// <summary>
    /// Same copying rule as GamesLists: the list is new, its elements are shared.
    /// </summary>
    public ListChallengesResult ListChallenges { get {
            ListChallengesResult pub_ListChallenges;
            lock (listChallenges_lock) {
                pub_ListChallenges = listChallenges == null ? null : new ListChallengesResult() {
                    result = listChallenges.result == null ? null : listChallenges.result.ToList()
                };
            }
            return pub_ListChallenges;
        }
        set {
            lock (listChallenges_lock) {
                listChallenges = value;
            }
        }
    }

    public void ListAllChallenges() {
        CallServerFunctionAsync(ServerFunction.ListChallenges, null, null, OnListAllChallenges);
    }

    /// <summary>
    /// A nonzero code leaves the previously stored challenge list in place.
    /// </summary>
    protected void OnListAllChallenges(int errorCode, string bodyText, string fullServerResponse) {
        if (errorCode == 0) {
            ListChallengesResult challenges = JsonReader.Deserialize<ListChallengesResult>("{\"result\": "+bodyText+"}");
            this.ListChallenges = challenges;
        }
    }

    /// <summary>
    /// Blocks the caller until the reply arrives, posting challengeText as the body. FileSize
    /// counts characters, not encoded bytes. Returns true only when the first reply line parses to
    /// 0. For example, "0\n..." gives true, while "Server error" gives -1 and false.
    /// </summary>
    public bool IssueChallenge(IssueChallenge issueChallengeParams, string challengeText)
	{
        issueChallengeParams.CRC32 = pbemCrc32.UintCrc32(challengeText);
        issueChallengeParams.MiscDataCRC32 = pbemCrc32.UintCrc32(issueChallengeParams.MiscData);
		issueChallengeParams.FileSize = challengeText.Length;
		string[] serverResponse;
		// Splits on any of the three newline styles so only the status line is parsed.
		serverResponse = Regex.Split(CallServerFunction(ServerFunction.IssueChallenge, issueChallengeParams, challengeText), "\r\n|\r|\n");
		if (!int.TryParse(serverResponse[0], out ErrorCode)) ErrorCode = -1;
		if (ErrorCode == 0) {
			return true;
		} else {
			return false;
		}
    }

    /// <summary>
    /// A null challengeText leaves CRC32 and FileSize as the caller set them. Because postData is
    /// then null, the request goes out as a GET rather than a POST. The result code is also copied
    /// to AcceptChallengeErrorCode.
    /// </summary>
    public bool AcceptChallenge(AcceptChallenge acceptChallengeParams, string challengeText)
	{
        if (challengeText != null) acceptChallengeParams.CRC32 = pbemCrc32.UintCrc32(challengeText);
        if (acceptChallengeParams.MiscData != null) acceptChallengeParams.MiscDataCRC32 = pbemCrc32.UintCrc32(acceptChallengeParams.MiscData);
		if (challengeText != null) acceptChallengeParams.FileSize = challengeText.Length;
		string[] serverResponse;
		serverResponse = Regex.Split(CallServerFunction(ServerFunction.AcceptChallenge, acceptChallengeParams, challengeText), "\r\n|\r|\n");
		if (!int.TryParse(serverResponse[0], out ErrorCode)) ErrorCode = -1;
		AcceptChallengeErrorCode = ErrorCode;
		if (ErrorCode == 0) {
			return true;
		} else {
			return false;
		}
    }

    public string DownloadedScenarioInstance { get { 
			string pub_DownloadedScenarioInstance;
			lock (downloadedScenarioInstance_lock) {
				pub_DownloadedScenarioInstance = downloadedScenarioInstance;
			}
			return pub_DownloadedScenarioInstance;
		}
		set {
			lock (downloadedScenarioInstance_lock) {
				downloadedScenarioInstance = value;
			}
		}
	}

    public bool IsDownloadingScenarioInstance { get { 
			bool pub_IsDownloadingScenarioInstance;
			lock (isDownloadingScenarioInstance_lock) {
				pub_IsDownloadingScenarioInstance = isDownloadingScenarioInstance;
			}
			return pub_IsDownloadingScenarioInstance;
		}
		set {
			lock (isDownloadingScenarioInstance_lock) {
				isDownloadingScenarioInstance = value;
			}
		}
	}

	/// <summary>
	/// Clears the previous result and raises the busy flag before starting. Callers poll
	/// IsDownloadingScenarioInstance until it is false, then read DownloadedScenarioInstance.
	/// </summary>
	public void DownloadScenarioInstance(DownloadInstance downloadInstanceParams)
	{
        DownloadedScenarioInstance = null;
		
		IsDownloadingScenarioInstance = true;
		
        CallServerFunctionAsync(ServerFunction.DownloadInstance, downloadInstanceParams, null, OnDownloadScenarioInstance);
    }

    /// <summary>
    /// The instance arrives as raw text with no status line. A reply starting "&lt;?xml" makes
    /// CallServerFunction's parse fail, leaving errorCode 0; TryParse fails here too, so the text
    /// is stored. "12" gives errorCode 12 and nothing stored. "0\n..." parses, so nothing is stored
    /// either.
    /// </summary>
    protected void OnDownloadScenarioInstance(int errorCode, string bodyText, string fullServerResponse) {
        string[] serverResponse;
        serverResponse = Regex.Split(fullServerResponse, "\r\n|\r|\n");

        IsDownloadingScenarioInstance = false;
        // TryParse below sets ErrorCode to 0 when it fails, so a stored instance always leaves
        // ErrorCode at 0.
        ErrorCode = errorCode;
        if (errorCode == 0 && !int.TryParse(serverResponse[0], out ErrorCode))
            this.DownloadedScenarioInstance = fullServerResponse;
    }

    public string DownloadedScenarioInstanceForSwitcher
    {
        get
        {
            string pub_DownloadedScenarioInstanceForSwitcher;
            lock (downloadedScenarioInstanceForSwitcher_lock)
            {
                pub_DownloadedScenarioInstanceForSwitcher = downloadedScenarioInstanceForSwitcher;
            }
            return pub_DownloadedScenarioInstanceForSwitcher;
        }
        set
        {
            lock (downloadedScenarioInstanceForSwitcher_lock)
            {
                downloadedScenarioInstanceForSwitcher = value;
            }
        }
    }

    public bool IsDownloadingScenarioInstanceForSwitcher
    {
        get
        {
            bool pub_IsDownloadingScenarioInstanceForSwitcher;
            lock (isDownloadingScenarioInstanceForSwitcher_lock)
            {
                pub_IsDownloadingScenarioInstanceForSwitcher = isDownloadingScenarioInstanceForSwitcher;
            }
            return pub_IsDownloadingScenarioInstanceForSwitcher;
        }
        set
        {
            lock (isDownloadingScenarioInstanceForSwitcher_lock)
            {
                isDownloadingScenarioInstanceForSwitcher = value;
            }
        }
    }

    /// <summary>
    /// Uses its own result and flag, so it does not overwrite the main download. The two requests
    /// still wait on the same lock.
    /// </summary>
    public void DownloadScenarioInstanceForSwitcher(DownloadInstance downloadInstanceParams)
    {
        DownloadedScenarioInstanceForSwitcher = null;

        IsDownloadingScenarioInstanceForSwitcher = true;

        CallServerFunctionAsync(ServerFunction.DownloadInstance, downloadInstanceParams, null, OnDownloadScenarioInstanceForSwitcher);
    }

    protected void OnDownloadScenarioInstanceForSwitcher(int errorCode, string bodyText, string fullServerResponse)
    {
        string[] serverResponse;
        serverResponse = Regex.Split(fullServerResponse, "\r\n|\r|\n");

        this.IsDownloadingScenarioInstanceForSwitcher = false;
        ErrorCode = errorCode;
        if (errorCode == 0 && !int.TryParse(serverResponse[0], out ErrorCode))
            this.DownloadedScenarioInstanceForSwitcher = fullServerResponse;
    }

    public bool IsUploadedScenario { get { 
			bool pub_IsUploadedScenario;
			lock (isUploadedScenario_lock) {
				pub_IsUploadedScenario = isUploadedScenario;
			}
			return pub_IsUploadedScenario;
		}
		set {
			lock (isUploadedScenario_lock) {
				isUploadedScenario = value;
			}
		}
	}

    /// <summary>
    /// Serializes the scenario to XML and posts it, with a CRC32 and character count of the text.
    /// If ToXmlString returns null, those fields stay as given and the request goes out as a GET.
    /// </summary>
    public void UploadScenarioInstance(UploadInstanceGETParameters uploadInstanceParams, Scenario scenario)
	{
		if (IsUploadingInstance == true) {
			Debug.Log("Cannot upload another instance: I'm already doing it (Watchdog)");
			return;
		}
		IsUploadingInstance = true;
		
        string scenarioXmlString = scenario.ToXmlString();
        if (scenarioXmlString != null)
        {
            uploadInstanceParams.CRC32 = pbemCrc32.UintCrc32(scenarioXmlString);
            uploadInstanceParams.FileSize = scenarioXmlString.Length;
        }
        if (uploadInstanceParams.MiscData != null) 
            uploadInstanceParams.MiscDataCRC32 = pbemCrc32.UintCrc32(uploadInstanceParams.MiscData);

        CallServerFunctionAsync(ServerFunction.UploadInstance, uploadInstanceParams, scenarioXmlString, OnUploadScenarioInstance);
    }

    /// <summary>
    /// Counts as uploaded only on code 0. That code also results when the reply's first line is not
    /// a number.
    /// </summary>
    protected void OnUploadScenarioInstance(int errorCode, string bodyText, string fullServerResponse) {
        IsUploadingInstance = false;
        IsUploadedScenario = errorCode == 0;
    }

    /// <summary>
    /// bodyText is the second reply line only; fullServerBodyText is the whole reply.
    /// </summary>
    public delegate void ServerCallDelegate(int errorCode, string bodyText, string fullServerBodyText);

    /// <summary>
    /// Starts a new thread for every call, and the callback runs on that thread. No limit is set
    /// here on how many threads exist at once.
    /// </summary>
    public void CallServerFunctionAsync(ServerFunction function, object parameters = null, string postData = null, ServerCallDelegate callback = null) {
        m_Thread = new Thread(() =>
        {
            this.CallServerFunction(function, parameters, postData, callback);
        });
        m_Thread.Start();
    }

    /// <summary>
    /// Sends a GET, or a POST when postData is given, and parses the reply. Returns the whole reply
    /// text, or "Server error" if the request throws.
    /// </summary>
    public string CallServerFunction(ServerFunction function, object parameters = null, string postData = null, ServerCallDelegate callback = null)
    {
		
        // For example, an object with InstanceID 5 and TurnNum 2 gives "?InstanceID=5&TurnNum=2",
        // while null parameters add no query string.
        string getParameters = parameters != null ? '?' + GenerateURLGET(parameters) : string.Empty;
		
		string fullUrl = BaseHref + ScriptsList.GetScriptUrl(function) + getParameters;
		Debug.Log("Thread " + Thread.CurrentThread.ManagedThreadId + " Calling Torletro Servers: " + BaseHref + ScriptsList.GetScriptUrl(function));

		string serverResponse;
        int errorCode = 0;

		// make sure there are no two HTTP requests at the same time or it would crash on the phone
		lock (clientReading_lock) {
			// A fresh client per request means the user-agent and cookie headers are added again
			// each time.
			client = new WebClient();
			this.AddCookie();
			try {
	            if (postData == null)
	            {
					Stream stream = client.OpenRead(fullUrl);
	                StreamReader sr = new StreamReader(stream);
	                serverResponse = sr.ReadToEnd();
	                stream.Close();
	                sr.Close();
	            }
	            else
	            {
					serverResponse = client.UploadString(fullUrl, postData);
	            }
			} catch (Exception exception) {
				// On a connection or HTTP failure, the callback gets -1 and "Server error" as both
				// texts. ServerErrorCode is left unchanged, and the early return exits the lock.
				errorCode = -1;
				serverResponse = "Server error";
				Debug.Log("Thread " + Thread.CurrentThread.ManagedThreadId + " Server error: "+exception.ToString());
				if (callback != null)
                {
					Debug.Log("Doing callback " + callback);
                    callback(errorCode, serverResponse, serverResponse);
					Debug.Log("Done callback");
                }
				return serverResponse;
			}

        Debug.Log("Thread " + Thread.CurrentThread.ManagedThreadId + "Received response: " + serverResponse);
		
		// get error code and server response from the response that was read
        string serverBodyResponse = null;
        if (errorCode == 0) {
			try {
	            string[] responseParts;
                responseParts = Regex.Split(serverResponse, "\r\n|\r|\n");
                // int.Parse throws on a non-numeric first line. The empty catch then leaves
                // errorCode 0 and the body null, which the download callbacks depend on. For
                // example, "3\r\n[...]" gives errorCode 3, ServerErrorCode 3 and body "[...]".
                // Lines after the second reach callbacks only in the full text.
                errorCode = int.Parse(responseParts[0]);
                if (errorCode != 0)
					ServerErrorCode = errorCode;
                if (responseParts.Length > 1) {
					serverBodyResponse = responseParts[1];
				}
	        } catch {
	        }
        }

        // Execute callback
        if (callback != null)
        {
			Debug.Log("Calling callback " + callback);
            // Runs while the lock is still held, so FetchCookie inside a callback reads this
            // request's client. Other requests wait until the callback returns.
            callback(errorCode, serverBodyResponse, serverResponse);
        }
        }
		
        return serverResponse;
    }

    /// <summary>
    /// Defaults to the game in play. Uploads it as finished and resigned, naming the opponent as
    /// both next player and winning side. If an upload is already running, the watchdog in
    /// UploadScenarioInstance drops this one.
    /// </summary>
    public void ResignScenario(Scenario scenario = null, GamesList game = null)
    {
        if (scenario == null)
            scenario = PlayingScenario;

        if (game == null)
            game = PlayingGamesList;

        this.UploadScenarioInstance(
              new UploadInstanceGETParameters
              {
                  GameOver = 1,
                  InstanceID = game.InstanceID,
                  TurnNum = game.TurnNum,
                  PlayerNext = game.Players.Find(x => x.Name != MainParams.login).Name,
                  Resigned = 1,
                  WinningSide = game.Players.Find(x => x.Name != MainParams.login).Side
              },
              scenario
              );
    }

    /// <summary>
    /// Reads the cookie from the last response. For example, "SID=abc; path=/" gives CookieName
    /// "SID" and AuthCookie "abc". With several Set-Cookie keys, the last one wins, and only the
    /// text between the first and second '=' is kept as the value.
    /// </summary>
    public void FetchCookie()
    {
        if (this.client == null || this.client.ResponseHeaders == null)
            return;

        WebHeaderCollection myWebHeaderCollection = this.client.ResponseHeaders;
        for (int i = 0; i < myWebHeaderCollection.Count; i++)
            if (myWebHeaderCollection.GetKey(i) == "Set-Cookie")
            {
                Debug.Log("Found Cookie");

                var pageCoockies = myWebHeaderCollection.Get(i).Split(';');

                var cookParams = pageCoockies[0].ToString().Split('=');                                

                AuthCookie = cookParams[1].ToString();
                CookieName = cookParams[0].ToString();              
            }               
       
    }

    /// <summary>
    /// Must run after the client is created and before the request is sent.
    /// </summary>
    public void AddCookie()
    {
        client.Headers.Add("user-agent", "BelreNix PBEM2++ Tester");

        if (CookieName != null)
        {
            client.Headers.Add("Cookie", CookieName + "=" + AuthCookie);
        }
    }

    /// <summary>
    /// Builds a query string from every public property whose value is not null, in the order
    /// reflection returns them. Value types such as int are never null, so zeros are always sent.
    /// </summary>
    public static string GenerateURLGET(object arr)
    {
        string str = String.Empty;
        int i = 0;
        foreach (var item in arr.GetType().GetProperties())
        {
            object value = item.GetValue(arr, null);

            if (value != null)
            {
                if (i > 0)
                {
                    str += '&';
                }
                // For example, GameName "My Game" and Paired 0 give "GameName=My+Game&Paired=0",
                // with spaces written as '+' after escaping.
                str += item.Name + '=' + Uri.EscapeDataString(item.GetValue(arr, null).ToString()).Replace("%20", "+");
                i++;
            }
        }
        return str;
    }

    /// <summary>
    /// Loads and parses the message XML resource on each call. It then looks up the SERVERMESSAGE
    /// element whose ID attribute matches msgCode, falling back to "Server Error." when none
    /// matches.
    /// </summary>
    public static string GetServerMessageDescription(int msgCode) {
		var serverMessagesXmlOBJ = (TextAsset)Resources.Load("MultiplayerMessages");
		var XmlDoc = new XmlDocument();
		XmlDoc.LoadXml(serverMessagesXmlOBJ.text);
		XmlNode xmlServerMessage = XmlDoc.SelectSingleNode("//SERVERMESSAGE[@ID='"+msgCode+"']");
		return xmlServerMessage != null ? xmlServerMessage.InnerXml : "Server Error.";
	}

    public delegate void ParseDelegate(IEnumerable<ParseObject> result);

    /// <summary>
    /// Saves a Parse object tagged with the sender and the current game's instance id. The save
    /// task is not awaited, so the method returns before the save completes.
    /// </summary>
    public void SendChatMessage(MonoBehaviour parent, int message) { 
        var ChatMsg = new ParseObject("ChatMessages");
        ChatMsg["sender"] = OwnName;
        ChatMsg["game"] = PlayingGamesList.InstanceID.ToString();
        ChatMsg["message"] = message;
        ChatMsg.SaveAsync();
    }
}

/// <summary>
/// Parameter bag for AcceptChallenge. Its non-null properties become the query string via
/// GenerateURLGET, and the CRC and size fields are filled by the method.
/// </summary>
public class AcceptChallenge
{
    public int ChallengeID { get; set; }
    public string ChallengePassword { get; set; }
    public int PlayerSide { get; set; }
    public string PlayerNext { get; set; }
    public string MiscData { get; set; }
    public uint MiscDataCRC32 { get; set; }
    public uint PreviousMiscDataCRC32 { get; set; }
    public int FileSize { get; set; }
    public uint CRC32 { get; set; }
}
	
/// <summary>
/// One entry of the games-list reply, filled by JsonReader. OpponentName and ResignScenario search
/// its Players by name.
/// </summary>
public class GamesList {
	public int ChallengeID { get; set; }
	public int InstanceID { get; set; }
	public string Status { get; set; }
	public string GameName { get; set; }
	public string StartDate { get; set; }
	public string LastChangeDate { get; set; }
	public int LastTurnSide { get; set; }
	public string LastTurnDate { get; set; }
	public int TurnSide { get; set; }
	public int TurnNum { get; set; }
	public string TurnPlayer { get; set; }
	public string LastMovePlayer { get; set; }
	public string LastDownloadDate { get; set; }
	public string LastUploadDate { get; set; }
	public string CreatedBy { get; set; }
	public int SidesNum { get; set; }
    public string MiscData { get; set; }
    public uint MiscDataCRC32 { get; set; }
    public int FileSize { get; set; }
    public uint CRC32 { get; set; }
    public List<GamesListPlayers> Players { get; set; }
    public bool GameOver { get; set; }
    public string GameOverDate { get; set; }
}

/// <summary>
/// Parameters for IssueChallenge. CRC32, MiscDataCRC32 and FileSize are overwritten by that method
/// before sending.
/// </summary>
public class IssueChallenge
{
    public string GameName { get; set; }
    public int Paired { get; set; }
    public int PlayersNum { get; set; }
    public string MiscData { get; set; }
    public uint MiscDataCRC32 { get; set; }
    public int InitialTurnNum { get; set; }
    public int SidesNum { get; set; }
    public int ProductID { get; set; }
    public int ChallengerSide { get; set; }
    public string ChallengePassword { get; set; }
    public int FileSize { get; set; }
    public uint CRC32 { get; set; }
}

public class IssueChallengeGETParameters
{
    public string GameName { get; set; }
    public int Paired { get; set; }
    public int PlayersNum { get; set; }
    public string MiscData { get; set; }
    public string MiscDataCRC32 { get; set; }
    public int InitialTurnNum { get; set; }
    public int SidesNum { get; set; }
    public int ProductID { get; set; }
    public int ChallengerSide { get; set; }
    public string ChallengePassword { get; set; }
    public string InvitedPlayers { get; set; }
    public int FileSize { get; set; }
    public uint CRC32 { get; set; }
}

public class Logs
{
    public DateTime DateTime { get; set; }
    public ServerFunction ScriptName { get; set; }
    public string Url { get; set; }
    public ActionMethodEnum ActionMethod { get; set; }
    public LogDetails DetailsList { get; set; }
}

public class UploadInstance
{
    public int InstanceID { get; set; }
    public string PlayerNext { get; set; }
    public int SideNext { get; set; }
    public int TurnNum { get; set; }
    public int GameOver { get; set; }
    public string MiscData { get; set; }
    public uint MiscDataCRC32 { get; set; }
    public int FileSize { get; set; }
    public uint CRC32 { get; set; }
    public int WinningSide { get; set; }
    public int Resigned { get; set; }
}

public class UploadInstanceParameters
{
    public UploadInstanceGETParameters GET { get; set; }
    public UploadInstancePOSTParameters POST { get; set; }
    public string additionalGETURL { get; set; }
}

public class SidesScore
{
    public int SideNum { get; set; }
    public float SideScore { get; set; }
}

/// <summary>
/// Maps each server function to the script file name appended to BaseHref.
/// </summary>
internal class ScriptsList
{
    public static Dictionary<ServerFunction, string> ScriptsDictionary = new Dictionary<ServerFunction, string>
                                                        {
                                                            {ServerFunction.SerialInformation, "serial_information.php"},
                                                            {ServerFunction.Register, "register_ipad.php"},
                                                            {ServerFunction.Auth, "auth_ipad.php"},
                                                            {ServerFunction.GamesList, "games_list.php"},
                                                            {ServerFunction.ListChallenges, "list_challenges.php"},
                                                            {ServerFunction.IssueChallenge, "issue_challenge.php"},
                                                            {ServerFunction.AcceptChallenge, "accept_challenge.php"},
                                                            {ServerFunction.StartChallenge, "start_challenge.php"},
                                                            {ServerFunction.DownloadChallenge, "download_challenge.php"},
                                                            {ServerFunction.DownloadInstance, "download_instance.php"},
                                                            {ServerFunction.UploadChallenge, "upload_challenge.php"},
                                                            {ServerFunction.UploadInstance, "upload_instance.php"},
                                                            {ServerFunction.CancelChallenge, "cancel_challenge.php"},
                                                            {ServerFunction.MarkGameViewed, "mark_game_viewed.php"},
                                                            {ServerFunction.LeaveChallenge, "leave_challenge.php"},
                                                            {ServerFunction.KickPlayer, "kick_player.php"},
                                                            {ServerFunction.OpenStats, "info.php"}
                                                        };

    public static string GetScriptUrl(ServerFunction scriptEnum)
    {
        // Throws KeyNotFoundException for any ServerFunction that has no entry in the table.
        return ScriptsDictionary[scriptEnum];
    }
}

internal class CreatedByList
{
    public static Dictionary<string, CreatedByEnum> CreatedByDictionary = new Dictionary<string, CreatedByEnum>
                                                        {
                                                            {"Client", CreatedByEnum.Client},
                                                            {"Paired", CreatedByEnum.Paired},
                                                            {"Tournament", CreatedByEnum.Tournament}                                                            
                                                        };

    /// <summary>
    /// The lookup is case-sensitive and throws KeyNotFoundException for any string other than the
    /// three keys.
    /// </summary>
    public static bool CheckIsTournament(string createdBy)
    {
        return (CreatedByDictionary[createdBy] == CreatedByEnum.Tournament);
    }
}
