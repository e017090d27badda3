using System.Collections.Generic;

using UnityEngine;

public class PositionableBuilding : PositionableItem {
	
	/// <summary>
	/// Hides the base class field of the same name; SetName writes both, so code holding either
	/// type sees the name.
	/// </summary>
	[System.NonSerialized]
	public string itemName;
	/// <summary>
	/// Compass facing. SetRotation maps 0 to 3 onto N, E, S, W, and RotationDoneReverse sets it
	/// from the model's yaw.
	/// </summary>
	public RotationEnum rotat;
	
	/// <summary>
	/// True while an iTween chain or a removal is running. OnRotate and OnReverseRotate do nothing
	/// while it is set, and RotationDone and RotationDoneReverse clear it.
	/// </summary>
	public bool itemBusy;
	
	/// <summary>
	/// Footprint in map squares, set only in SetBuildingReference, with width and height swapped
	/// for odd rotations; rotation does not update it.
	/// </summary>
	public Vector2 size;
	/// <summary>
	/// Offset added to micro coordinates in the diagnostic square lookup printed by RotationDone.
	/// </summary>
	[System.NonSerialized]
	public Vector2 worldPos;
	public MapBuilding buildingReference;
	private bool wasRotWrong = false;
	
	/// <summary>
	/// Last rotation value that passed the footprint check; CheckEndRotation and ReCheckEndRotation
	/// put buildingReference.Rotation back to it when the latest turn failed.
	/// </summary>
	private int lastRightRot;
	/// <summary>
	/// Result of the most recent footprint scan in RotationDone, read later by CheckEndRotation and
	/// ReCheckEndRotation.
	/// </summary>
	private bool isPosRight = true;
	
	/// <summary>
	/// Set when CheckEndRotation arrives during an animation, so that RotationDone runs
	/// ReCheckEndRotation once the chain ends.
	/// </summary>
	private bool recheck = false;
	
	private MapBuilding buildingCopy;
	
	
	/// <summary>
	/// Quarter turns (0 to 3) the 3D model currently shows. After a rejected turn it runs one ahead
	/// of buildingReference.Rotation until the reverse turn resyncs it.
	/// </summary>
	private int current3DRotation;
	
	/// <summary>
	/// Seeds both rotation trackers from the building model, or from 0 when no reference has been
	/// set yet.
	/// </summary>
	void Start(){
		
		if(buildingReference != null){
			lastRightRot = buildingReference.Rotation;
			current3DRotation = buildingReference.Rotation;
		}
		else{
			lastRightRot = 0;
			
			current3DRotation = 0;
		}
		
	}
	
