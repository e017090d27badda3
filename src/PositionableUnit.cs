/*
 * Drives the editor's 3D counter for a Unit. It tints the counter on selection, drop and placement
 * checks, and animates turns with iTween as a chain of callbacks named by string: lift, turn,
 * lower, then a finish handler. itemBusy is set when a chain starts and cleared by the finish
 * handler, so rotate requests during an animation are ignored. rotat3D tracks the visual facing in
 * 45-degree steps, while this class sets unitReference.Direction only after RotationDone's
 * placement check passes or in CheckEndRotation. CheckEndRotation ends a rotation session, and a
 * call made mid-animation is deferred through recheck.
 */
using System;
using UnityEngine;
using LinqTools;
public class PositionableUnit : PositionableItem {
    /// <summary>
    /// Hides the base itemName. SetName writes both fields, and ReCheckEndRotation passes this one
    /// to CreateUnitCustomRot. It is not serialized, so it holds a value only after SetName runs.
    /// </summary>
    [NonSerialized]
    public string itemName;
	public string spriteName;
	/// <summary>
	/// Visual facing in 45-degree steps (0 to 7 in the checks below). It can differ from
	/// unitReference.Direction while a rejected facing is shown.
	/// </summary>
	public Direction45 rotat3D;
	/// <summary>
	/// True while a lift/turn/lower chain runs. OnRotate and OnReverseRotate return at once while
	/// it is set, and CheckEndRotation defers to recheck instead.
	/// </summary>
	public bool itemBusy;

    /// <summary>
    /// Footprint set by SetSize. Square, wide (x &gt; y) and 2x3 shapes pick the sideways offset
    /// added while lifting.
    /// </summary>
    public Vector2 size;
   /// <summary>
   /// Not serialized. It is set through SetWorldPos and handed to CreateUnitCustomRot in
   /// ReCheckEndRotation.
   /// </summary>
   [NonSerialized]
    public Vector2 worldPos;
    /// <summary>
    /// Must be assigned before Start, which reads its Direction.
    /// </summary>
    public Unit unitReference;
    public SelectableUnit unitGUIReference;

	public Renderer toRender;

	public bool unitSelected;

    /// <summary>
    /// Micro-coordinate offset from the unit's square to the second cell RotationDone tests for a
    /// unit whose Length is above 1.
    /// </summary>
    int modX,modY;

    /// <summary>
    /// Result of the last placement check. It starts true, so a counter that was never turned
    /// passes CheckEndRotation.
    /// </summary>
    bool isPosRight=true;
    bool wasRotWrong;
    /// <summary>
    /// Last facing that passed the check, seeded in Start from the logical direction.
    /// CheckEndRotation writes it back to the unit.
    /// </summary>
    Direction45 lastRightRot;
    /// <summary>
    /// Set when CheckEndRotation arrives mid-animation, so that RotationDone runs
    /// ReCheckEndRotation once the turn has settled.
    /// </summary>
    bool recheck;
    void Start()
    {
          lastRightRot = unitReference.Direction;
    }

	/// <summary>
	/// Tints the counter green and lifts it 0.1 over 0.1 s. It also copies the logical facing into
	/// rotat3D, so the next turn and its offsets start from the unit's direction.
	/// </summary>
	public override void OnSelected()
	{
        print("ON UNIT HIGHLIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIGHT");
        toRender.material.color = new Color(0.5f,0.9f,0.35f);
	
		// iTween sends the oncomplete method name to oncompletetarget, so renaming any callback in
		// these chains silently ends the chain.
		iTween.MoveTo(base.gameObject,iTween.Hash("position",base.transform.position+new Vector3(0,0.1f,0),"oncompletetarget",base.gameObject,"easetype","linear","oncomplete","UpLiftDone","time",0.1f));
		rotat3D = new Direction45 (unitReference.Direction.DirectionValue);

	
	}


	/// <summary>
	/// Empty completion target for one-step lifts and lowers.
	/// </summary>
	void UpLiftDone()
	{
	}

