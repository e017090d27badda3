/*
 * Runs the end-of-campaign screen, revealing the finished campaign's results one step at a time.
 * Start caches the child widgets and starts the Show coroutine, which reads
 * CampaignManager.Instance.PlayingCampaign once and fills the window from it. Show picks the
 * background and tint by nationality, then shows the title, result, speech, score and ribbon with
 * short pauses and sounds between them. The score, gold icon and mini ribbon differ between STORY
 * mode and other modes. Button_Click on the back button opens the prize window if the campaign has
 * a prize, and otherwise returns to the main menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Assets.SocialManager.Scripts.Managers;

public class vWinEndCampaign : vNguiWindow 
{
	/// <summary>
	/// Identifier for this window, the same text that GetType returns.
	/// </summary>
	public static string Name = "vWinEndCampaign";

	private Camera camera2D;
	private Camera camera3D;

	private UILabel lblTITLE = null;
	private UILabel lblSUBTITLE = null;
	private UILabel lblSpeech = null;
	private UILabel lblResult = null;
	private UISprite texRibbon2 = null;
	private UIPanel Panel_Back = null;
	private UITexture TextureBackGER = null;
	private UITexture TextureBackUSA = null;
	private UILabel lblScore = null;
	private UISprite sprGold = null;
	private UISprite sprBack2 = null;
	private UITexture texHero = null;

	private List<Campaign> lstCampaigns;
	
	private SoundManager soundman;
	private AudioSource asMain;

	public GameObject winPrize = null;
	
	/// <summary>
	/// Name of the spark effect child under both lblScore and texRibbon2; Show finds it by this
	/// name and activates it when each item appears.
	/// </summary>
	string effectName = "NGUI_Psys_sparks_FAST";
	
	/// <summary>
	/// Caches the widgets before Show runs, because Show uses every one of these fields. The German
	/// background and the shared one both sit under Panel_Back, and the shared "TextureBackALL" is
	/// stored in TextureBackUSA. One AudioSource is passed to SoundManager for both of its sources.
	/// </summary>
	void Start()
	{
		this.Panel = transform.GetComponent<UIPanel>();
		this.Panel_Back = Panel.transform.FindChild("Panel_Back").GetComponent<UIPanel>();
		this.TextureBackGER = getTexture("TextureBackGER", Panel_Back,true);
		this.TextureBackUSA = getTexture("TextureBackALL", Panel_Back,true);

		this.lblTITLE = getLabel("TITLE"); 
	    this.lblSUBTITLE = getLabel("SUBTITLE"); 
	    this.lblSpeech = getLabel("lblSpeech"); 
	    this.lblResult = getLabel("lblResult"); 
	    this.texRibbon2 = getSprite("texRibbon2"); 
	    this.lblScore = getLabel("lblScore"); 
	    this.sprGold = getSprite("sprGold");
	    this.sprBack2 = getSprite("sprBack2");

	    this.texHero = getTexture("texHero");
	    
	    this.asMain = GetComponent<AudioSource>();
	    this.soundman = new SoundManager(asMain, asMain);

		this.HideAllButtons();
		StartCoroutine(Show());
	}

	/// <summary>
	/// Timed reveal. After a 0.1s delay the background, hero and title appear. The subtitle and
	/// result then follow at 0.35s intervals, each with a crumple sound, and the speech after a
	/// third interval. The score appears after 1s and the ribbon after another 1s.
	/// </summary>
	IEnumerator Show()
	{
		// Waits to the end of the frame and a further 0.1s before reading the playing campaign and
		// touching widgets; the campaign is read only once.
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds ( .1f );

		Campaign campaign = CampaignManager.Instance.PlayingCampaign;

		this.lblSUBTITLE.text = campaign.Description;
		
		// Upper-cases the code here, so "ger" also picks the German background. Any other value,
		// including null, picks the shared background.
		if(campaign.Nationality != null && campaign.Nationality.ToUpper() == "GER")
		{
			this.TextureBackGER.gameObject.SetActive(true);
			this.TextureBackUSA.gameObject.SetActive(false);
		}
		else
		{
			this.TextureBackGER.gameObject.SetActive(false);
			this.TextureBackUSA.gameObject.SetActive(true);
		}
		
		this.texHero.mainTexture = Resources.Load(campaign.FinalSpeechHero) as Texture2D;
		this.texHero.gameObject.SetActive(true);
		
		this.sprBack2.gameObject.SetActive ( true );
		
		// This comparison is exact, so only "GER" gets the blue tint and every other value gets
		// the green one.
		if(campaign.Nationality == "GER")
		{
			this.sprBack2.color = new Color ( 178f/255f, 223f/255f, 1 );
		}
		else
		{
			this.sprBack2.color = new Color ( 213f/255f, 1, 165f/255f );
		}
		
		this.lblTITLE.gameObject.SetActive(true);

	    yield return new WaitForSeconds (.35f);
		
		// The subtitle has shown the campaign Description since the start of Show; here it is
		// replaced by the Title.
		this.lblSUBTITLE.text = campaign.Title;
		this.lblSUBTITLE.gameObject.SetActive(true);
		
		this.soundman.PlaySound("BASIC",eSoundsBASIC.Crumple1.ToString(),0,asMain);
        
        yield return new WaitForSeconds (.35f);

		this.lblResult.gameObject.SetActive(true);
		this.soundman.PlaySound("BASIC",eSoundsBASIC.Crumple1.ToString(),0,asMain);

		yield return new WaitForSeconds (.35f);

		this.lblSpeech.text = campaign.FinalSpeech;
		this.lblSpeech.gameObject.SetActive(true);
		this.soundman.PlaySound("BASIC",eSoundsBASIC.Crumple1.ToString(),0,asMain);

		// The ribbon and score are hidden here and revealed later with a punch-scale animation.
		this.texRibbon2.gameObject.SetActive(false);
		this.lblScore.gameObject.SetActive(false);
		
		// One-second pause used before the score appears and again before the ribbon appears.
		float pausa = 1.0f;

		// STORY campaigns show the gold icon next to TotalGoldEarned; other modes hide it and show
		// the points from CampaignManager.GetCampaignPoints.
		if(campaign.Mode == Campaign.CampaignMode.STORY)
		{
			this.sprGold.gameObject.SetActive ( true );
		}
		else
		{
			this.sprGold.gameObject.SetActive ( false );
		}
		
		if(campaign.Mode == Campaign.CampaignMode.STORY)
		{
			this.lblScore.text = campaign.TotalGoldEarned.ToString("#.###");
		}
		else
		{
			this.lblScore.text = CampaignManager.Instance.GetCampaignPoints(campaign).ToString("#.###");
		}
		
		yield return new WaitForSeconds ( pausa );

		this.lblScore.gameObject.SetActive(true);
		
		// Punches the score's scale by 4 on each axis over 1.25s, then turns on its spark effect
		// found by effectName.
		iTween.PunchScale(lblScore.gameObject, new Vector3(4,4,4), 1.25f);
		
		GameObject go  = lblScore.transform.FindChild(this.effectName).gameObject;
		go.SetActive(true);
		
		this.soundman.PlaySound("BASIC",eSoundsBASIC.pickup_ring_04.ToString(),0,asMain);

		yield return new WaitForSeconds ( pausa );
		
		this.texRibbon2.spriteName = campaign.ribbonName;
		this.texRibbon2.gameObject.SetActive(true);
		
		iTween.PunchScale(texRibbon2.gameObject, new Vector3(4,4,4), 1.25f);
		
		go = texRibbon2.transform.FindChild(this.effectName).gameObject;
		go.SetActive(true);
		
		this.soundman.PlaySound("BASIC",eSoundsBASIC.pickup_ring_04.ToString(),0,asMain);
		
		// In STORY mode the mini ribbon is hidden. Otherwise, a campaign completed with side
		// objectives shows miniRibbonName. Failing that, an empty ribbon is chosen by nationality:
		// "ENG" gives the UK one, "USA" the US one, and any other non-null code the German one. If
		// Nationality is null, the sprite keeps the name it already had.
		UISprite sprMiniRib = this.texRibbon2.transform.FindChild("sprMiniRib").GetComponent<UISprite>();
		if(sprMiniRib != null)
		{
		    if(campaign.Mode == Campaign.CampaignMode.STORY )
		    {
		        sprMiniRib.gameObject.SetActive(false);
		    }
		    else
		    {
		        if(campaign.IsCompletedWithSideObjectives)
		        {
	                sprMiniRib.spriteName = campaign.miniRibbonName;
		        }
		        else if(campaign.Nationality != null)
		        {
		            switch(campaign.Nationality)
		            {
                        case "ENG":
                            sprMiniRib.spriteName = "rib_camp_empty_UK";
                            break;
                        
                        case "USA":
                            sprMiniRib.spriteName = "rib_camp_empty_US";
                            break;
                        
                        default:
                            sprMiniRib.spriteName = "rib_camp_empty_GER";
                            break;
		            }
		        }

		        sprMiniRib.gameObject.SetActive(true);
		    }
		}
	}

	/// <summary>
	/// Background tint per nation code: "GER", "USA" and "ENG" each return a fixed colour, and any
	/// other value, including null, returns white.
	/// </summary>
	public Color GetColor(string nation)
	{
		if(nation =="GER") return new Color(206f/255f,227f/255f,1);
		if(nation =="USA") return new Color(209f/255f,223f/255f,197f/255f);
		if(nation =="ENG") return new Color(242f/255f,223f/255f,187f/255f);
		return Color.white;
	}
	
	/// <summary>
	/// Label tint per nation code, with the same three exact codes and the same white fallback as
	/// GetColor.
	/// </summary>
	public Color GetColorLabel(string nation)
	{
		if(nation =="GER") return new Color(135f/255f,200f/255f,1);
		if(nation =="USA") return new Color(150f/255f,197f/255f,0);
		if(nation =="ENG") return new Color(201f/255f,181f/255f,188f/255f);
		return Color.white;
	}
	
	/// <summary>
	/// Acts only on the button named "btn_BACK". If the playing campaign has a Prize, it plays the
	/// achievement sound and opens the vWindow_ShowPrize on winPrize, which must be assigned
	/// outside this class. Otherwise it loads MainMenu with the normal fade transition.
	/// </summary>
	public override void Button_Click()
	{
		GameObject btn = UIButton.current.gameObject;
		if(btn.name == "btn_BACK")
		{
            if (CampaignManager.Instance.PlayingCampaign != null && CampaignManager.Instance.PlayingCampaign.Prize != null)
            {
				Utilities.soundManager.PlaySound("VARIOUS", eSoundsVARIOUS.S033781376_shiny_achievement_unlocked.ToString(), 0, this.audioSource);
				vWindow_ShowPrize modalPrize = winPrize.GetComponent<vWindow_ShowPrize>();
				modalPrize.ShowWindow(true, CampaignManager.Instance.PlayingCampaign, CampaignManager.Instance.PlayingCampaign.Prize, true);
			}
			else
			{
		        SMSceneManager sceneManager = GameEnvironment.Instance.SceneManager;
		        sceneManager.LoadLevel("MainMenu", "Transitions/SMFadeTransitionNormal");
			}
		}
	}
	
	/// <summary>
	/// Plays the put-down sound on the window's audio source and hides the buttons.
	/// </summary>
	public void Close()
	{
	    Utilities.soundManager.PlaySound("VARIOUS",eSoundsVARIOUS.putdown_woodlarge_01.ToString(),0,this.audioSource);
		this.HideAllButtons();
	}
	
	/// <summary>
	/// Returns the window name as a literal, matching Name.
	/// </summary>
	public override string GetType()
	{
		return "vWinEndCampaign";
	}
}
