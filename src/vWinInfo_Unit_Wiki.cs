/*
 * Shows a full info page for a unit. It has a header with type, name, description and side flag,
 * the unit's artwork, up to two main weapon cards with their ability traits, and up to four
 * abilities of the unit's current side. Start caches every widget by name, so it must run before
 * ShowUnit_INFOUNITS. Weapon cards are filled through the static helpers of vWinInfo_Unit_Weapon,
 * so sprite names and attack texts match the single-weapon card. The close button restores the
 * other unit-info panels and then hides this page.
 */
using System;
using UnityEngine;

	
public class vWinInfo_Unit_Wiki : vNguiWindow
{

	#region Attributes
		
	private Camera camera2D;
	private Camera camera3D;

#pragma warning disable 414
	public static string         Name = "vWinInfo_Unit";
	cGameUnit 			selUnit;

    private UISprite sprMainBack;
    /// <summary>
    /// tex_Side holds the front and back pictures of infantry. tex_SideTank holds the single
    /// picture used for every other unit type.
    /// </summary>
    private UISprite[] tex_Side;

    private UISprite tex_SideTank;    

    private UISprite sprBackAbilities;
    private UISprite sprBackWeapons;

    private UISprite[] SprAbility;

	private UILabel lblType;
	private UILabel lblName;
    private UILabel lblSideFront;
    private UILabel lblSideBack;
    private UILabel lblDescr;

    /// <summary>
    /// sprWeapon has two main weapon cards, and sprWTrait has six trait slots, three per main card.
    /// sprWeaponShared has three cards, filled either as weapons or as consumables.
    /// </summary>
    private UISprite[] sprWeapon;
    private UISprite[] sprWeaponShared;
    private UISprite[] sprWTrait;

    private UISprite sprBackTitleFlag;

    private UILabel[] lblTitle_Abilities;

#pragma warning restore 414

	#endregion

	#region Public Methods

	#region Basic

	void Start () {
		Panel = transform.GetComponent<UIPanel>();
		camera2D = GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent<Camera>();
		camera3D = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		

		sprMainBack = getSprite("sprMainBack");
        sprBackAbilities = getSprite("sprBackAbilities");
        sprBackWeapons = getSprite("sprBackWeapons");

        tex_Side = getSprites(2, 1, 2, "tex_Side");
        tex_SideTank = getSprite("tex_SideTank");

        SprAbility = getSprites(4, 1, 4, "SprAbility");

        sprWeapon = getSprites(2, 1, 2, "sprWeapon");
        sprWeaponShared = getSprites(3, 1, 3, "sprWeaponShared");
        sprWTrait = getSprites(6, 1, 6, "sprWTrait");

        lblType	= getLabel("lblType");
        lblName	= getLabel("lblName");
        lblSideFront = getLabel("lblSideFront");
        lblSideBack = getLabel("lblSideBack");
        lblDescr = getLabel("lblDescr");

        sprBackTitleFlag = getSprite("sprBackTitleFlag");

        lblTitle_Abilities = getLabels(2, 1, 2, "lblTitle_Abilities");

        HideAllButtons();
		
	}

    /// <summary>
    /// Picks the captions for the two infantry side pictures in priority order: a primary mortar
    /// weapon, then a hit front side, then an ambush value, then a tripod value. Mortars are looked
    /// for only on infantry. If no case applies, the labels keep whatever text they already had.
    /// </summary>
    void DisplayUnitSideInfo(cGameUnit unit)
    {
        bool mortarTeam = false;

        if (unit.unit.UnitType == UnitType.INFANTRY)
        {
            foreach (UnitWeapon item in unit.unit.UsableWeapons_OnlyPrimary)
            {
                if (item.WeaponType == eWeaponType.Mortar)
                {
                    mortarTeam = true;
                }
            }
        }

        if (mortarTeam)
        {            
            lblSideFront.text = "Front Side";
            lblSideBack.text = "Deployed Side";
        }
        else if (unit.unit.FrontSide.Hit)
        {
            lblSideFront.text = "Front Side";
            lblSideBack.text = "Wounded Side";
        }
        else if (unit.unit.FrontSide.Ambush.HasValue)
        {
            lblSideFront.text = "Front Side";
            lblSideBack.text = "Ambushed Side";
        }
        else if (unit.unit.FrontSide.Tripod.HasValue)
        {
            lblSideFront.text = "Front Side";
            lblSideBack.text = "Tripod Side";
        }          
    }

