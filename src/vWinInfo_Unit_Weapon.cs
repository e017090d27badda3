/*
 * Shows a detail card for one weapon of a unit. Start caches the card's sprites and labels under
 * goBase and calls HideAllButtons. ShowWeapon then fills the card through UpdateMainWeapon, plays
 * a sound and replays a scale tween. The card remembers the last weapon and unit shown, so
 * repeated requests for the same pair are ignored until Reset clears that memory.
 * GetWeaponSpriteInfo and GetConsumabeInfo are static and are also called by the unit wiki window,
 * so both windows map weapons and recruitment options to the same sprite names and texts.
 */
using System;
using UnityEngine;

	
public class vWinInfo_Unit_Weapon : vNguiWindow
{

	#region Attributes
	
	private Camera camera2D;
	private Camera camera3D;

#pragma warning disable 414
	public static string         Name = "vWinInfo_Unit_Weapon";
	private UISprite sprBackWeapon;
	private UISprite sprWeapon;
	private UISprite[] sprWTrait;
	private UISprite btnClose;
	private UILabel lblType;
	private UISprite sprAvailable;
	private UILabel lblNumber;
	private UILabel lblInfo;
	private UILabel lblMessageBottom;	
#pragma warning restore 414

		
	/// <summary>
	/// These hold the last weapon and unit shown. ShowWeapon compares against them to skip
	/// redrawing, and Reset sets both to null.
	/// </summary>
	UnitWeapon weapon;
	cGameUnit unit;
	
	#endregion

	#region Public Methods

	#region Basic

	/// <summary>
	/// Every widget is looked up here, so Start must run before ShowWeapon. HideAllButtons runs
	/// last, before any weapon is shown.
	/// </summary>
	void Start () {
		Panel = transform.GetComponent<UIPanel>();
		camera2D = GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent<Camera>();
		camera3D = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		
		
		GameObject goBase = Panel.transform.FindChild("goBase").gameObject;
		sprBackWeapon = getSprite("sprBackWeapon", goBase);
		sprWeapon = getSprite("sprWeapon1", goBase);
		
		sprWTrait = getSprites(3, 1, 3, "sprWTrait", goBase);
		sprAvailable = getSprite("sprAvailable", goBase);

		
		btnClose = getSprite("btnClose", goBase);
		
		lblType	= sprBackWeapon.GetComponentInChildren<UILabel>();
		lblMessageBottom = getLabel("lblMessageBottom", goBase);
		lblNumber = sprAvailable.transform.FindChild("lblNumber").GetComponent<UILabel>();
		lblInfo = sprAvailable.transform.FindChild("lblInfo").GetComponent<UILabel>();

        HideAllButtons();
		
	}
	
	public void ShowWeapon(UnitWeapon w, cGameUnit u) {
		
		// The card redraws when nothing was shown yet, when the weapon object differs, or when the
		// incoming unit wraps a different underlying unit than the stored one. Otherwise the call
		// does nothing, not even the sound.
		if(unit == null || weapon == null || w != weapon || u.unit != unit.unit) {
			
			Utilities.soundManager.PlaySound("VARIOUS", eSoundsVARIOUS.select_11.ToString(), 0f, audioSource);
			
			unit = u;
			weapon = w;
			
			
			Panel.enabled = true;
			
			ShowPanel(true, Panel);

			
			// Background weapon
			sprBackWeapon.gameObject.SetActive(true);			
			btnClose.gameObject.SetActive(true);

			UpdateMainWeapon(u, w);

			// Resetting the tween to its beginning before playing replays the open animation on
			// every redraw, not just the first.
			TweenScale scaleTween = base.GetComponent<TweenScale>();
			scaleTween.ResetToBeginning();
			scaleTween.PlayForward();

		}	
	}
	
	/// <summary>
	/// Forgets the last shown pair, so the next ShowWeapon call redraws even for the same weapon
	/// and unit.
	/// </summary>
	public void Reset() {
		weapon 	= null;
		unit 	= null;
	}

	#endregion
	
	#region UpdateWeapons
	
