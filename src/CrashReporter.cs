/*
 * Sends error logs and player-requested reports to the Parse backend as ParseObjects that carry
 * the current scenario XML, device details and a beta build number. Start installs CaptureLog as
 * the Unity log callback once per process, tracked by the static IsRegistered flag, and keeps that
 * object alive across scene loads. The static ReportedMessages counter caps automatic reports. A
 * manual report, triggered by Ctrl+R in OnGUI, raises that counter to block automatic reports and
 * sets IsSendingManualReport until its save completes, when both are reset.
 */
using UnityEngine;
using Parse;
using System.Threading.Tasks;
using System;

public class CrashReporter : MonoBehaviour
{

    public static bool IsRegistered;
    public static int ReportedMessages;
    public static bool IsSendingManualReport;

    public static int Version = 101;
    // Use this for initialization

    public void Start ()
    {
        // Any later instance destroys itself, so the callback is never registered twice.
        if (!IsRegistered) {
            IsRegistered = true;
            Application.RegisterLogCallback (new Application.LogCallback (CaptureLog));
            DontDestroyOnLoad (this.gameObject);
        } else {
            Destroy (this.gameObject);
        }
    }

    void OnGUI ()
    {

        // GetKey stays true while the keys are held, so this fires repeatedly. The flag set by
        // a manual report blocks the repeats until the save finishes.
        if (Input.GetKey (KeyCode.R) && (Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl))) {
            SendManualReport ();
        }
    }

    public static void SendManualReport ()
    {
        // In Unity default(LogType) is LogType.Error, so this manual call passes the severity
        // filter in CaptureLog.
        CaptureLog ("Manual", string.Empty, default(LogType));
    }

    public static void CaptureLog (string condition, string stackTrace, LogType logType)
    {
        // Log lines that mention an SSL timeout or the Parse API host are dropped before any
        // report is built.
        if (condition != null && (condition.Contains ("SSL connection timeout") || condition.Contains ("api.parse.com"))) {
            return;
        }

        var manualReport = condition == "Manual";

        // Warnings and plain log messages are never reported.
        if (logType == LogType.Assert || logType == LogType.Error || logType == LogType.Exception) {
            try {
                // The counter rises before the check, so counts 1 to 4 are sent and the fifth and
                // later calls return early. A manual report is refused only while another is sending.
                if (manualReport ? IsSendingManualReport : ++ReportedMessages >= 5) {
                    return;
                }

                if (manualReport) {
                    // Setting the counter to 5 makes the automatic check fail until the counter is
                    // reset to 0, which happens after the save succeeds or fails.
                    ReportedMessages = 5;
                    IsSendingManualReport = true;
                }

                // Manual and automatic reports are stored under different class names.
                ParseObject po = new ParseObject (manualReport ? "CrashReportManual" : "CrashReport8");


                po ["sender"] = CampaignManager.Instance.PlayerName;

                // The scenario fields are added only while a game world is loaded.
                var scenario = Settings.GAMEWORLD != null ? Settings.GAMEWORLD.GAME_Model.scenario : null;
                if (scenario != null) {
                    po ["scenarioName"] = scenario.Name;
                    po ["scenarioXml"] = scenario.ToXmlString();

                    Scenario computerScenario = null;
                    if (Settings.GAMEWORLD != null && Settings.GAMEWORLD.GAME_Model != null && Settings.GAMEWORLD.GAME_Model.ComputerPlayer != null) {
                        // Set only when the computer player's GameState sits directly under a
                        // Scenario.
                        computerScenario = Settings.GAMEWORLD.GAME_Model.ComputerPlayer.GameState.Parent as Scenario;
                    }
                    if (computerScenario != null) {
                        po ["computerScenarioXml"] = computerScenario.ToXmlString();
                    }
                }

                po ["condition"] = condition;
                po ["stackTrace"] = stackTrace;
                po ["timeSinceStartup"] = Time.realtimeSinceStartup;
                po ["scene"] = SMTransition.LastLoadedLevel;

                po ["resolution"] = Screen.currentResolution.width + "x" + Screen.currentResolution.height + " at " + Screen.currentResolution.refreshRate;
                po ["language"] = Application.systemLanguage.ToString();
                po ["deviceModel"] = SystemInfo.deviceModel.ToString();
                po ["OS"] = SystemInfo.operatingSystem.ToString();
                po ["betaVersion"] = Version;


                if (manualReport) {
                    WinMessage.Show("We're sending your report! Please, wait...", false, true, null, null, null, "Heroes of Normandie", false);

                    po.SaveAsync().ContinueWith((Task x) => {
                        // The outcome is captured here so the queued callback does not need to
                        // read the task.
                        bool isDone = x.IsCompleted && (x.Exception == null);
                        // The message and the flag reset are queued through ThreadManager.AddTask
                        // instead of running inside the continuation.
                        ThreadManager.AddTask(() => {
                            if (isDone) {
                                WinMessage.Show("Your report has been sent. Thank you for your help!", true, false, null, null, null, "Heroes of Normandie", false);
                                ReportedMessages = 0;
                                IsSendingManualReport = false;
                            } else {
                                WinMessage.Show("Cannot send your report. Plase check your Internet connection and try again.", true, false, null, null, null, "Heroes of Normandie", false);
                                ReportedMessages = 0;
                                IsSendingManualReport = false;
                            }
                        });
                    });
                } else {
                    // Automatic reports are not awaited, and a failed save is neither retried nor
                    // shown.
                    po.SaveAsync();
                }
            } catch {
                // Any exception while building the report is swallowed. For a manual report the
                // flags are also cleared so the player can try again.
                if (manualReport) {
                    ReportedMessages = 0;
                    IsSendingManualReport = false;
                }
            }
        }
    }
}
