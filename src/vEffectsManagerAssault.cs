/*
 * Animates an infantry assault on the map as a chain of Unity coroutines started from three public
 * entry points: FirstAnimation, FightAnimation and ApplyResults. FirstAnimation moves the attacker
 * along its path and then chains into a preparation step that turns the two units toward each
 * other, pulls them apart and snaps them together. A scene object found in Awake is reused as a
 * scratch transform, so positions offset along a unit's facing come from its Translate calls. The
 * coroutine behind each entry point ends by raising Event_Assault_AI_Anim_End with the phase just
 * finished, so callers wait for that event before starting the next phase. ApplyResults turns off
 * the spotlight stored by the preparation step, so with point lights enabled it relies on that
 * step having run first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class vEffectsManagerAssault :MonoBehaviour {

	/// <summary>
	/// Sibling vEffectsManager on the same GameObject; it supplies the infantry movement simulator
	/// and the grenade, fire, kill, wreck and return effects used here.
	/// </summary>
	vEffectsManager Parent;
	
	List<cAssaultParameterNew> lstAnimations;

	/// <summary>
	/// Scratch transform: it is placed at a unit and moved with Translate in its own local space to
	/// read back a world position offset along that unit's forward axis.
	/// </summary>
	GameObject cube;
	/// <summary>
	/// Raised with the eAssaultGUIState of the finished phase; every raise checks for null, so
	/// having no subscriber is allowed.
	/// </summary>
	public event EVENT_ASSAULT_AI_ANIM_END Event_Assault_AI_Anim_End;

	//LIGHT
	Light SpotLight;
	/// <summary>
	/// Resolved through the global settings chain on every access rather than being cached.
	/// </summary>
	vMapManager mapManager
	{
		get
		{
			return Settings.GAMEWORLD.GAME_Scenario.MapManager;
		}
	}


	void Awake () {
		this.lstAnimations=new List<cAssaultParameterNew>();
		this.Parent=GetComponent<vEffectsManager>();
		cube=GameObject.Find("CUBE_ONLY_FOR_ASSAULT");
	}



	public void FirstAnimation(cAssaultParameter pars)
	{
		StartCoroutine(this.AssaultMoveUnit(pars));
	}

	/// <summary>
	/// The wait covers the simulated walk plus 3.25 s per spotted event. For example, moveDuration
	/// 0.5 with a 4-step path and 2 spotted events gives 0.5*4+0.3+6.5 = 8.8 s. Any non-infantry
	/// attacker throws, and the preparation step never starts.
	/// </summary>
	IEnumerator AssaultMoveUnit(cAssaultParameter pars)
	{
		if(pars.Attacker.unit.UnitType==UnitType.INFANTRY)
		{
			Parent.scriptInfantrySimulatorAI.AddUnit(pars.Attacker,pars.assaultAction);
			float time=Parent.scriptInfantrySimulatorAI.moveDuration*pars.assaultAction.GetPath().Count+0.3f;
			time+=pars.assaultAction.Consequence_SpottedEvents.Count*3.25f;
			yield return new WaitForSeconds(time);
			// The unit is only placed back into its square once the simulated walk has had time to
			// finish.
			pars.Attacker.PlaceInSquare(false);
		}
		else
		{
			throw new System.Exception("ONLY INFANTRY CAN ASSAULT");
		}
		yield return new WaitForEndOfFrame();
		StartCoroutine(this.AssaultPrepAnimation(pars));
	}

	void ShowWindow(cAssaultParameter pars)
	{

	}
	
	/// <summary>
	/// Centres the camera on the defender, sets both units on opposite headings, pulls them 40
	/// units apart, then snaps them to 16 apart with an overshoot and a grenade sound. It leaves
	/// both floating.
	/// </summary>
	IEnumerator AssaultPrepAnimation(cAssaultParameter pars)
	{
		//MAP CENTER
		pars.Attacker.MoveCameraThere(pars.assaultAction.defender.Square,94f);
		
		Vector3 origRotation=pars.Attacker.transform.rotation.eulerAngles;
		
		List<MovementData> lstMoves=pars.assaultAction.GetPath();
		
		// For example, a Count of 3 gives index 1. An empty path makes the indexing below throw.
		int tagetPathMove=lstMoves.Count>2?lstMoves.Count-2:0;
		
		// The start point is the second-to-last path entry, or the first entry when the path is
		// shorter.
		MapSquare sq=lstMoves[tagetPathMove].Square;

		// The map manager takes the micro row (y) before the micro column (x).
		Vector3 posInThisSquare=mapManager.GetWorldPosition_Units(sq.Position.Micro_y,sq.Position.Micro_x,pars.Attacker.unit.UnitType);
		
		Vector3 posStart=Vector3.zero;
		
		this.cube.transform.position=posInThisSquare;
		cube.transform.rotation=pars.Attacker.DraggableObject.transform.rotation;
		
		posStart=cube.transform.position;
		
		Vector3 posTarget=pars.Defender.DraggableObject.transform.position;
		
		Vector3 rel1=posTarget-posStart;
		
		// Vector3.Angle is unsigned (0 to 180), so the next step negates it when the start is
		// right of or level with the defender, giving a signed heading around world +Z. For
		// example, a defender due west gives 90, which becomes -90.
		float angle1=Vector3.Angle(rel1,new Vector3(0f,0f,1f));
		
		Debug.Log("ANGOLO 1 PRIMA " + angle1);
		
		if(posStart.x>=pars.Defender.DraggableObject.transform.position.x)
		{
			angle1=-angle1;
		}
		
		Debug.Log("ANGOLO 1 DOPO " + angle1);
		
		Vector3 rot=Vector3.zero;
		
		rot.x=-25f;
		// The attacker gets the heading turned by 180 and the defender the plain heading; both are
		// tilted -25 on x.
		rot.y=angle1+180f;
		
		Debug.Log("INF ANGLE "+angle1);

		iTween.RotateTo(pars.Attacker.DraggableObject,iTween.Hash("rotation",rot,"time",0.3f,"islocal",true));
		
		rot.x=-25f;
		rot.y=angle1;
		

		iTween.RotateTo(pars.Defender.DraggableObject,iTween.Hash("rotation",rot,"time",0.3f,"islocal",true));


		// The extra 0.1 s lets both 0.3 s rotations finish before the units start moving.
		yield return new WaitForSeconds(0.3f+0.1f);

		float time=0.7f;
		
		
		Vector3 origDefPosition=pars.Defender.DraggableObject.transform.position;
		Quaternion origDefRotation=pars.Defender.DraggableObject.transform.rotation;
		
		// Positions are taken along the defender's own forward axis: 20 units ahead for the
		// defender, then 40 back from there (20 behind the start) for the attacker, both at height
		// 5.
		this.cube.transform.position=origDefPosition;
		this.cube.transform.rotation=origDefRotation;
		
		this.cube.transform.Translate(0,0,20f);
		
		Vector3 defPos=this.cube.transform.position;
		
		defPos.y=5f;
		
		this.cube.transform.Translate(0,0,-40f);
		
		Vector3 attPos=cube.transform.position;
		attPos.y=5f;
		
		iTween.MoveTo(pars.Defender.DraggableObject,defPos,time);
		iTween.MoveTo(pars.Attacker.DraggableObject,attPos,time);
		
		if(Settings.CANUSE_POINTLIGHTS)
		{
			this.SpotLight=this.mapManager.UsefulSpotlight;
			this.SpotLight.gameObject.SetActive(true);
			// The light goes above the defender's square at height 20, located with the attacker's
			// unit type.
			Vector3 spotPos=this.mapManager.GetWorldPosition_Units(pars.Defender.unit.Square.Position.Micro_y,pars.Defender.unit.Square.Position.Micro_x,pars.Attacker.unit.UnitType);
			spotPos.y=20;
			this.SpotLight.transform.position=spotPos;
		}

		yield return new WaitForSeconds(time+0.1f);
		
		time=0.2f;
		
		this.cube.transform.position=origDefPosition;
		this.cube.transform.rotation=origDefRotation;
		
		// Second pass at ±8 units and height 3; easeOutBack overshoots, so the units seem to
		// collide.
		this.cube.transform.Translate(0,0,8f);
		
		defPos=this.cube.transform.position;
		
		defPos.y=3f;
		
		this.cube.transform.Translate(0,0,-16f);
		
		attPos=cube.transform.position;
		attPos.y=3f;
		
		iTween.MoveTo(pars.Defender.DraggableObject,iTween.Hash("position",defPos,"time",time,"easetype",iTween.EaseType.easeOutBack));
		iTween.MoveTo(pars.Attacker.DraggableObject,iTween.Hash("position",attPos,"time",time,"easetype",iTween.EaseType.easeOutBack));
		
		pars.Attacker.gameUnitSound.PlaySound(eSounds.GUNS.ToString(),eSoundsGUNS.warsounds_explosion_grenade_10.ToString(),-0.2f);

		yield return new WaitForSeconds(time+0.1f);
		
		// Both units stay floating until AssaultFightAnimation clears the flag.
		pars.Attacker.Float(true);
		pars.Defender.Float(true);
		
		if(this.Event_Assault_AI_Anim_End!=null)
			this.Event_Assault_AI_Anim_End(eAssaultGUIState.AssaultShowInitAnimation);
	}


	#region ASSAULT FIGHT ANIMATION
	public void FightAnimation(cAssaultParameter pars)
	{
		StartCoroutine(this.AssaultFightAnimation(pars));
	}

	/// <summary>
	/// Tilts both units back to -5 on x, makes the attacker lunge 15 units along its facing and
	/// return, then plays the result effect and waits a fixed 2.5 s.
	/// </summary>
	IEnumerator AssaultFightAnimation(cAssaultParameter pars)
	{
		pars.Attacker.Float(false);
		pars.Defender.Float(false);
		Debug.Log("ASSAULT FIGHT ANIMATION");

	Vector3 rot=pars.Attacker.DraggableObject.transform.rotation.eulerAngles;
	
	rot.x=-5f;
	iTween.RotateTo(pars.Attacker.DraggableObject,iTween.Hash("rotation",rot,"time",0.3f,"islocal",true));
	
	
	rot=pars.Defender.DraggableObject.transform.rotation.eulerAngles;
	
	rot.x=-5f;
	iTween.RotateTo(pars.Defender.DraggableObject,iTween.Hash("rotation",rot,"time",0.3f,"islocal",true));
	
	yield return new WaitForSeconds(0.3f+0.1f);
	
	Vector3 position=pars.Attacker.DraggableObject.transform.position;
	cube.transform.position=pars.Attacker.DraggableObject.transform.position;
	
	cube.transform.rotation=pars.Attacker.DraggableObject.transform.rotation;
	
	cube.transform.Translate(0,0,15);
	
	iTween.MoveTo(pars.Attacker.DraggableObject,iTween.Hash("position",cube.transform.position,"time",0.2f,"easetype",iTween.EaseType.easeOutCubic));
	
	yield return new WaitForSeconds(0.2f+0.05f);

	iTween.MoveTo(pars.Attacker.DraggableObject,iTween.Hash("position",position,"time",0.2f,"easetype",iTween.EaseType.easeInCubic));
	
	// This 0.15 s wait is shorter than the 0.2 s return move, so the result effect starts while
	// the attacker is still sliding back.
	yield return new WaitForSeconds(0.2f-0.05f);
	
	utilityAnimationInfo animInfo=new utilityAnimationInfo();
	
	Debug.Log("****************");
	
	Debug.Log("RESULT " + pars.Result);

	if (pars.Result == eAssaultResult.AttackerWins)
	{
		// For example, a modifier sum of 1 launches 3 grenades at the defender.
		int numGrenades = pars.assaultAction.AttackerModifiersSum + 2;

		Parent.Unit_LaunchSmallGrenades(numGrenades, pars.Defender, pars.Attacker, animInfo);
	}
	else
	{
		string res = pars.combatResult.ToString();

		string squareinfo = pars.assaultAction.LastSquareBeforeAssault.ToString();
		// Every result other than AttackerWins shows the defender firing its weapon at the
		// attacker's square with the combat result.
		Parent.EffectsFire.ExecSampleFire(pars.Defender, pars.Attacker, pars.combatResult, pars.assaultAction.DefenderWeapon, null, pars.Attacker.unit.Square);
	}
	
	yield return new WaitForSeconds(2.5f);
	
	if(this.Event_Assault_AI_Anim_End!=null)
		this.Event_Assault_AI_Anim_End(eAssaultGUIState.AssaultShowFightAnimation);
}

	#endregion

string GetNewID()
{
	return System.Guid.NewGuid().ToString();
}

/// <summary>
/// The delay is uniform in [0.05, maxDelay+0.05]; for example, maxDelay 0.5 gives 0.05 to 0.55 s.
/// The effect is shown first and its sound then plays through the global sound manager.
/// </summary>
IEnumerator ActivateEffectOnDelay(GameObject effect,float maxDelay,string soundTipo,string soundName,float pitchMod)
{
	float delay=UnityEngine.Random.Range(0.05f,maxDelay+0.05f);

	yield return new WaitForSeconds(delay);

	effect.SetActive(true);

	Utilities.soundManager.PlaySound(soundTipo,soundName,pitchMod);

}

/// <summary>
/// Same as above, but the sound plays on the given AudioSource.
/// </summary>
IEnumerator ActivateEffectOnDelay(GameObject effect,float maxDelay,string soundTipo,string soundName,float pitchMod,AudioSource audioSource)
{
	float delay=UnityEngine.Random.Range(0.05f,maxDelay+0.05f);
	
	yield return new WaitForSeconds(delay);
	
	effect.SetActive(true);
	
	Utilities.soundManager.PlaySound(soundTipo,soundName,pitchMod,audioSource);
	
}


/// <summary>
/// Same as above, but the sound plays through the unit's own sound component with the given fade.
/// </summary>
IEnumerator ActivateEffectOnDelay_Unit(GameObject effect,float maxDelay,string soundTipo,string soundName,float pitchMod,cGameUnit unit,eSoundFade fade,float fadeTime)
{
	float delay=UnityEngine.Random.Range(0.05f,maxDelay+0.05f);
	
	yield return new WaitForSeconds(delay);
	
	effect.SetActive(true);
	
	unit.gameUnitSound.PlaySound(soundTipo,soundName,pitchMod,fade,fadeTime);
	
}
	

	





//--------------------------------------------------

public void ApplyResults(cAssaultParameter pars)
{
	StartCoroutine(this.ApplyResultsAssault(pars));
}

/// <summary>
/// Shows the kill or damage outcome, moves any units whose square changed, adds new suppression
/// markers, turns off the spotlight and raises the event.
/// </summary>
IEnumerator ApplyResultsAssault(cAssaultParameter pars)
{

	if(pars.combatResult==eCombatResult.KILL)
	{
		eWeaponType wt=eWeaponType.Rifles;
		cGameUnit target=null;
		cGameUnit killer=null;

		// With KILL, the code relies on Result being one of the two win values; otherwise target
		// stays null and the next line throws.
		if(pars.Result==eAssaultResult.AttackerWins)
		{
			wt=pars.assaultAction.AttackerWeapon.WeaponType;
			target=pars.Defender;
			killer=pars.Attacker;
		}
		else if(pars.Result==eAssaultResult.DefenderWins)
		{
			wt=pars.assaultAction.DefenderWeapon.WeaponType;
			target=pars.Attacker;
			killer=pars.Defender;
		}

		Debug.Log("*************** KILL " + target.unit.Descr);

		// Rifles and both machine-gun types use the small-arms kill effect; every other weapon
		// type uses the explosive one.
		if(wt==eWeaponType.MachineGunInf || wt==eWeaponType.MachineGunLV || wt==eWeaponType.Rifles)
		{
			Parent.CombatEffect_KILL_smallarms(target,killer);
		}
		else
		{
			Parent.CombatEffect_KILL_explosive(target);
		}

		yield return new WaitForSeconds(2f);

		// Only tanks and vehicles are put back in their square. A wreck appears only when the
		// losing side's IsWreck flag is set.
		if (target.unit.UnitType==UnitType.TANK || target.unit.UnitType==UnitType.VEHICLE)
		{
			target.PlaceInSquare(true);

			//Vehicle is Wreck.
			//Caso A: attaccante ha distrutto il difensore
			if (pars.assaultAction.Consequence_DefenderSide.IsWreck && pars.Result == eAssaultResult.AttackerWins)
			{
				Parent.ActivateWreckForVehicle(target);
			}
			//Caso B: difensore ha distrutto l'attaccante
			else if (pars.assaultAction.Consequence_AttackerSide.IsWreck && pars.Result == eAssaultResult.DefenderWins)
			{
				Parent.ActivateWreckForVehicle(target);
			}
		}
		
		yield return new WaitForSeconds(2f);
	}

	// DAMAGE flips the losing unit's counter.
	if(pars.combatResult==eCombatResult.DAMAGE)
	{
		if (pars.Result == eAssaultResult.AttackerWins)
		{
			pars.Defender.Flip(false);
		}
		else if (pars.Result == eAssaultResult.DefenderWins)
		{
			pars.Attacker.Flip(false);
		}
	}


	yield return new WaitForSeconds(1.25f);


	// A non-null consequence square means the unit ends elsewhere: its Square is updated before
	// the return animation runs.
	if(pars.assaultAction.Consequence_AttackerSquare!=null)
	{
		Debug.Log("*************** Attacker place in square");
		pars.Attacker.unit.Square=pars.assaultAction.Consequence_AttackerSquare;
		Parent.AnimateUnitReturn(pars.Attacker,false,false);
	}
	if(pars.assaultAction.Consequence_DefenderSquare!=null)
	{
		Debug.Log("*************** Defender place in square");
		pars.Defender.unit.Square=pars.assaultAction.Consequence_DefenderSquare;
		Parent.AnimateUnitReturn(pars.Defender,false,false);

		if(pars.assaultAction.Consequence_DefenderSuppressedCount>0)
		{
			yield return new WaitForSeconds(0.2f);
			// Only the increase is added; for example, 3 after and 1 before adds 2 markers.
			pars.Defender.scriptGameUnitMarkers.AddSuppressionMarkers(pars.assaultAction.Consequence_DefenderSuppressedCount-pars.assaultAction.DefenderSuppressedCountBefore);
		}
	}

	yield return new WaitForSeconds(0.5f);
	if(Settings.CANUSE_POINTLIGHTS)
	{
		this.SpotLight.gameObject.SetActive(false);
	}

	if(this.Event_Assault_AI_Anim_End!=null)
		this.Event_Assault_AI_Anim_End(eAssaultGUIState.AssaultApplyResults);
}


/// <summary>
/// Applies the end state without the staged delays. On KILL it wrecks vehicles or hides infantry,
/// on DAMAGE it flips the loser, and on DAMAGEMARKERS it adds smoke once plus suppression markers
/// for a HULL marker.
/// </summary>
IEnumerator WaitForEndOfAnimation(cAssaultParameter pars)
{

	cGameUnit target=null;
	cGameUnit killer=null;
	
	if(pars.Result==eAssaultResult.AttackerWins)
	{
		target=pars.Defender;
		killer=pars.Attacker;
	}
	else if(pars.Result==eAssaultResult.DefenderWins)
	{
		target=pars.Attacker;
		killer=pars.Defender;
	}

	if(pars.combatResult==eCombatResult.KILL)
	{

		if (target.unit.UnitType==UnitType.TANK || target.unit.UnitType==UnitType.VEHICLE)
		{
			Parent.ActivateWreckForVehicle(target);
		}
		else
		{
			target.gameObject.SetActive(false);
		}

	}
	else if(pars.combatResult==eCombatResult.DAMAGE)
	{
		
		target.Flip(false);

	
	}
	else if(pars.combatResult==eCombatResult.DAMAGEMARKERS)
	{

		// The flag keeps repeated damage from stacking more than one smoke effect on a unit.
		if(!target.hasAlreadyDamageSmokeEffect)
		{
			Parent.ActivateVehicleDamageSmoke(target);
			target.hasAlreadyDamageSmokeEffect=true;
		}
		if(pars.assaultAction.Consequence_DamageMarker.HasValue && pars.assaultAction.Consequence_DamageMarker.Value==DamageMarker.HULL)
		{
			target.scriptGameUnitMarkers.AddSuppressionMarkers(pars.assaultAction.Consequence_DefenderSuppressedCount-pars.assaultAction.DefenderSuppressedCountBefore);
		}
	}

	// Runs after any result branch, whenever the defender gained suppression and ended on a new
	// square.
	if(pars.assaultAction.Consequence_DefenderSuppressedCount>0 && pars.assaultAction.Consequence_DefenderSquare!=null)
	{
		yield return new WaitForSeconds(0.2f);
		target.scriptGameUnitMarkers.AddSuppressionMarkers(pars.assaultAction.Consequence_DefenderSuppressedCount-pars.assaultAction.DefenderSuppressedCountBefore);
	}
}

}

/// <summary>
/// Holds one assault's units, action, result and its current animation phase, which starts at
/// MoveUnit.
/// </summary>
public class cAssaultParameterNew
{
	public cGameUnit Attacker;
	public cGameUnit Defender;
	public AssaultAction assaultAction;
	public string ID;
	public eAssaultResult result;
	public eAssaultAnimationPhase currentPhase;
	
	public cAssaultParameterNew(string id,cGameUnit att,cGameUnit def,AssaultAction aa,eAssaultResult res)
	{
		this.Attacker=att;
		this.Defender=def;
		this.assaultAction=aa;
		this.ID=id;
		this.result=res;
		this.currentPhase=eAssaultAnimationPhase.MoveUnit;
	}
	
	/// <summary>
	/// Steps MoveUnit to IntroAnimation to ShowWindow, and AssaultAnimation to ApplyResults. Any
	/// other phase, including ShowWindow and ApplyResults, goes to Final.
	/// </summary>
	public void Proceed()
	{
		if(this.currentPhase==eAssaultAnimationPhase.MoveUnit)
			this.currentPhase=eAssaultAnimationPhase.IntroAnimation;
		else if(this.currentPhase==eAssaultAnimationPhase.IntroAnimation)
			this.currentPhase=eAssaultAnimationPhase.ShowWindow;
		else if(this.currentPhase==eAssaultAnimationPhase.AssaultAnimation)
			this.currentPhase=eAssaultAnimationPhase.ApplyResults;
		else
			this.currentPhase=eAssaultAnimationPhase.Final;
	}
}