    /// <summary>
    /// Sets itemBusy so no rotation chain can start, and detaches the unit from its square. It then
    /// refreshes the deploy list, but only if the panel for the unit's side is open (GERMAN uses
    /// side 1, ALLIES side 2). It updates the counter and destroys the object last.
    /// </summary>
    public override void OnDelete()
    {
        EffectManagerEditor.instance.PlayEffect(EffectEnum.BuildingDelete,base.transform.position);
		itemBusy = true;
        unitReference.Square=null;
        if ((unitReference.PlayerSide==PlayerSide.GERMAN&&MenuManager.instance.unitListSide1Panel.activeSelf)||(unitReference.PlayerSide==PlayerSide.ALLIES&&MenuManager.instance.unitListSide2Panel.activeSelf))
        {
            MenuManager.instance.OnUpdateDeploySide(unitReference.PlayerSide);
        }
        MenuManager.instance.UpdateDeployUnitCounter();
        Destroy(this.gameObject);
    }

	public override void OnDrag()
	{
	
	
	}

	/// <summary>
	/// Clears the selection tint.
	/// </summary>
	public override void OnDrop()
	{
		print("IN DROP?????????????????????????????????????????????????????????????????????????????");
		toRender.material.color = new Color(1,1,1);

	}

    /// <summary>
    /// Starts a +45-degree turn about y: a lift tween, then RotationItem, DropDownItem and
    /// RotationDone, keyed on the current rotat3D.
    /// </summary>
    public override void OnRotate()
    {
        if(itemBusy==false){
			itemBusy = true;
            // Non-square counters at even facings also shift ±0.07 on x and z while lifting, with the sign
            // alternating by facing. The 2x3 case uses the opposite signs to the wide case and is
            // reached only when size.x < size.y.
            if(size.x == size.y){
				
                iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + new Vector3(0, 0.1f, 0), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "RotationItem", "time", 0.1f));
            }
					