	/// <summary>
	/// Tints the model and lifts it 0.1 units over 0.1 seconds; CheckEndRotation and
	/// ReCheckEndRotation later lower it by the same 0.1 on a valid result.
	/// </summary>
	public override void OnSelected(){
		print ("ON BUILDING HIGHLIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIGHT");
		renderer.material.color = new Color(0.5f,0.9f,0.35f);
		
		// iTween invokes the method named by oncomplete on oncompletetarget by name, so each
		// callback string in this class must match a method name exactly.
		iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(0,0.1f,0), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "UpLiftDone", "time", 0.1f));
	}
	
	/// <summary>
	/// Empty oncomplete target for tweens that need no follow-up step.
	/// </summary>
	private void UpLiftDone(){
	}
	
	
	public override void OnDelete(){
		
		// Units standing on this building's squares are cleared and their 3D objects deleted
		// before the building leaves the map.
		CheckUnitPosition();
		
		EffectManagerEditor.instance.PlayEffect(EffectEnum.BuildingDelete, transform.position);
		
		
		// Blocks any rotation request that arrives before Unity's deferred Destroy takes effect.
		itemBusy = true;
		
		buildingReference.Detach(false);
		
		// Called after every change this class makes to the building model: detach, rotation
		// commit and rotation restore.
		ScenarioCreator.instance.editorScenario.GameState.CacheMap();
		
		Destroy (this.gameObject);
		
	}
	
	
	
	/// <summary>
	/// Same removal as OnDelete, but without the effect and without clearing units on the
	/// building's squares.
	/// </summary>
	public void OnRemoveFromMap(){
		
		itemBusy = true;		
		
		buildingReference.Detach(false);
		
		ScenarioCreator.instance.editorScenario.GameState.CacheMap();
		
		
		Destroy (this.gameObject);
		
	}
	
	/// <summary>
	/// Destroys only the 3D object; the MapBuilding model stays attached.
	/// </summary>
	public void OnRemoveOldBuilding(){
		itemBusy = true;
		
		Destroy (this.gameObject);
	}
	
	
	public override void OnDrag(){
	}
	
	public override void OnDrop(){
		print ("IN DROP?????????????????????????????????????????????????????????????????????????????");
		
		renderer.material.color = new Color(1,1,1);
	}
	
	/// <summary>
	/// Binds the model and derives the on-screen footprint. Even rotations keep Width by Height and
	/// odd ones swap them, so Width 3, Height 2, Rotation 1 gives size (2, 3). The print
	/// dereferences mb, so mb must not be null.
	/// </summary>
	public void SetBuildingReference(MapBuilding mb){
		
		print ("SET BUILD REFE " + mb.Width + " " + mb.Height + "UUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUU ");
		
		buildingReference = mb;
		
		current3DRotation = mb.Rotation;
		
		if(current3DRotation == 0 || current3DRotation == 2){
			size.x = mb.Width;
			size.y = mb.Height;
		}
		else{
			size.y = mb.Width;
			size.x = mb.Height;
		}
		
	}
	
	/// <summary>
	/// Starts a forward quarter turn: a lift (with a sideways nudge for non-square footprints),
	/// then RotationItem, DropDownItem and RotationDone. Units on the building's squares are
	/// removed first, even when the item is busy.
	/// </summary>
	public override void OnRotate(){
		
		CheckUnitPosition();
		
		if(!itemBusy){
			
			print ("NOT BUSY ROTATE BUILD " + buildingReference.Width + " x " + buildingReference.Height);
			print ("CURRENT ROTAT BUILD " + buildingReference.Rotation);
			print ("CURRENT 3D ROTAT " + current3DRotation);
			
			itemBusy = true;
			
			// Square footprints only lift. Others also shift 0.07 on x and z, with the sign
			// alternating per rotation so consecutive turns cancel: with size.x > size.y, rotation
			// 0 shifts by -0.07 and rotation 1 by +0.07, and the other branch uses the opposite
			// signs.
			if(size.x == size.y){
				iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(0,0.1f,0), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "RotationItem", "time", 0.1f));
			}
			else if(size.x > size.y){
				
				print ("IN FIRST IF");
				
				if(current3DRotation == 0){
					iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(-0.07f,0.1f,-0.07f), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "RotationItem", "time", 0.1f));
				}
				else if(current3DRotation == 1){
					iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(0.07f,0.1f,0.07f), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "RotationItem", "time", 0.1f));
				}
				else if(current3DRotation == 2){
					iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(-0.07f,0.1f,-0.07f), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "RotationItem", "time", 0.1f));
				}
				else if(current3DRotation == 3){
					iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(0.07f,0.1f,0.07f), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "RotationItem", "time", 0.1f));
				}
			}
			else{
				
				print ("IN SECOND IF");
				
				if(current3DRotation == 0){
					iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(0.07f,0.1f,0.07f), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "RotationItem", "time", 0.1f));
				}
				else if(current3DRotation == 1){
					iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(-0.07f,0.1f,-0.07f), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "RotationItem", "time", 0.1f));
				}
				else if(current3DRotation == 2){
					iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(0.07f,0.1f,0.07f), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "RotationItem", "time", 0.1f));
				}
				else if(current3DRotation == 3){
					iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(-0.07f,0.1f,-0.07f), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "RotationItem", "time", 0.1f));
				}
				
			}
		}
		else{
			print ("ITEM IS BUSY");
		}
	}
	
	/// <summary>
	/// Second step of the forward chain: adds 90 degrees of yaw over 0.3 seconds, then calls
	/// DropDownItem.
	/// </summary>
	void RotationItem(){
		iTween.RotateTo(gameObject, iTween.Hash("rotation",transform.rotation.eulerAngles+new Vector3(0,90,0), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "DropDownItem", "time", 0.3f));
		
	}
	
	/// <summary>
	/// Lowers by the 0.1 lifted in OnRotate, leaving the selection lift in place, then calls
	/// RotationDone.
	/// </summary>
	void DropDownItem(){
		iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(0,-0.1f,0), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "RotationDone", "time", 0.1f));
	}
	
	
	/// <summary>
	/// Plays a quarter turn back after a rejected rotation. current3DRotation has already advanced,
	/// so the nudge is the opposite of the forward one: forward at rotation 0 with size.x &gt;
	/// size.y shifted -0.07, current3DRotation became 1, and the reverse shifts +0.07. A call while
	/// busy is ignored.
	/// </summary>
	public void OnReverseRotate(){
		
		if(!itemBusy){
			itemBusy = true;
			
			print ("REVERSE ON CURRENT 3D " + current3DRotation);
			
			if(size.x == size.y){
				iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(0,0.1f,0), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "RotationReverseItem", "time", 0.1f));
			}
			else if(size.x > size.y){
				
				if(current3DRotation == 0){
					iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(-0.07f,0.1f,-0.07f), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "RotationReverseItem", "time", 0.1f));
				}
				else if(current3DRotation == 1){
					iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(0.07f,0.1f,0.07f), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "RotationReverseItem", "time", 0.1f));
				}
				else if(current3DRotation == 2){
					iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(-0.07f,0.1f,-0.07f), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "RotationReverseItem", "time", 0.1f));
				}
				else if(current3DRotation == 3){
					iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(0.07f,0.1f,0.07f), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "RotationReverseItem", "time", 0.1f));
				}
			}
			else{
				
				if(current3DRotation == 0){
					iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(0.07f,0.1f,0.07f), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "RotationReverseItem", "time", 0.1f));
				}
				else if(current3DRotation == 1){
					iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(-0.07f,0.1f,-0.07f), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "RotationReverseItem", "time", 0.1f));
				}
				else if(current3DRotation == 2){
					iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(0.07f,0.1f,0.07f), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "RotationReverseItem", "time", 0.1f));
				}
				else if(current3DRotation == 3){
					iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(-0.07f,0.1f,-0.07f), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "RotationReverseItem", "time", 0.1f));
				}
			}
		}
	}
	
	void RotationReverseItem(){
		// Subtracts 90 degrees of yaw over 0.3 seconds, then calls DropDownReverseItem.
		iTween.RotateTo(gameObject, iTween.Hash("rotation",transform.rotation.eulerAngles+new Vector3(0,-90,0), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "DropDownReverseItem", "time", 0.3f));
	}
	
	void DropDownReverseItem(){
		// Drops 0.2, removing both the 0.1 reverse lift and the 0.1 selection lift, because the
		// reverse path skips the separate lowering done on success.
		iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(0,-0.2f,0), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "RotationDoneReverse", "time", 0.1f));
		
		gameObject.renderer.material.color = new Color(1,1,1);
		
		// The reverse turn returns to the last accepted rotation, so the position counts as valid
		// again.
		wasRotWrong = false;
		
		isPosRight = true;
		
	}
	
	/// <summary>
	/// Finishes the reverse turn. It derives rotat from the rounded yaw (180 N, 270 E, 0 S, 90 W;
	/// other angles leave it unchanged), unblocks rotation and resyncs current3DRotation with the
	/// restored model rotation.
	/// </summary>
	void RotationDoneReverse(){
		
		EffectManagerEditor.instance.PlayEffect(EffectEnum.BuildingDrop, transform.position);
		
		int yRotation = Mathf.RoundToInt(transform.rotation.eulerAngles.y);
		
		if(yRotation == 180){
			rotat = RotationEnum.N;
			print (transform.rotation.eulerAngles.y + " ROTATN " + rotat.ToString());
			
		}
		else if(yRotation == 270){
			rotat = RotationEnum.E;
			print (transform.rotation.eulerAngles.y + " ROTATE " + rotat.ToString());
		}
		else if(yRotation == 0){
			rotat = RotationEnum.S;
			print (transform.rotation.eulerAngles.y + " ROTATS " + rotat.ToString());
			
			isPosRight = true;
		}
		else if(yRotation == 90){
			rotat = RotationEnum.W;
			print (transform.rotation.eulerAngles.y + " ROTATW " + rotat.ToString());
		}
		
		
		itemBusy = false;
		
		current3DRotation = buildingReference.Rotation;
	}
	
	/// <summary>
	/// Validates the footprint after a forward turn, then commits or rejects it, and advances
	/// current3DRotation in both cases.
	/// </summary>
	void RotationDone(){
		
		EffectManagerEditor.instance.PlayEffect(EffectEnum.BuildingDrop, transform.position);
		
		int yRotation = Mathf.RoundToInt(transform.rotation.eulerAngles.y);
		
		// MUST CHECK COLLISIONS BEFORE POSITION 
		
		isPosRight = true;
		
		// At yaw 0 or 180 the scan spans size.x columns by size.y rows; at 90 or 270 the axes
		// swap. Loops step 2 micro units and compare units at im/2, jm/2, so size (2, 1) at micro
		// (10, 4) checks micro (10, 4) and (12, 4), which are squares (5, 2) and (6, 2).
		if(yRotation == 0 || yRotation == 180){
		
			print (transform.rotation.eulerAngles.y + " ROTATN " + rotat.ToString() + "  " + buildingReference.Width + " x " + buildingReference.Height);
			
			for(int im = buildingReference.Position.Micro_x; im < buildingReference.Position.Micro_x+(size.x*2); im+=2){
				for(int jm = buildingReference.Position.Micro_y; jm < buildingReference.Position.Micro_y+(size.y*2); jm+=2){
					
					print ("QUERY BUILDING ON " + im + "   " + jm);
					
					// A square fails if it is off-map or holds another building, or if any unit's
					// square (or rear square, for units longer than one) lies on it. A failure
					// breaks out of every loop with isPosRight false.
					if(CheckBuildingRotation(im, jm)){
						
						isPosRight = true;
						
						foreach(Unit u in ScenarioCreator.instance.editorScenario.GameState.Units){
							
							print ("QUERY ON MS " + im + " " + jm + " IS " + 
									ScenarioCreator.instance.editorScenario.GameState.GetMapSquareAt(MapPoint.FromMicro((int)worldPos.x+im, (int)worldPos.y+jm)));

							if(u.Square != null && 
							   u.Square.Position.X == im/2 && 
							   u.Square.Position.Y == jm/2){
								isPosRight = false;
								break;
							}
							else if(u.Length > 1){
								
								if(u.Rear != null && 
							   					u.Rear.Position.X == im/2 && 
							  					 u.Rear.Position.Y == jm/2){
									isPosRight = false;
									break;
								}
								else{
									isPosRight = true;
								}
								
							}
							else{
								isPosRight = true;
							}
							
							
						}
					}
					else{
						isPosRight = false;
						break;
					}
					
					if(!isPosRight){
						break;
					}
				}
				if(!isPosRight){
					break;
				}
			}
			
		}
		else if(yRotation == 90 || yRotation == 270){
			
			print (transform.rotation.eulerAngles.y + " ROTATN " + rotat.ToString() + "  " + buildingReference.Width + " x " + buildingReference.Height);
			
			// Same scan as above with the footprint axes swapped.
			for(int im = buildingReference.Position.Micro_x; im < buildingReference.Position.Micro_x+(size.y*2); im+=2){
				for(int jm = buildingReference.Position.Micro_y; jm < buildingReference.Position.Micro_y+(size.x*2); jm+=2){
					
					print ("QUERY BUILDING ON " + im + "   " + jm);
					
					if(CheckBuildingRotation(im, jm)){
						
						isPosRight = true;
						
						foreach(Unit u in ScenarioCreator.instance.editorScenario.GameState.Units){
							
							print ("QUERY ON MS " + im + " " + jm + " IS " + 
									ScenarioCreator.instance.editorScenario.GameState.GetMapSquareAt(MapPoint.FromMicro((int)worldPos.x+im, (int)worldPos.y+jm)));

							if(u.Square != null && 
							   u.Square.Position.X == im/2 && 
							   u.Square.Position.Y == jm/2){
								isPosRight = false;
								break;
							}
							else if(u.Length > 1){
								
								if(u.Rear != null && 
							   					u.Rear.Position.X == im/2 && 
							  					 u.Rear.Position.Y == jm/2){
									isPosRight = false;
									break;
								}
								else{
									isPosRight = true;
								}
								
							}
						}
					}
					else{
						isPosRight = false;
						break;
					}
					
					if(!isPosRight){
						break;
					}
				}
				if(!isPosRight){
					break;
				}
			}
		}
		
		
		// On success the model takes rotation (current3DRotation + 1) mod 4, so 3 becomes 0, and
		// that value becomes the new fallback. On failure buildingReference.Rotation keeps its old
		// value and only the red tint records the rejection.
		if(isPosRight){
			print ("THE POSITION IS RIGHT!!!!!!!!!!&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&");
			
			
			gameObject.renderer.material.color = new Color(0,1,0);
			
			buildingReference.Rotation = (current3DRotation+1)%4;
			
			lastRightRot = buildingReference.Rotation;
			
			ScenarioCreator.instance.editorScenario.GameState.CacheMap();
			
			wasRotWrong = false;
			
		}
		else{
			
			print ("WRONG POOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOS");
			
			gameObject.renderer.material.color = new Color(1,0,0);
			
			wasRotWrong = true;
		}
		
		// Advanced on both outcomes because it tracks the 3D pose, not the accepted rotation; a
		// rejected turn is undone later through OnReverseRotate.
		current3DRotation++;
		if(current3DRotation == 4){
			current3DRotation = 0;
		}
		
		itemBusy = false;
	
	
	
		// Runs a CheckEndRotation that was requested mid-animation; itemBusy is now false, so its
		// reverse turn can start.
		if(recheck){
			ReCheckEndRotation();
		}
		
		print ("UPDATE ROTATION   " + buildingReference.Width + " x " + buildingReference.Height);
	}
	
	/// <summary>
	/// True when the entity at the micro point is an empty square, a square holding this building,
	/// or this building itself. A missing entity, a square of another building or any other entity
	/// type gives false.
	/// </summary>
	public bool CheckBuildingRotation(int xPos, int yPos){
		
		MapEntity entity = ScenarioCreator.instance.editorScenario.GameState.Map.GetMapEntityAt(MapPoint.FromMicro(xPos, yPos));
		
		bool result = false;
		
		if(entity != null){
			
			MapSquare mapSquare = null;
			MapBuilding mapBuilding = null;
			
			// Dispatches on XmlTag rather than on the runtime type before casting.
			if(entity.XmlTag == "MAPSQUARE"){
				mapSquare = (MapSquare)entity;
			}
			else if(entity.XmlTag == "MAPBUILDING"){
				mapBuilding = (MapBuilding)entity;
			}
			
			if(mapSquare != null){
				if((mapSquare.Building == null || mapSquare.Building == buildingReference)){
					result = true;
				}
			}
			if(mapBuilding != null){
				if(mapBuilding == buildingReference){
					result = true;
				}
			}
			
		}
		
		return result;
	}
	
	public void SetWorldPos(Vector2 wp){
		worldPos = wp;
		print ("BUILDING SET WORLD POS " + worldPos);
	}
	
	public override void SetName(string n){
		print ("IN SESEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEET NAME " + n);
		itemName = n;
		base.itemName = n;
	}
	public override void SetSize(Vector2 s)
	{		
	}
	
	
	
	/// <summary>
	/// Values outside 0 to 3 leave rotat unchanged.
	/// </summary>
	public void SetRotation(int r){
		
		if(r == 0){
			rotat = RotationEnum.N;
		}
		else if(r == 1){
			rotat = RotationEnum.E;
		}
		else if(r == 2){
			rotat = RotationEnum.S;
		}
		else if(r == 3){
			rotat = RotationEnum.W;
		}
		
	}
	
	/// <summary>
	/// Settles the turn result. On a valid footprint it lowers the selection lift, untints the
	/// model and makes the current rotation the fallback. Otherwise it restores lastRightRot on the
	/// model, recaches the map and plays the reverse turn. While an animation runs, the decision
	/// waits for RotationDone through recheck.
	/// </summary>
	public void CheckEndRotation(){
		
		print ("IN CHECK ROTATION");
		
		if(!itemBusy){
			
			if(isPosRight){
				
				gameObject.renderer.material.color = new Color(1,1,1);
			
				iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(0,-0.1f,0), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "UpLiftDone", "time", 0.1f));
			
				EffectManagerEditor.instance.PlayEffect(EffectEnum.BuildingDrop, transform.position);
				
				print ("IN END ROTATION = CREATE BUILDING " + worldPos);
			
			
				print ("FINAL BUILD ROTAT IS " + buildingReference.Rotation);
				
				lastRightRot = buildingReference.Rotation;
				
				current3DRotation = buildingReference.Rotation;
				
			}
			else{
				
				
				gameObject.renderer.material.color = new Color(1,0,0);
			
				print ("IN END ROTATION = CREATE BUILDING");
				
				
				
				buildingReference.Rotation = lastRightRot;
				ScenarioCreator.instance.editorScenario.GameState.CacheMap();
				
				
				
				print ("FINAL BUILD ROTAT IS " + buildingReference.Rotation);
				
				
				OnReverseRotate();
				
			}
		}
		else{
			
			recheck = true;
			
		}
	}
	
	/// <summary>
	/// Deferred CheckEndRotation run from RotationDone; it skips the busy test and always clears
	/// recheck.
	/// </summary>
	public void ReCheckEndRotation(){
		
		
		
		print ("IN RE-CHECK ROTATION");
		
		if(isPosRight){
			
			gameObject.renderer.material.color = new Color(1,1,1);
			
			iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(0,-0.1f,0), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "UpLiftDone", "time", 0.1f));
			
			
			EffectManagerEditor.instance.PlayEffect(EffectEnum.BuildingDrop, transform.position);
			
			lastRightRot = buildingReference.Rotation;
			
			current3DRotation = buildingReference.Rotation;
			
		}
		else{
			
			gameObject.renderer.material.color = new Color(1,0,0);
			
			
			
			buildingReference.Rotation = lastRightRot;
			ScenarioCreator.instance.editorScenario.GameState.CacheMap();
			
			
			
			print ("FINAL BUILD ROTAT IS " + buildingReference.Rotation);
			
			
			OnReverseRotate();
				
			
		}
		
		recheck = false;
		
		
	}
	
	
	/// <summary>
	/// Finds every unit whose square's building sits at this building's position. It clears that
	/// unit's square and calls OnDelete on each PositionableUnit in the units container bound to
	/// the unit. Matching is by position, not by reference, and units without a square are skipped.
	/// </summary>
	public void CheckUnitPosition(){
		
		
		List<Unit> units = ScenarioCreator.instance.editorScenario.GameState.Units;
		
		
		foreach(Unit u in units){
			
			print ("CHECK UNIT " + u.Src);
			
			if(u.Square != null){
				
				if(u.Square.Building != null){
					print ("CHECK unit SQUARE " + u.Square.Position.ToString());
					print ("CHECK unit BUILD X" + u.Square.Building.Position.X);
					print ("CHECK unit BUILD Y" + u.Square.Building.Position.Y);
					
					print ("CHECK  BUILD X" + buildingReference.Position.X);
					print ("CHECK  BUILD Y" + buildingReference.Position.Y);

					
					if(u.Square.Building.Position.X == buildingReference.Position.X &&
					   u.Square.Building.Position.Y == buildingReference.Position.Y){
						print ("UNIT BUILDING IS SAME OF REFERENCE");
						
						
						u.Square = null;
						
						foreach(Transform t in Map3dManager.instance.unitsContainer){
							
							PositionableUnit p = t.GetComponent<PositionableUnit>();
							
							if(u == p.unitReference){
								p.OnDelete();
							}
							
						}
						
					}
				}
				else{
					print ("SUQRE BUILD IS NULL");
				}
			}
		}
		
	}
	
}