	void UpdateMainWeapon(cGameUnit unit, UnitWeapon w) {
		
		WeaponInfo wi;
		
		wi = GetWeaponSpriteInfo(w, unit);
		
		sprWeapon.gameObject.SetActive(true);			
		sprWeapon.spriteName = wi.SpriteName;
		sprWeapon.transform.FindChild("lblDescr").GetComponent<UILabel>().text = wi.Name;
		sprWeapon.transform.FindChild("lblA1").GetComponent<UILabel>().text = wi.A1;
		sprWeapon.transform.FindChild("lblA2").GetComponent<UILabel>().text = wi.A2;
		sprWeapon.transform.FindChild("lblA3").GetComponent<UILabel>().text = wi.A3;
		
		GameObject back = sprWeapon.transform.FindChild("sprBack").gameObject;						
		if(back != null) 
			back.SetActive(true); 

		// Reset
		foreach(UISprite wTraitSprite in sprWTrait)
			wTraitSprite.gameObject.SetActive(false);			
		
		// Show abilities of this weapon
		int idx = 0;
		// Each ability takes the next trait slot in order. With three slots, a weapon is expected
		// to carry at most three abilities. All slots were deactivated just above, so slots left
		// over from a previous weapon stay hidden.
		foreach(Ability ability in w.Abilities) {
			
			// Abilities
			sprWTrait[idx].gameObject.SetActive(true);	
			sprWTrait[idx].spriteName = ability.Sprite;
			// Stored descriptions contain literal backslash-n pairs, and replacing them with real
			// newlines lets the label break lines.
			sprWTrait[idx].GetComponentInChildren<UILabel>().text = ability.Description.Replace(@"\n", "\n");
			
			idx++;
		}
		
		lblMessageBottom.gameObject.SetActive(true);
		// Messages are chosen in priority order. A consumable that is not permanent gets the
		// shared-asset note. Otherwise any shown ability clears the message, and idx here counts
		// those abilities. With none, the no-abilities note appears.
		if (w.IsConsumable 
		    && !w.IsPermanentWeapon)
		{
			
			lblMessageBottom.text = "This asset is shared with other friendly units";
			
		} 
		else if (idx > 0)
		{
			lblMessageBottom.text = string.Empty;
		}
		else
			lblMessageBottom.text = "This weapon has no special abilities";
		
		

		// The availability badge appears only for consumable, non-permanent weapons that carry a
		// RecruitmentOption. For example, Count 2 puts "2" in lblNumber, and "2 " plus the
		// translated "round(s) left" in lblInfo.
		if(w.IsConsumable && !w.IsPermanentWeapon) {
			
			sprAvailable.gameObject.SetActive(true);
			lblNumber.gameObject.SetActive(true);
			lblInfo.gameObject.SetActive(true);

			if(w.RecruitmentOption != null)
			{
				lblNumber.text = w.RecruitmentOption.Count.ToString();
				lblInfo.text = w.RecruitmentOption.Count.ToString() + " " + LabelTranslator.Translate("round(s) left");
			}					
			else
			{
				lblNumber.text = string.Empty;				
				lblInfo.text = string.Empty;

				sprAvailable.gameObject.SetActive(false);
			}
			
		} else {
			
			sprAvailable.gameObject.SetActive(false);
			lblNumber.gameObject.SetActive(false);
			lblInfo.gameObject.SetActive(false);
		}

	}
	
	/// <summary>
	/// Maps four known recruitment option names to a display name and an atlas, and uses the option
	/// name itself as the sprite name. Any other name leaves those three fields at their defaults,
	/// while RO is always set to the given option.
	/// </summary>
	public static ConsumableInfo GetConsumabeInfo(RecruitmentOption ro) {
		
		ConsumableInfo ci = new ConsumableInfo();
		
		if(ro.Name == "US_RECRUT_VETERAN") {
			
			ci.Name = "Veteran";
			
			ci.AtlasName = "CounterUSAAtlas";
			ci.SpriteName = ro.Name;
			
		} else if(ro.Name == "US_RECRUT_MAT_AMMO") {
			
			ci.Name = "Ammo";
				
			ci.AtlasName = "CounterUSAAtlas";
			ci.SpriteName = ro.Name;			
			
		} else if(ro.Name == "GE_RECRUT_ITEM_VETERAN") {
			
			ci.Name = "Veteran";
			
			ci.AtlasName = "CounterGERAtlas";
			ci.SpriteName = ro.Name;
					
		} else if(ro.Name == "GE_RECRUT_MAT_AMMO1") {
			
			ci.Name = "Ammo";
				
			ci.AtlasName = "CounterGERAtlas";
			ci.SpriteName = ro.Name;
			
		} 
		
		ci.RO = ro;
		
		return ci;
		
	}
	
