using System;
using Parse;
using System.Threading.Tasks;
using UnityEngine;
using System.Security.Cryptography;

public class vParseWindow : MonoBehaviour
{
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

    public void ListenMessages(int message)
    {
        Debug.Log("****** RECEIVED CHAT *****************");
        int msg = message;
        // Chat codes are offset by 10000 in the server message table; message 3 shows the text for
        // 10003.
        string text = MultiplayerManager.GetServerMessageDescription(10000 + msg);
        
        vWinPhase win = Settings.GAMEWORLD.CIM.NguiWindowsManager.WinPhase;
        win.ShowMessage(text);
    }

    public void StartListeningChatMessages()
    {
        // Clearing the date and setting isFirstCheck make the next check start from scratch.
        lastChatItemDate = null;
        mustListenChatMessages = true;
        isFirstCheck = true;
    }

    public void StopListeningChatMessages()
    {
        mustListenChatMessages = false;
    }
}
