/*
 * Runs the same timed reveal as the plain end screen: after 1.5 seconds of Update time the
 * coroutine starts once, shows the background at 0.5 seconds and calls the end panel 0.45 seconds
 * later. The difference is that one of two background textures is chosen by side, read from the
 * campaign manager's playing scenario, while the win flag still comes from the world's game state.
 */
using System.Collections;
using UnityEngine;

public class MenuEndMissionStory : MonoBehaviour 
{
	private bool started;
	
	private float time;
	public SoundManager soundman;
	private AudioSource asMain;
	private GameState gs;
	private bool hasWon;
	
	
	void Start () 
	{
		asMain = GetComponent<AudioSource>();
		soundman = new SoundManager(asMain, asMain);
		
		gs = Settings.GAMEWORLD.GAME_Model.gameState;
		this.hasWon = gs.Winner == gs.OwnSide;

	}
	
	private IEnumerator StartAnimation()
	{
		yield return new WaitForSeconds(.5f);
		ShowBackground();
		yield return new WaitForSeconds(.45f);
		vWinEndGameStory winEndGameStory = GameObject.Find("UI Root/Panel_EndMission").GetComponent<vWinEndGameStory>();
		winEndGameStory.ManageEndScenario();
	}
	
	public void ShowBackground()
	{
		UITexture backGER = GameObject.Find("UI Root/Panel_Back/TextureBackGER").GetComponent<UITexture>();
		UITexture backALL = GameObject.Find("UI Root/Panel_Back/TextureBackALL").GetComponent<UITexture>();
		TweenColor tw=null;
		PlayerSide? faction = CampaignManager.Instance.PlayingScenario.GameState.OwnSide;
		// Only GERMAN shows the GER texture; any other side, or no side at all, shows the ALL
		// texture and hides the GER one.
		if (faction == PlayerSide.GERMAN){
			backGER.gameObject.SetActive(true);
			backALL.gameObject.SetActive(false);
			tw = backGER.GetComponent<TweenColor>();
		}
		else{
			backGER.gameObject.SetActive(false);
			backALL.gameObject.SetActive(true);
			tw = backALL.GetComponent<TweenColor>();
		}
		
		if(hasWon)
			tw.to = new Color(0.65882355f, 0.972549f, 0.6039216f);
		else
			tw.to = new Color(0.9019608f, 1, 0);
			
		// Rewinding first lets the tween replay from its start colour.
		tw.ResetToBeginning();
		tw.PlayForward();
		
		if(hasWon)
			soundman.PlayMusic("BASIC",eSoundsBASIC.S008368494_ultimate_victory.ToString(),0,0,0.75f,false);
		else
			soundman.PlayMusic("BASIC",eSoundsBASIC.S042757049_total_defeat.ToString(),0,0,0.75f,false);
	}

	
	void Update () 
	{
		time+=Time.deltaTime;
		if (time>1.5f && !started)
		{
			StartCoroutine(StartAnimation());
			started=true;
		}
		
	}
	
	void LateUpdate()
	{
	}
}
