/*
 * Polls the Parse ChatMessages class for chat the opponent sent in the current multiplayer game
 * and shows each message found on the phase window. Start begins listening when a multiplayer
 * scenario is playing. Update keeps at most one query running, and when it completes,
 * ListenMessages turns the message code into text.
 */
using System;
using Parse;
using System.Threading.Tasks;
using UnityEngine;
using System.Security.Cryptography;

public class vParseWindow : MonoBehaviour
{
    /// <summary>
    /// Creation time of the last message shown; while it is null, the query has no date limit.
    /// </summary>
    public DateTime? lastChatItemDate;
    public bool isFirstCheck;
    public bool mustListenChatMessages = false;
    public Task<ParseObject> currentQueryTask = null;
    public float lastChatCheckTime = 0;
    public int checkedChatCount = 0;
    public int interval = 5;
    
    public delegate void FoundMessagesDelegate(int message);
    
    void Start()
    {
        if (MultiplayerManager.Instance.PlayingScenario != null)
        {
            StartListeningChatMessages();
        }
    }

    // While listening, asks every interval seconds (the first time at once) for the newest chat
    // message of this game that the opponent sent after the last one shown, and shows it.
    void Update()
    {
        if (currentQueryTask != null && currentQueryTask.IsCompleted)
        {
            // A failed query is one that found no newer message.
            if (currentQueryTask.Exception == null)
            {
                lastChatItemDate = currentQueryTask.Result.CreatedAt;
                checkedChatCount++;
                ListenMessages(currentQueryTask.Result.Get<int>("message"));
            }
            currentQueryTask = null;
        }
        // With interval 5 and the last check at 12 s, the next query starts at 17 s at the
        // earliest.
        if (!mustListenChatMessages || currentQueryTask != null || (!isFirstCheck && Time.time - lastChatCheckTime < interval))
            return;
        isFirstCheck = false;
        lastChatCheckTime = Time.time;
        MultiplayerManager mm = MultiplayerManager.Instance;
        ParseQuery<ParseObject> query = ParseObject.GetQuery("ChatMessages").WhereEqualTo("game", mm.PlayingGamesList.InstanceID.ToString()).WhereNotEqualTo("sender", mm.OwnName);
        if (lastChatItemDate.HasValue)
            query = query.WhereGreaterThan("createdAt", lastChatItemDate.Value);
        // Only the newest matching message is fetched. If two messages arrive between polls, the
        // older one is skipped, because lastChatItemDate then moves past it.
        currentQueryTask = query.OrderByDescending("createdAt").FirstAsync();
    }

    public void ListenMessages(int message)
    {
        Debug.Log("****** RECEIVED CHAT *****************");
        int msg = message;
        // Chat codes are offset by 10000 into the server message table, so code 3 reads entry
        // 10003.
        string text = MultiplayerManager.GetServerMessageDescription(10000 + msg);
        
        vWinPhase win = Settings.GAMEWORLD.CIM.NguiWindowsManager.WinPhase;
        win.ShowMessage(text);
    }

    public void StartListeningChatMessages()
    {
        // Clearing the date makes the first check after a restart fetch the newest message,
        // however old it is. isFirstCheck lets that check run on the next Update without waiting
        // for the interval.
        lastChatItemDate = null;
        mustListenChatMessages = true;
        isFirstCheck = true;
    }

    public void StopListeningChatMessages()
    {
        // A query already in flight still completes, and its message is still shown.
        mustListenChatMessages = false;
    }
}
