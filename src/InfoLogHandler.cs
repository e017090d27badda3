/*
 * Shows a timed editor message chosen by a numeric code and hides its GameObject after logDelay
 * seconds. A static instance is set in Awake, and the instance getter creates a GameObject with
 * the component when none exists. PrintMessageLog records the time and schedules TurnOffLog.
 * TurnOffLog checks that time so a call scheduled by an earlier message doesn't hide a newer one
 * too soon.
 */
using UnityEngine;

public class InfoLogHandler : MonoBehaviour
{
    public float logDelay = 3f;
    public UILabel logLabel;
    private static InfoLogHandler _instance;
    private float turnOnLogTime;

    void Start()
    {

    }

    public static InfoLogHandler instance
    {
        get
        {
            // Lazily creates a bare component, whose logLabel is then unset.
            if (_instance == null)
            {
                Debug.LogWarning("No InfoLogHandler component in scene. Creating one now with default configuration. Add one manually if you wish to configure infill support. Please refer to the guide for more details.");
                GameObject gameObj = new GameObject();
                gameObj.name = "InfoLogHandler";
                gameObj.AddComponent<InfoLogHandler>();
                _instance = gameObj.GetComponent<InfoLogHandler>();
            }
            return _instance;
        }
    }

    // Called when the script instance is being loaded.
    void Awake()
    {
        // The most recently awakened instance becomes the shared one.
        _instance = this;
    }

    public void PrintMessageLog(int m)
    {
        // Codes 1 to 10 each set one message. Any other code leaves the text unchanged but still
        // schedules hiding.
        if (m == 1)
        {
            logLabel.text = "You need to select at least one recruitment tile for each side.";
        }
        if (m == 2)
        {
            logLabel.text = "You need to select at least one unit for each side.";
        }
        if (m == 3)
        {
            logLabel.text = "You need to select at least 20 deploy areas for each side.";
        }
        if (m == 4)
        {
            logLabel.text = "You need to deploy on map every unit.";
        }
        if (m == 5)
        {
            logLabel.text = "You need to set up the victory condition.";
            // Code 5 also prints the scenario string and each condition with its consequences to
            // the log.
            print("GAME STATE \n " + ScenarioCreator.instance.GetScenarioString());
            foreach (Condition c in ScenarioCreator.instance.editorScenario.GameState.ConditionSet.Conditions)
            {
                print("COND IS " + c.Action.ToString() + "  " + c.Consequences.Count);
                foreach (Consequence cq in c.Consequences)
                {
                    print("CONS IS " + cq.Action.ToString());
                }


            }
        }
        if (m == 6)
        {
            logLabel.text = "You need to select at least one area.";
        }
        if (m == 7)
        {
            logLabel.text = "You need to select at least one area for each side.";
        }
        if (m == 8)
        {
            logLabel.text = "You need to deploy on map one item.";
        }
        if (m == 9)
        {
            logLabel.text = "You need to select one area and to deploy one item.";
        }
        if (m == 10)
        {
            logLabel.text = "You need to enter mission name and mission description.";
        }
        turnOnLogTime = Time.time;
        // Each call queues its own TurnOffLog, so several calls leave several pending.
        Invoke("TurnOffLog", logDelay);
    }

    public void TurnOffLog()
    {
        // Hides only if at least 2.9 seconds have passed since the latest message. For example,
        // with messages at t=0 and t=2, the call at t=3 sees 3 < 4.9 and does nothing, while the
        // call at t=5 hides the log.
        if (Time.time >= turnOnLogTime + 2.9f)
        {
            this.gameObject.SetActive(false);
        }
    }
}