	/// <summary>
	/// Builds the sprite name from a weapon-type prefix, an underscore and the unit's
	/// three-character nation prefix, plus a display name. Both machine gun types share one sprite
	/// and name. A type not listed leaves SpriteName and Name unset.
	/// </summary>
	public static WeaponInfo GetWeaponSpriteInfo(UnitWeapon w, cGameUnit u) {
		
		WeaponInfo wi = new WeaponInfo();
		
		eWeaponType type = w.WeaponType;
		string id = string.Empty;

		if (type == eWeaponType.Rifles) {
			wi.SpriteName = "RIFLES_" + u.nationPrefix3char;
			wi.Name = "Rifles";
		} else if (type == eWeaponType.Panzerschreck) {
			wi.SpriteName = "PSCHRECK_" + u.nationPrefix3char;
			wi.Name = "Panzerschreck";
		} else if (type == eWeaponType.Bazooka) {
			wi.SpriteName = "BAZOOKA_" + u.nationPrefix3char;
			wi.Name = "Bazooka";
		} else if (type == eWeaponType.Cannon) {
			wi.SpriteName = "CANNON_" + u.nationPrefix3char;
			wi.Name = "Cannon";
		} else if (type == eWeaponType.Howitzer) {
			wi.SpriteName = "HOWITZER_" + u.nationPrefix3char;
			wi.Name = "Howitzer";
		} else if (type == eWeaponType.MachineGunLV || type == eWeaponType.MachineGunInf) {
			wi.SpriteName = "MG_" + u.nationPrefix3char;
			wi.Name = "Machinegun";
		} else if (type == eWeaponType.Grenade) {
			wi.SpriteName = "GRENADE_" + u.nationPrefix3char;
			wi.Name = "Grenade";
		} else if (type == eWeaponType.RifleGrenade) {
			wi.SpriteName = "RIFLEGREN_" + u.nationPrefix3char;
			wi.Name = "RifleGrenade";
		} else if (type == eWeaponType.Panzerfaust) {
			wi.SpriteName = "PNZERFAUST_" + u.nationPrefix3char;
			wi.Name = "PanzerFaust";
		} else if (type == eWeaponType.SniperRifle) {
			wi.SpriteName = "SNIPERRIFLE_" + u.nationPrefix3char;
			wi.Name = "Sniper Rifle";
		} else if (type == eWeaponType.StickyBomb) {
			wi.SpriteName = "STICKYBOMB_" + u.nationPrefix3char;
			wi.Name = "Sticky Bomb";
		} else if (type == eWeaponType.Mortar) {
			wi.SpriteName = "MORTAR_" + u.nationPrefix3char;
			wi.Name = "Mortar";
		} else if (type == eWeaponType.SmokeGrenade) {
			wi.SpriteName = "SMOKEGREN_" + u.nationPrefix3char;
			wi.Name = "Smoke";
		}

		id += u.nationPrefix3char;

		// The three attack values are nullable, and a missing one shows as "X". For example,
		// values 4, null and 2 give A1 "4", A2 "X" and A3 "2".
		wi.A1 = w.AttackValues[0].HasValue ? w.AttackValues[0].Value.ToString() : "X";
		wi.A2 = w.AttackValues[1].HasValue ? w.AttackValues[1].Value.ToString() : "X";
		wi.A3 = w.AttackValues[2].HasValue ? w.AttackValues[2].Value.ToString() : "X";
		
		return wi;				
	}


		
	#endregion	
		
	#region Callbacks

	public override void ShowAllButtons()
	{
	
	}
	
	/// <summary>
	/// Only the button named btnClose is handled. The windows manager shows all other panels again
	/// before this card closes.
	/// </summary>
	public override void Button_Click()
	{			
		GameObject current = UIButton.current.gameObject;

		if (current.name == "btnClose")
		{
			
			Settings.GAMEWORLD.CIM.NguiWindowsManager.ShowAllPanels();
			Close();
		}
				
	}	
		
	public void Close() {


		Utilities.soundManager.PlaySound("VARIOUS", eSoundsVARIOUS.putdown_woodlarge_01.ToString(), 0f, audioSource);		
		HideAllButtons();
	}
	
	/// <summary>
	/// Returns the same identifier that is held in Name.
	/// </summary>
	public override string GetType()
	{
		return "vWinInfo_Unit_Weapon";
	}

	#endregion
	

	#endregion

			
}