    /// <summary>
    /// Both section backgrounds get the unit's nation color, so the page matches the unit's side.
    /// </summary>
    void SetupBackgrounds(cGameUnit unit)
    {
        sprBackAbilities.gameObject.SetActive(true);
        sprBackWeapons.gameObject.SetActive(true);

        

        sprBackWeapons.color = unit.GetNationColorEditor_Wiki();
        sprBackAbilities.color = unit.GetNationColorEditor_Wiki();
    }
	
	/// <summary>
	/// A null unit returns before any sound or widget change. HideAllButtons runs before anything
	/// is switched on, and then only the widgets for this unit are activated.
	/// </summary>
	public void ShowUnit_INFOUNITS(cGameUnit unit) {
		

        if (unit == null)
        {
            return;
        }
							

        audioSource.PlayOneShot(audioSource.clip);

        Panel.gameObject.SetActive(true);
        Panel.enabled = true;

		HideAllButtons();
		
        lblType.gameObject.SetActive(true);
        lblName.gameObject.SetActive(true);
        lblDescr.gameObject.SetActive(true);
        sprBackTitleFlag.gameObject.SetActive(true);


        // Any side other than ALLIES gets the German flag.
        if (unit.unit.PlayerSide == PlayerSide.ALLIES)
        {
            sprBackTitleFlag.spriteName = "FLAG_SMALL_US";
        }
        else
        {
            sprBackTitleFlag.spriteName = "FLAG_SMALL_GER";
        }

		sprMainBack.gameObject.SetActive(true);

        SetupBackgrounds(unit);
		
        // Infantry show front and back pictures side by side, each from its own atlas. Every other
        // type shows a single front picture, resized below.
        if(unit.unit.UnitType == UnitType.INFANTRY) {
			
            lblSideFront.gameObject.SetActive(true);
            lblSideBack.gameObject.SetActive(true);

			tex_Side[0].gameObject.SetActive(true);				
			tex_Side[1].gameObject.SetActive(true);			

            tex_Side[0].atlas = unit.GetEditorAtlas_WIKI(eUnitSideAtlas.front);
            tex_Side[0].spriteName = unit.GetEditorSpriteName(eUnitSideAtlas.front);


            tex_Side[1].atlas = unit.GetEditorAtlas_WIKI(eUnitSideAtlas.back);
            tex_Side[1].spriteName = unit.GetEditorSpriteName(eUnitSideAtlas.back);

            tex_SideTank.gameObject.SetActive(false);

        }
        else
        {
            lblSideFront.gameObject.SetActive(false);
            lblSideBack.gameObject.SetActive(false);

            tex_Side[0].gameObject.SetActive(false);
            tex_Side[1].gameObject.SetActive(false);	


            tex_SideTank.atlas = unit.GetEditorAtlas_WIKI(eUnitSideAtlas.front);
            tex_SideTank.spriteName = unit.GetEditorSpriteName(eUnitSideAtlas.front);

            tex_SideTank.gameObject.SetActive(true); 


			// The width is fixed at 230, and the height follows the atlas sprite's aspect ratio.
			// For example, a sprite 100 wide and 150 high gives ratio 1.5 and a 230 by 345
			// picture. The frame behind it is 36 taller, 381 in this case.
			int unitWidth = 230;
			int unitHeight = 460;

            
            UISpriteData info = tex_SideTank.GetAtlasSprite();
            float ratio = (float)info.height / (float)info.width;
            
            float baseWidth = unitWidth;
            float baseHeight = unitWidth * ratio;

            tex_SideTank.width = (int)baseWidth;
            tex_SideTank.height = (int)baseHeight;            

            GameObject sprBack = tex_SideTank.transform.FindChild("sprBack").gameObject;
            UISprite back = sprBack.GetComponent<UISprite>();
            back.height = (int)baseHeight + 36;
        }

        lblType.text = unit.unit.UnitType.ToString();
		lblName.text = unit.unit.Descr;

        DisplayUnitSideInfo(unit);
		
		// Description 
		lblDescr.text = unit.unit.FullDescription;		

		
		int weaponIdx = 0;
        // Only weapons that are not consumable, or that are permanent, get a main card. The index
        // advances per card but is capped at 1, so a third such weapon redraws the second card and
        // its trait slots.
        foreach (UnitWeapon w in unit.unit.UsableWeapons_OnlyPrimary)
        {

			
            if (!w.IsConsumable || w.IsPermanentWeapon)
            {
                UpdateMainWeapon(unit, w, weaponIdx);
                weaponIdx++;

                if (weaponIdx > 1)
                    weaponIdx = 1;
            }
            		                
        }
		

        

        // At most four abilities are shown, one per SprAbility slot, and the loop stops once all
        // four are filled.
        int ability_idx = 0;
        int ability_max = 4;

        foreach (Ability ability in unit.unit.CurrentSide.Abilities)
        {

            SprAbility[ability_idx].gameObject.SetActive(true);
            SprAbility[ability_idx].spriteName = ability.Sprite;
            SprAbility[ability_idx].GetComponentInChildren<UILabel>().text = ability.Description;
            SprAbility[ability_idx].GetComponentInChildren<UISprite>().gameObject.SetActive(true);

            ability_idx++;

            if(ability_idx >= ability_max)
                break;
        }        


        // Title
        lblTitle_Abilities[0].gameObject.SetActive(true);
        
        // The second title label is shown only when the current side has no abilities.
        if (ability_idx == 0)
        {
            lblTitle_Abilities[1].gameObject.SetActive(true);
        } 
        else 
        {
            lblTitle_Abilities[1].gameObject.SetActive(false);
        }


		// Resetting before playing replays the open animation from its start each time a unit is
		// shown.
		TweenScale scaleTween  = base.GetComponent<TweenScale>();
		scaleTween.ResetToBeginning();
		scaleTween.PlayForward();
	}