        else if(size.x > size.y)
        {
                // Odd facings are diagonal and are lifted straight up.
                if (rotat3D.DirectionValue % 2 != 0)
                {
                    iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + new Vector3(0, 0.1f, 0), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "RotationItem", "time", 0.1f));
                }
                else if (rotat3D.DirectionValue == 0)
                {
                    // Over four turns from facing 0, the -0.07 shift here and the +0.07 at facing
                    // 2 cancel, and odd facings add nothing.
                    iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + new Vector3(-0.07f, 0.1f, -0.07f), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "RotationItem", "time", 0.1f));
             
                }
                else if(rotat3D.DirectionValue == 2)
                {
                    iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + new Vector3(0.07f,0.1f,0.07f), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "RotationItem", "time", 0.1f));
               
                }
                else if (rotat3D.DirectionValue == 4)
                {
                    iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + new Vector3(-0.07f, 0.1f, -0.07f), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "RotationItem", "time", 0.1f));
                    
                }
                else if (rotat3D.DirectionValue == 6)
                {
                    iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + new Vector3(0.07f, 0.1f, 0.07f), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "RotationItem", "time", 0.1f));
                    
                }
           }
        else if(size.x == 2f && size.y == 3f)
        {
            if (rotat3D.DirectionValue % 2 != 0)
            {
                iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + new Vector3(0, 0.1f, 0), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "RotationItem", "time", 0.1f));
            }
            else if (rotat3D.DirectionValue == 0)
            {
                iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + new Vector3(0.07f, 0.1f, 0.07f), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "RotationItem", "time", 0.1f));
              
            }
            else if (rotat3D.DirectionValue == 2)
            {
                iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + new Vector3(-0.07f, 0.1f, -0.07f), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "RotationItem", "time", 0.1f));
               
            }
            else if (rotat3D.DirectionValue == 4)
            {
                iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + new Vector3(0.07f, 0.1f, 0.07f), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "RotationItem", "time", 0.1f));
               
            }
            else if (rotat3D.DirectionValue == 6)
            {
                iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + new Vector3(-0.07f, 0.1f, -0.07f), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "RotationItem", "time", 0.1f));
               
            }
        }
            
               }
	}

	/// <summary>
	/// Adds 45 to the current Euler angles over 0.3 s, then hands off to DropDownItem.
	/// </summary>
	void RotationItem()
	{
		iTween.RotateTo(base.gameObject,iTween.Hash("rotation",base.transform.rotation.eulerAngles+new Vector3(0,45,0),"oncompletetarget",base.gameObject,"easetype","linear","oncomplete","DropDownItem","time",0.3f));
	}

	/// <summary>
	/// Lowers by 0.1 on y only. Any x/z shift from the lift remains.
	/// </summary>
	void DropDownItem()
	{
		
		
		iTween.MoveTo(base.gameObject,iTween.Hash("position",base.transform.position+new Vector3(0,-0.1f,0),"oncompletetarget",base.gameObject,"easetype","linear","oncomplete","RotationDone","time",0.1f));
		
	}

	/// <summary>
	/// Uses the same lift offsets as OnRotate. Non-square counters then turn through
	/// RotationReverseItem and finish in RotationDoneReverse, which reads the facing back from the
	/// transform rather than stepping it.
	/// </summary>
	public void OnReverseRotate()
	{
		if(itemBusy==false){
			itemBusy = true;
            if (size.x == size.y)
            {

                iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + new Vector3(0, 0.1f, 0), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "RotationItem", "time", 0.1f));
            }

            else if (size.x > size.y)
            {
                if (rotat3D.DirectionValue % 2 != 0)
                {
                    iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + new Vector3(0, 0.1f, 0), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "RotationReverseItem", "time", 0.1f));
                }
                else if (rotat3D.DirectionValue == 0)
                {
                    iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + new Vector3(-0.07f, 0.1f, -0.07f), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "RotationReverseItem", "time", 0.1f));
                }
                else if (rotat3D.DirectionValue == 2)
                {
                    iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + new Vector3(0.07f, 0.1f, 0.07f), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "RotationReverseItem", "time", 0.1f));
                }
                else if (rotat3D.DirectionValue == 4)
                {
                    iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + new Vector3(-0.07f, 0.1f, -0.07f), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "RotationReverseItem", "time", 0.1f));
                }
                else if (rotat3D.DirectionValue == 6)
                {
                    iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + new Vector3(0.07f, 0.1f, 0.07f), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "RotationReverseItem", "time", 0.1f));
                }
            }
            else if (size.x == 2f && size.y == 3f)
            {
                if (rotat3D.DirectionValue % 2 != 0)
                {
                    iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + new Vector3(0, 0.1f, 0), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "RotationReverseItem", "time", 0.1f));
                }
                else if (rotat3D.DirectionValue == 0)
                {
                    iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + new Vector3(0.07f, 0.1f, 0.07f), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "RotationReverseItem", "time", 0.1f));
                }
                else if (rotat3D.DirectionValue == 2)
                {
                    iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + new Vector3(-0.07f, 0.1f, -0.07f), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "RotationReverseItem", "time", 0.1f));
                }
                else if (rotat3D.DirectionValue == 4)
                {
                    iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + new Vector3(0.07f, 0.1f, 0.07f), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "RotationReverseItem", "time", 0.1f));
                }
                else if (rotat3D.DirectionValue == 6)
                {
                    iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + new Vector3(-0.07f, 0.1f, -0.07f), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "RotationReverseItem", "time", 0.1f));
                }
            }

        }
	}

    /// <summary>
    /// Lifts the counter 0.1; RepositionItem then turns it to the unit's logical facing.
    /// </summary>
    public void OnRepositionUnit()
    {
        print("CURRENT ROT " + rotat3D.DirectionValue + " UNIT LOGIC ROT " + unitReference.Direction.DirectionValue);
        iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + new Vector3(0, 0.1f, 0), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "RepositionItem", "time", 0.1f));
    }

    public void RepositionItem()
    {
        // Gives the turn in 45-degree steps. With a logical facing of 2 and a visual facing of 5,
        // the result is -3, a -135 degree turn; RotationDoneReverse then rereads rotat3D from the
        // angle reached.
        int calculatedDir = unitReference.Direction.DirectionValue - rotat3D.DirectionValue;
        iTween.RotateTo(base.gameObject, iTween.Hash("rotation", base.transform.rotation.eulerAngles + new Vector3(0, calculatedDir * 45, 0), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "DropDownReverseItem", "time", 0.3f));
  
    }
	/// <summary>
	/// Subtracts 90 from the current Euler angles over 0.3 s.
	/// </summary>
	void RotationReverseItem()
	{
		iTween.RotateTo(base.gameObject,iTween.Hash("rotation",base.transform.rotation.eulerAngles+new Vector3(0,-90,0),"oncompletetarget",base.gameObject,"easetype","linear","oncomplete","DropDownReverseItem","time",0.3f));
	}
	
	/// <summary>
	/// Resets the tint and marks the placement valid before RotationDoneReverse runs, so a later
	/// CheckEndRotation drops the counter in place.
	/// </summary>
	void DropDownReverseItem()
	{
		
		
		iTween.MoveTo(base.gameObject,iTween.Hash("position",base.transform.position+new Vector3(0,-0.2f,0),"oncompletetarget",base.gameObject,"easetype","linear","oncomplete","RotationDoneReverse","time",0.1f));
		toRender.material.color = new Color(1,1,1);
        wasRotWrong = false;
        isPosRight = true;
      
	}
	void RotationDoneReverse()
	{
        // Rounded Euler y is always in [0, 360), so a -90 turn from 0 reads as 270. Multiples
        // of 90 are mapped directly; any other angle is mapped to the nearest 45-degree step
        // before the busy flag is cleared.
        EffectManagerEditor.instance.PlayEffect(EffectEnum.BuildingDrop, base.transform.position);
        // For example, 314.9 rounds to 315, and 315 / 45 gives facing 7. A value of 359.8 rounds
        // to 360, which gives 8, and the modulo wraps it to 0.
        int calculatedDir = Mathf.RoundToInt(base.transform.rotation.eulerAngles.y);

  
       
        if (calculatedDir == 0)
            rotat3D = new Direction45(0);
        else if (calculatedDir == 90)
            rotat3D = new Direction45(2);
        else if (calculatedDir == 180)
        {
            rotat3D = new Direction45(4);
            isPosRight = true;
        }
        else if (calculatedDir == 270)
            rotat3D = new Direction45(6);
        else
            rotat3D = new Direction45(Mathf.RoundToInt(calculatedDir / 45f) % 8);
        itemBusy = false;
	}
	
	void RotationDone()
	{
        EffectManagerEditor.instance.PlayEffect(EffectEnum.BuildingDrop, base.transform.position);
        int calculatedDir = Mathf.RoundToInt(base.transform.rotation.eulerAngles.y);
        isPosRight = true;
        
        // Steps the visual facing by one to match the +45 turn just made. The tables below cover
        // values 0 to 7; other values leave modX and modY unchanged.
        rotat3D = new Direction45 (rotat3D.DirectionValue+1);
        print("ROTAT IS "+rotat3D.ToString());

        // modX is 0 for facings 0 and 4, -2 for 1 to 3, and 2 for 5 to 7.
        if (rotat3D.DirectionValue == 0||rotat3D.DirectionValue==4)
        {
            modX = 0;
        }
        else if(rotat3D.DirectionValue>0&&rotat3D.DirectionValue<4)
        {
            modX = -2;
        }
      
         else if(rotat3D.DirectionValue>4&&rotat3D.DirectionValue<=7)
        {
            modX = 2;
        }
         // modY is 0 for facings 2 and 6, 2 for 0, 1 and 7, and -2 for 3 to 5. For example, facing
         // 3 gives an offset of (-2, -2).
         if (rotat3D.DirectionValue == 2 || rotat3D.DirectionValue == 6)
         {
             modY = 0;
         }
         else if (rotat3D.DirectionValue == 0 || rotat3D.DirectionValue == 1||rotat3D.DirectionValue == 7)
         {
             modY = 2;
         }
         else if (rotat3D.DirectionValue > 2 && rotat3D.DirectionValue < 6)
         {
             modY = -2;
         }

       // Single-square units accept any facing. Longer units also need the offset cell to be CLEAR
       // terrain and not used by any unit's Square, or by its Rear if its Length is above 1, in
       // either army.
       if (unitReference.Length > 1)
       {
           print("QUERY " + (unitReference.Square.Position.Micro_x + modX) + " " + (unitReference.Square.Position.Micro_y + modY) + " " + ScenarioCreator.instance.QueryOnPosition(unitReference.Square.Position.Micro_x + modX, unitReference.Square.Position.Micro_y+modY));
            if (ScenarioCreator.instance.QueryOnPosition(unitReference.Square.Position.Micro_x + modX, unitReference.Square.Position.Micro_y + modY) == MapTerrainType.CLEAR)
            {

                isPosRight = true;
        
           
                // A match fails the check and breaks out of the loop. Each non-matching unit
                // resets isPosRight to true, so after the loop it is false only if a match was
                // found.
                foreach (Unit un in ScenarioCreator.instance.editorScenario.GameState.Armies[0].FindAll<Unit>(null,null,true))
                {
                    if (un.Square == ScenarioCreator.instance.editorScenario.GameState.GetMapSquareAt(MapPoint.FromMicro(unitReference.Square.Position.Micro_x + modX, unitReference.Square.Position.Micro_y + modY)))
                    {
                        isPosRight = false;
                        print("IN FALSE");
                        break;
                    }
                    else if (un.Length > 1)
                    {
                 
                        if (un.Rear == ScenarioCreator.instance.editorScenario.GameState.GetMapSquareAt(MapPoint.FromMicro(unitReference.Square.Position.Micro_x + modX, unitReference.Square.Position.Micro_y + modY)))
                        {
                                isPosRight = false;
                                print("UN NAME "+un.Src+" "+un.Rear.Position.X+" "+un.Rear.Position.Y);
                                print("IN FALSE");
                                break;
                        }
                        else
                            isPosRight = true;
                    }
                    else
                        isPosRight = true;
            
                }

                if (isPosRight)
                {
                       // Army 1 is scanned the same way, and only when army 0 had no clash.
                       foreach (Unit un in ScenarioCreator.instance.editorScenario.GameState.Armies[1].FindAll<Unit>(null, null, true))
                    {
                        if (un.Square == ScenarioCreator.instance.editorScenario.GameState.GetMapSquareAt(MapPoint.FromMicro(unitReference.Square.Position.Micro_x + modX, unitReference.Square.Position.Micro_y + modY)))
                        {
                            isPosRight = false;
                            break;
                        }
                        else if (un.Length > 1)
                        {
                      
                            if (un.Rear == ScenarioCreator.instance.editorScenario.GameState.GetMapSquareAt(MapPoint.FromMicro(unitReference.Square.Position.Micro_x + modX, unitReference.Square.Position.Micro_y + modY)))
                            {
                                isPosRight = false;
                                print("IN FALSE");
                                break;
                            }
                            else
                                isPosRight = true;
                        }
                        else
                            isPosRight = true;

                    }
                }
                    

                // The logical facing is committed only on success. On failure,
                // unitReference.Direction keeps the last valid facing, which OnRepositionUnit
                // later turns back to.
                if(isPosRight)
                    unitReference.Direction = new Direction45(rotat3D.DirectionValue);
            }
            else
            {
                print("IN FALSE");
                isPosRight = false;
            }
        }
        else
        {
            isPosRight = true;
            unitReference.Direction = new Direction45(rotat3D.DirectionValue);
        }
        // Green marks a valid facing, which is recorded in lastRightRot; red marks a clash.
        if (isPosRight)
        {
            print("THE POSITION IS RIGHT!!!!!!!!!!&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&");
            toRender.material.color = new Color(0, 1, 0);
            lastRightRot = rotat3D;
            wasRotWrong = false;
        }
        else
        {
            print("WRONG POOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOS");
            toRender.material.color = new Color(1, 0, 0);
            wasRotWrong = true;
        }

		// Cleared before the deferred check, because ReCheckEndRotation may call OnReverseRotate,
		// which does nothing while itemBusy is set.
		itemBusy = false;

        if (recheck == true)
        {
            ReCheckEndRotation();
        }
	}

    /// <summary>
    /// Swaps the unit to its other side and reloads the matching texture.
    /// </summary>
    public void OnFlip()
    {
        unitReference.CurrentSide = unitReference.OtherSide;
        OnDrawUnitSide();
      
    }

    public void OnDrawUnitSide()
    {

        print("UNIT SIDE TEXTURE IS" + unitReference.CurrentSide.Texture_Editor);
        print("LOAD FROM UnitTextures/" + unitReference.Nationality + "/" + unitReference.CurrentSide.Texture_Editor);
        // Loads from UnitTextures/<Nationality>/<Texture_Editor>. If no Texture2D is found there,
        // mainTexture becomes null.
        toRender.material.mainTexture = Resources.Load("UnitTextures/" + unitReference.Nationality + "/" + unitReference.CurrentSide.Texture_Editor, typeof(Texture2D)) as Texture2D;
    } 

    public void SetWorldPos(Vector2 wp)
    {
        worldPos = wp;
        print("BUILDING SET WORLD POS " + worldPos);
    }

    /// <summary>
    /// Writes both the hiding field and the base field, so code using either type reads the same
    /// name.
    /// </summary>
    public override void SetName(string n)
	{
        print("IN SESEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEET NAME " + n);
		itemName = n;
		base.itemName = n;
	}	 
	
	
	public override void SetSize(Vector2 s)
	{
		size = s;
	}

    public void SetUnitReference(Unit unRef)
    {
        print("IN SETE REFERE £££££££££££££££££££££££££££££££££££££££££££££££££££££££££££££££££££££££££££££££££££££££");
        unitReference = unRef;
    }

    public void SetUnitGUIReference(SelectableUnit unGUIRef)
    {
        unitGUIReference = unGUIRef;
    }

    /// <summary>
    /// Ends a rotation session. If the last check passed, it clears the tint, lowers the counter
    /// 0.1 and restores lastRightRot to the unit. Otherwise it tints red and turns the counter
    /// back. During an animation it only sets recheck.
    /// </summary>
    public void CheckEndRotation()
    {
        if (itemBusy == false)
        {
            if (isPosRight)
            {
                toRender.material.color = new Color(1, 1, 1);
                iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + new Vector3(0, -0.1f, 0), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "UpLiftDone", "time", 0.1f));
                EffectManagerEditor.instance.PlayEffect(EffectEnum.BuildingDrop, base.transform.position);
                unitReference.Direction = lastRightRot;
            }
            else
            {
                toRender.material.color = new Color(1, 0, 0);
                // Turns the counter back to unitReference.Direction, which a failed check leaves
                // unchanged.
                OnRepositionUnit();
            }
        }
        else
            recheck = true;
    }

    /// <summary>
    /// Runs from RotationDone after a deferred CheckEndRotation. Both branches pass itemName,
    /// worldPos and the logical facing to CreateUnitCustomRot; after a failure that facing is the
    /// last committed one, and the counter is then turned back with OnReverseRotate.
    /// </summary>
    public void ReCheckEndRotation()
    {
        if (isPosRight)
        {
            toRender.material.color = new Color(1, 1, 1);
            iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + new Vector3(0, -0.1f, 0), "oncompletetarget", base.gameObject, "easetype", "linear", "oncomplete", "UpLiftDone", "time", 0.1f));
            EffectManagerEditor.instance.PlayEffect(EffectEnum.BuildingDrop, base.transform.position);
            ScenarioCreator.instance.CreateUnitCustomRot(itemName, worldPos, unitReference.Direction);
        }
        else
        {
            
            toRender.material.color = new Color(1, 0, 0);
            ScenarioCreator.instance.CreateUnitCustomRot(itemName, worldPos, unitReference.Direction);
            OnReverseRotate();
        }
        recheck = false;
        
    }

	/// <summary>
	/// Toggles the highlight tint with each call, using unitSelected to remember the state.
	/// </summary>
	public void HighLightUnit()
	{
		if (unitSelected == false) {
			unitSelected = true;
			toRender.material.color =  new Color (0.4f, 1, 0.2f);
		} else {
			unitSelected = false;
			toRender.material.color = new Color (1, 1, 1); 
		}
	}
}
