/*
 * Drives the player's rank card. It fills the labels and rank texture from CampaignManager, slides
 * the card between a minimized and a maximized position using its TweenPosition, and plays iTween
 * entrance and avatar-flip animations. Start resolves the child widgets before anything can be
 * filled in. It also shows the scene's login button only when ScoreManager reports no previous
 * login.
 */
using UnityEngine;

public class vWinRanking : MonoBehaviour
{
    /// <summary>
    /// True after Maximize and false after Minimize, and Button_Click uses it to choose between the
    /// two. It is only as accurate as the last of those calls.
    /// </summary>
    public bool IsMaximized { get; private set; }

    private UILabel lblRankName;
    private UILabel lblRankPoints;
    private UILabel lblRankPointsNext;
    private UITexture texRank;

    private UILabel lblName;
    private UILabel lblRank;

    private UISprite sprBackRank;

    private AudioSource audioSource;

    public AudioClip audioOnClick;
    public AudioClip audioOnStart;

    private Transform loginButton;

    void Start()
    {
        texRank = transform.Find("texRank").GetComponent<UITexture>();

        lblRankName = transform.Find("lblRankName").GetComponent<UILabel>();
        lblRankPoints = transform.Find("lblRankPoints").GetComponent<UILabel>();
        lblRankPointsNext = transform.Find("lblRankPointsNext").GetComponent<UILabel>();

        lblName = transform.Find("lblName").GetComponent<UILabel>();
        lblRank = transform.Find("lblRank").GetComponent<UILabel>();

        sprBackRank = transform.Find("sprBackRank").GetComponent<UISprite>();

        // The login button sits under an object named Camera. If either one is absent, the button
        // is simply left alone.
        GameObject camera = GameObject.Find("Camera");
        if (camera != null)
        {
            loginButton = camera.transform.Find("Button_LOGIN");

            if (loginButton != null)
            {
                loginButton.gameObject.SetActive(!ScoreManager.Window.HasLastLogin);
            }
        }

        audioSource = GetComponent<AudioSource>();

        UpdateValues();
    }

    /// <summary>
    /// Places the card at the WinRankingPos1 marker and points the tween's X range from there to
    /// WinRankingPos2. The tween's Y and Z values are not touched. Nothing happens if either marker
    /// is missing.
    /// </summary>
    public void UpdateTweenPosition()
    {
        GameObject pos1 = GameObject.Find("WinRankingPos1");
        GameObject pos2 = GameObject.Find("WinRankingPos2");

        if (pos1 != null && pos2 != null)
        {
            UIWidget uipos1 = pos1.GetComponent<UIWidget>();
            UIWidget uipos2 = pos2.GetComponent<UIWidget>();

            transform.localPosition = uipos1.transform.localPosition;

            TweenPosition tween = GetComponent<TweenPosition>();
            tween.from.x = transform.localPosition.x;
            tween.to.x = uipos2.transform.localPosition.x;
        }
    }

    public void Update()
    {   
    }

    public void UpdateValues()
    {
        Ranking rank = CampaignManager.Instance.PlayerRanking;

        // lblName is only assigned in Start, so a call that arrives before Start returns without
        // changing anything.
        if (lblName == null)
        {
            return;
        }

        lblName.text = CampaignManager.Instance.PlayerName;
        lblRankName.text = rank.Name; 
        lblRank.text = rank.Rank.ToString();
        // Point totals use "#,##0" grouping, so 12345 is displayed as 12,345 with the culture's
        // group separator.
        lblRankPoints.text = LabelTranslator.Translate("{0} points", CampaignManager.Instance.PlayerRankingPoints.ToString("#,##0"));
        lblRankPointsNext.text = LabelTranslator.Translate("__nextRankingAt", rank.Points.ToString("#,##0"));

        texRank.mainTexture = rank.Texture;
    }

    public void Maximize()
    {
        UpdateValues();
        GetComponent<TweenPosition>().PlayForward();
        IsMaximized = true;
    }

    public void Minimize()
    {
        UpdateValues();
        GetComponent<TweenPosition>().PlayReverse();
        IsMaximized = false;
    }

    /// <summary>
    /// Plays the click sound if both the audio source and the clip exist. It then destroys any
    /// running iTween on the card, such as the elastic entrance, so that it does not compete with
    /// the TweenPosition that Maximize or Minimize starts.
    /// </summary>
    public void Button_Click()
    {
        Debug.Log("CLIIIIIIIIIIIIIIIIIIICK!");
        if (audioSource != null && audioOnClick != null)
        {
            audioSource.PlayOneShot(audioOnClick);
        }

        iTween iTween = GetComponent<iTween>();
        if (iTween != null)
        {
            DestroyImmediate(iTween);
        }

        if (IsMaximized)
        {
            Minimize();
        }
        else
        {
            Maximize();
        }

     
    }

    /// <summary>
    /// Finds the card by the scene object name WinRanking, and returns null when that object is
    /// absent.
    /// </summary>
    public static vWinRanking GetWindow()
    {
        GameObject winRanking = GameObject.Find("WinRanking");
        if (winRanking == null)
        {
            return null;
        }

        return winRanking.GetComponent<vWinRanking>();
    }

    public void LaunchAnimation_EnterFromPosition(Vector3 start, Vector3 dest)
    {
        // Ends with the login button active only when no previous login is recorded.
        if (loginButton != null)
        {
            loginButton.gameObject.SetActive(false);
            loginButton.gameObject.SetActive(!ScoreManager.Window.HasLastLogin);
        }

        // Activates the card and jumps it to the start position. It then moves the card in local
        // space to dest over 1.4 seconds with an elastic ease-out.
        gameObject.SetActive(true);
        transform.localPosition = start;

        if (audioSource != null && audioOnStart != null)
        {
            audioSource.PlayOneShot(audioOnStart);
        }

        iTween.MoveTo(gameObject, iTween.Hash(
            "position", dest,
            "time", 1.4f,
            "easetype", iTween.EaseType.easeOutElastic,
            "islocal", true
            ));
    }

    public void LaunchAnimation_FlipAvatar()
    {
        // Stops any flip still in progress, so the new rotation does not pile onto an unfinished
        // one. RotateBy counts in whole turns, so the amount spins the texture five full times
        // around Y.
        iTween.Stop(texRank.gameObject);

        iTween.RotateBy(texRank.gameObject, iTween.Hash(
            "amount", new Vector3(0, 5f, 0),
            "time", 2f,
            "easetype", iTween.EaseType.easeOutCubic
            ));
    }

    /// <summary>
    /// Same flip as the overload without parameters, but with a caller-chosen duration, an optional
    /// delay and a quartic ease instead of a cubic one.
    /// </summary>
    public void LaunchAnimation_FlipAvatar(float time, float delay = 0f)
    {
        iTween.Stop(texRank.gameObject);

        iTween.RotateBy(texRank.gameObject, iTween.Hash(
            "amount", new Vector3(0, 5f, 0),
            "time", time,
            "delay", delay,
            "easetype", iTween.EaseType.easeOutQuart
            ));
    }
}