    /// <summary>
    /// Fills main card weaponIdx with the sprite, name and three attack texts from
    /// GetWeaponSpriteInfo. It then writes the weapon's abilities into trait slots starting at
    /// weaponIdx times three, so card 0 uses slots 0 to 2 and card 1 uses slots 3 to 5.
    /// </summary>
    private void UpdateMainWeapon(cGameUnit unit, UnitWeapon w, int weaponIdx)
    {

        WeaponInfo wi;
        wi = vWinInfo_Unit_Weapon.GetWeaponSpriteInfo(w, unit);

        sprWeapon[weaponIdx].gameObject.SetActive(true);
        sprWeapon[weaponIdx].spriteName = wi.SpriteName;
        sprWeapon[weaponIdx].transform.FindChild("lblDescr").GetComponent<UILabel>().text = wi.Name;
        sprWeapon[weaponIdx].transform.FindChild("lblA1").GetComponent<UILabel>().text = wi.A1;
        sprWeapon[weaponIdx].transform.FindChild("lblA2").GetComponent<UILabel>().text = wi.A2;
        sprWeapon[weaponIdx].transform.FindChild("lblA3").GetComponent<UILabel>().text = wi.A3;

        sprWeapon[weaponIdx].GetComponentInChildren<UISprite>().gameObject.SetActive(true);

        int sprIdx = (0 + weaponIdx * 3); // 0 1
       // abilities
        foreach (Ability a in w.Abilities)
        {
            sprWTrait[sprIdx].gameObject.SetActive(true);
            sprWTrait[sprIdx].spriteName = a.Sprite;

            string text = a.Description;


            // Converts literal backslash-n pairs in the stored text into real line breaks.
            string fixedText = text.Replace(@"\n", "\n");

            sprWTrait[sprIdx].GetComponentInChildren<UILabel>().text = fixedText;

            sprIdx++;
        }
    }

    /// <summary>
    /// Fills shared card weaponIdx as a weapon. The sprite comes from the fire atlas, the name and
    /// attack labels are set and made visible, and the card gets a fixed 90 by 90 size with a 116
    /// by 116 frame. The ammo count comes from the RecruitmentOption, or is left empty when there
    /// is none.
    /// </summary>
    private void UpdateExtraWeapon(cGameUnit unit, UnitWeapon w, int weaponIdx)
    {
        WeaponInfo wi;

        wi = vWinInfo_Unit_Weapon.GetWeaponSpriteInfo(w, unit);


        sprWeaponShared[weaponIdx].gameObject.SetActive(true);

        sprWeaponShared[weaponIdx].atlas = Settings.GAMEWORLD.CIM.getAtlas("ATLAS_FIRE1");
        sprWeaponShared[weaponIdx].spriteName = wi.SpriteName;

        sprWeaponShared[weaponIdx].transform.FindChild("lblDescr").GetComponent<UILabel>().text = wi.Name;

        sprWeaponShared[weaponIdx].transform.FindChild("lblA1").GetComponent<UILabel>().text = wi.A1;
        sprWeaponShared[weaponIdx].transform.FindChild("lblA2").GetComponent<UILabel>().text = wi.A2;
        sprWeaponShared[weaponIdx].transform.FindChild("lblA3").GetComponent<UILabel>().text = wi.A3;


        sprWeaponShared[weaponIdx].transform.FindChild("lblA1").GetComponent<UILabel>().gameObject.SetActive(true);
        sprWeaponShared[weaponIdx].transform.FindChild("lblA2").GetComponent<UILabel>().gameObject.SetActive(true);
        sprWeaponShared[weaponIdx].transform.FindChild("lblA3").GetComponent<UILabel>().gameObject.SetActive(true);


        sprWeaponShared[weaponIdx].width = 90;
        sprWeaponShared[weaponIdx].height = 90;

        UISprite back = sprWeaponShared[weaponIdx].transform.FindChild("sprBack").gameObject.GetComponent<UISprite>();
        back.gameObject.SetActive(true);
        back.width = 116;
        back.height = 116;

        // AmmoSupply
        UISprite sprAvailable = sprWeaponShared[weaponIdx].transform.FindChild("sprAvailable").GetComponent<UISprite>();
        UILabel lblNumber = sprAvailable.GetComponentInChildren<UILabel>();
        
        if (w.RecruitmentOption != null)
        {
            lblNumber.text = w.RecruitmentOption.Count.ToString();
        }
        else
        {
            lblNumber.text = string.Empty;
        }


        // AddMissingComponent reuses an existing scriptSpriteAssetType on the card, so refilling
        // the same card does not stack components. Setup receives the weapon and no consumable
        // info.
        scriptSpriteAssetType s = NGUITools.AddMissingComponent<scriptSpriteAssetType>(sprWeaponShared[weaponIdx].gameObject);
        s.Setup(unit, w, null, null);
        
    }

