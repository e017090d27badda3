/*
 * Three popup windows that share one pattern. Each finds its child widgets by path, toggles them
 * in ShowWindow, and plays a TweenScale on Container forward to open. On close, a coroutine plays
 * that tween in reverse and then deactivates the GameObject. vWindow_EndRogueLost and
 * vWindow_HelpMe open themselves from Start, while vWindow_ShowPrize waits for a caller to pass
 * the campaign and prize tile. vWindow_EndRogueLost shows and then clears the campaign's stored
 * last points. vWindow_ShowPrize returns to the main menu when it closes at the end of a campaign.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class vWindow_EndRogueLost : MonoBehaviour{
	private GameObject pivot;
	private Camera camera3D;
	private Camera camera2D;
	private UILabel lblTitle;
	private UILabel lblBody;
	private UILabel lblScoreDescr;
	private UILabel lblScoreNumer;
	private UIWidget Container;
	private UIPanel Panel;
	private UISprite Background;
	private TweenScale ts;
	public PanelCampaignsRootStory root;
	
	void Start()
	{
		// The 2D camera is located through the CAMERA2D tag, and the window then opens
		// immediately.
		camera2D = GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent<Camera>();
		
		ShowWindow(true);
	}
	  
	private void SetupButtons()
	{
		Panel = gameObject.transform.GetComponent<UIPanel>();
		// Widgets are found by child path under the panel, so these paths must match the
		// hierarchy. SetupButtons runs again on every ShowWindow call.
		lblTitle = Panel.transform.FindChild("Container/lblTitle").GetComponent<UILabel>();
		lblBody = Panel.transform.FindChild("Container/lblBody").GetComponent<UILabel>();
		lblScoreDescr = Panel.transform.FindChild("Container/lblScoreDescr").GetComponent<UILabel>();
		lblScoreNumer = Panel.transform.FindChild("Container/lblScoreNumer").GetComponent<UILabel>();
		
		Container = Panel.transform.FindChild("Container").GetComponent<UIWidget>();
		Background = Panel.transform.FindChild("Background").GetComponent<UISprite>();
	}
	  
	public void ShowWindow(bool show)
	{	
		// The GameObject is activated even when show is false. CloseWin deactivates it afterwards.
		gameObject.SetActive(true);
		SetupButtons();
		
		Container.gameObject.SetActive(show);
		lblTitle.gameObject.SetActive(show);
		lblBody.gameObject.SetActive(show);
		Background.gameObject.SetActive(show);	
		lblScoreDescr.gameObject.SetActive(show);
		lblScoreNumer.gameObject.SetActive(show);	
		
		
		// The score for root.currentCampaign is read and then deleted on every call, including the
		// ShowWindow(false) made from CloseWin. Later calls therefore read whatever value remains
		// after the delete.
		lblScoreNumer.text = CampaignManager.Instance.GetCampaignLastPoints(root.currentCampaign.Name).ToString();
		CampaignManager.Instance.DeleteCampaignLastPoints(root.currentCampaign.Name);
		
		// The opening scale animation restarts from its first frame on each call.
		ts = Container.GetComponent<TweenScale>();
		ts.ResetToBeginning();
		ts.PlayForward();
	}

	public void Button_Click()
	{
		GameObject go = UIButton.current.gameObject;
		// Any button in this window closes it.
		Close();
	}
	public void Close(){		
		StartCoroutine(CloseWin());
	}
	
	private IEnumerator CloseWin()
    {
		//NOTE had to get the component again or it wont work for some wierd reason
		ts = Container.GetComponent<TweenScale>();
		ts.PlayReverse();
		// The coroutine waits the tween's full duration, so the shrink finishes before the widgets
		// are hidden and the GameObject is turned off.
		yield return new WaitForSeconds(ts.duration);
		
		ShowWindow(false);
		gameObject.SetActive(false);
    }
}


public class vWindow_HelpMe : MonoBehaviour{
    private GameObject pivot;
	private Camera camera3D;	
	private Camera camera2D;
	private UILabel lblTitle;
	private UILabel lblBody;
	private UIWidget Container;
	private UIPanel Panel;
	private UISprite Background;
	private TweenScale ts;
	
	public UIWidget referenceButton;
	
	void Start(){
   			camera2D = GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent<Camera>();   
   			
   			// Like the lost window, this help window opens as soon as it starts.
   			ShowWindow(true);
   }
	  
	private void SetupButtons()
	{
		Panel = gameObject.transform.GetComponent<UIPanel>();
		lblTitle = Panel.transform.FindChild("Container/lblTitle").GetComponent<UILabel>();
		lblBody = Panel.transform.FindChild("Container/lblBody").GetComponent<UILabel>();
		// The same child paths are resolved again on every ShowWindow call.
		Container = Panel.transform.FindChild("Container").GetComponent<UIWidget>();
		Background = Panel.transform.FindChild("Background").GetComponent<UISprite>();
	}
	  
	public void ShowWindow(bool show)
	{	
		gameObject.SetActive(true);
		SetupButtons();
		
		Container.gameObject.SetActive(show);
		lblTitle.gameObject.SetActive(show);
		lblBody.gameObject.SetActive(show);
		Background.gameObject.SetActive(show);	
		
		ts = Container.GetComponent<TweenScale>();
		ts.ResetToBeginning();
		ts.PlayForward();
	}

	public void Button_Click()
	{
		GameObject go = UIButton.current.gameObject;
		// The button named sprBtnHelp reopens the window. Any other button starts the closing
		// animation.
		if (go.name == "sprBtnHelp"){
			ShowWindow(true);
		}else {
			Close();
		}
	}
	public void Close(){		
		StartCoroutine(CloseWin());
	}
	
	private IEnumerator CloseWin()
    {
		//NOTE had to get the component again or it wont work for some wierd reason
		ts = Container.GetComponent<TweenScale>();
		ts.PlayReverse();
		
		// Hiding waits until the reverse tween has run its full duration.
		yield return new WaitForSeconds(ts.duration);
		
		ShowWindow(false);
		gameObject.SetActive(false);
	}
}

public class vWindow_ShowPrize : MonoBehaviour{
    private GameObject pivot;
	private Camera camera3D;	
	private Camera camera2D;
	private UILabel lblTitle;
	private UILabel lblTitle2;
	private UIWidget Container;
	private UIPanel Panel;
	private UISprite Background;
	private TweenScale ts;
	private UISprite SpritePrize;
	private UISprite SpritePrizeBack;
	private UISprite SpriteCheck;
	private bool IsEndCampaign;
	
	
    public UIWidget referenceButton;
    public UIAtlas GerHeroesAtlas;
    public UIAtlas UsHeroesAtlas;

	/// <summary>
	/// Unlike the other two windows, Start does not open this one. A caller must invoke ShowWindow
	/// with a campaign and a prize tile.
	/// </summary>
	void Start(){
   			camera2D = GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent<Camera>();
   }
	  
	private void SetupButtons()
	{
		Panel = gameObject.transform.GetComponent<UIPanel>();
		lblTitle = Panel.transform.FindChild("Container/lblTitle").GetComponent<UILabel>();
		lblTitle2 = Panel.transform.FindChild("Container/lblTitle2").GetComponent<UILabel>();
		
		SpritePrize = Panel.transform.FindChild("Container/SpritePrize").GetComponent<UISprite>();
		Container = Panel.transform.FindChild("Container").GetComponent<UIWidget>();
		Background = Panel.transform.FindChild("Background").GetComponent<UISprite>();
		SpriteCheck = Panel.transform.FindChild("Container/SpriteCheck").GetComponent<UISprite>();
		SpritePrizeBack = Panel.transform.FindChild("Container/SpritePrizeBack").GetComponent<UISprite>();
	}
	  
	
	public void ShowWindow(bool show, Campaign campaign, RecruitmentTile rtPrize, bool endCampaign = false)
	{	
		// endCampaign is kept for CloseWin, which uses it to choose between loading the main menu
		// and simply deactivating.
		IsEndCampaign = endCampaign;
		gameObject.SetActive(true);
		SetupButtons();

		Container.gameObject.SetActive(show);
		lblTitle.gameObject.SetActive(show);
		lblTitle2.gameObject.SetActive(show);
		Background.gameObject.SetActive(show);	
		SpritePrize.gameObject.SetActive(show);
		SpritePrizeBack.gameObject.SetActive(show);
		SpriteCheck.gameObject.SetActive(show);
		
		if (show && (rtPrize != null))
		{
			SpritePrize.atlas = null;
			// Nationality "GER" selects the German hero atlas. Any other value, including null,
			// falls through to the US atlas. The sprite is then looked up by the prize tile's
			// Name.
			if (rtPrize.Nationality == "GER")
			{
				SpritePrize.atlas = GerHeroesAtlas;
			}else {
				SpritePrize.atlas = UsHeroesAtlas;
			}
			
			SpritePrize.spriteName = rtPrize.Name;
			
			
            // This overrides the check mark visibility set from show above. The mark is shown with
            // a punch-scale pulse only when the campaign is completed, and hidden otherwise.
            if (CampaignManager.Instance.IsCampaignCompleted(campaign))
            {
                SpriteCheck.gameObject.SetActive(true);
                iTween.PunchScale(SpriteCheck.gameObject, new Vector3(2.0f, 2.0f, 2.0f), 0.75f);
            }else {
	            SpriteCheck.gameObject.SetActive(false);
            }
            
            if (IsEndCampaign)
            {
            	string heroDescr = string.Empty;
            	// The hero description is the prize's first unit Descr plus a trailing space, or
            	// empty when there are no units. It is upper-cased before being passed to the
            	// translation.
            	if (rtPrize.Units != null && rtPrize.Units.Count > 0)
            	{
            		heroDescr =  rtPrize.Units[0].Descr + " ";
            	}
            	lblTitle2.text = LabelTranslator.Translate("__WINHELP_TITLE_CAMPAIGNPRIZEDESCRWON", heroDescr.ToUpper());
            }
            
		}
		
		// The tween plays whether or not a prize was given.
		ts = Container.GetComponent<TweenScale>();
		ts.ResetToBeginning();
		ts.PlayForward();
	}

	public void Button_Click()
	{
		GameObject go = UIButton.current.gameObject;
		if (go.name == "sprBtnHelp"){
			if (CampaignManager.Instance.PlayingCampaign != null)
			{
				string s = CampaignManager.Instance.PlayingCampaign.PrizeSrc;
			}
		}else {
			// Buttons other than sprBtnHelp close the window.
			Close();
		}
	}
	public void Close(){		
		StartCoroutine(CloseWin());
	}
	
	private IEnumerator CloseWin()
    {
		//NOTE had to get the component again or it wont work for some wierd reason
		ts = Container.GetComponent<TweenScale>();
		ts.PlayReverse();
		// At campaign end the main menu loads with a fade transition right after the reverse tween
		// starts, with no wait. Otherwise the coroutine waits the tween's duration and deactivates
		// the window without calling ShowWindow(false).
		if (IsEndCampaign){
            SMSceneManager sm = GameEnvironment.Instance.SceneManager;
            sm.LoadLevel("MainMenu", "Transitions/SMFadeTransitionNormal");
		}else{
			yield return new WaitForSeconds(ts.duration);
			
			gameObject.SetActive(false);
		}
		
		
	}
}
