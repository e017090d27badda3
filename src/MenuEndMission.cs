/*
 * Plays the end-of-mission reveal. Update adds up time and, once it passes 1.5 seconds, starts
 * StartAnimation a single time, guarded by started. The coroutine shows the background 0.5 seconds
 * later and hands over to the end panel after a further 0.45 seconds. Start compares the winner
 * with the own side, and that win or loss picks both the tint and the music.
 */
using System.Collections;
using UnityEngine;

public class MenuEndMission : MonoBehaviour 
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
		vWinEndGame winEndGame = GameObject.Find("UI Root/Panel_EndMission").GetComponent<vWinEndGame>();
		winEndGame.ManageEndScenario();
	}
	
	public void ShowBackground()
	{
		UITexture backTny = GameObject.Find("UI Root/Panel_Back/TextureBack").GetComponent<UITexture>();
		backTny.gameObject.SetActive(true);
		
		TweenColor tw = backTny.GetComponent<TweenColor>();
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