    /// <summary>
    /// Fills shared card weaponIdx as a consumable from GetConsumabeInfo. The atlas and sprite are
    /// chosen by option name, and the card gets a narrower 70 by 90 size with a 100 by 116 frame.
    /// The attack labels are hidden because a consumable has no attack values.
    /// </summary>
    private void UpdateExtraConsumable(cGameUnit unit, RecruitmentOption ro, int weaponIdx)
    {
        ConsumableInfo ci = vWinInfo_Unit_Weapon.GetConsumabeInfo(ro);      
			
        sprWeaponShared[weaponIdx].gameObject.SetActive(true);

        sprWeaponShared[weaponIdx].atlas = Settings.GAMEWORLD.CIM.getAtlas(ci.AtlasName);
        sprWeaponShared[weaponIdx].spriteName = ci.SpriteName;
				

        sprWeaponShared[weaponIdx].transform.FindChild("lblDescr").GetComponent<UILabel>().text = ci.Name;
        sprWeaponShared[weaponIdx].GetComponentInChildren<UISprite>().gameObject.SetActive(true);

        sprWeaponShared[weaponIdx].width = 70;
        sprWeaponShared[weaponIdx].height = 90;

        UISprite back = sprWeaponShared[weaponIdx].transform.FindChild("sprBack").GetComponent<UISprite>();
        back.gameObject.SetActive(true);
        back.width = 100;
        back.height = 116;

        // Remove the labels related to the recruitment option weapon damages
        sprWeaponShared[weaponIdx].transform.FindChild("lblA1").GetComponent<UILabel>().gameObject.SetActive(false);
        sprWeaponShared[weaponIdx].transform.FindChild("lblA2").GetComponent<UILabel>().gameObject.SetActive(false);
        sprWeaponShared[weaponIdx].transform.FindChild("lblA3").GetComponent<UILabel>().gameObject.SetActive(false);

        // AmmoSupply
        UISprite sprAvailable = sprWeaponShared[weaponIdx].transform.FindChild("sprAvailable").GetComponent<UISprite>();
        UILabel lblNumber = sprAvailable.GetComponentInChildren<UILabel>();

        if (ro != null)
        {
            lblNumber.text = ro.Count.ToString();
        }
        else
        {
            lblNumber.text = string.Empty;
        }


        scriptSpriteAssetType s = NGUITools.AddMissingComponent<scriptSpriteAssetType>(sprWeaponShared[weaponIdx].gameObject);
        // Setup gets the consumable info and no weapon, the reverse of UpdateExtraWeapon.
        s.Setup(unit, null, null, ci);

    }

	#endregion	
		
	#region Callbacks

	public override void ShowAllButtons()
	{
	
	}
	
	/// <summary>
	/// Only btnClose is handled. The windows manager shows the unit-info panels again before this
	/// page hides.
	/// </summary>
	public override void Button_Click()
	{			
		GameObject current = UIButton.current.gameObject;

		if (current.name == "btnClose")
		{
			
			Settings.GAMEWORLD.CIM.NguiWindowsManager.ShowAllPanels_UNITINFO();
			Close();
		}
				
	}	
		
	public void Close() {

		HideAllButtons();
	}
	
	/// <summary>
	/// Returns the same identifier that is held in Name.
	/// </summary>
	public override string GetType()
	{
		return "vWinInfo_Unit";
	}

	#endregion
	

	#endregion

			
}
