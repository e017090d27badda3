using UnityEngine;

public class PositionableObject : PositionableItem {
	
	/// <summary>
	/// Hides the base class field; SetName writes both.
	/// </summary>
	[System.NonSerialized]
	public string itemName;
	public RotationEnum rotat;
	
	public bool itemBusy;
	
	[System.NonSerialized]
	public Vector2 worldPos;
	public Item itemReference;
	private bool wasRotWrong = false;
	
	/// <summary>
	/// Copy of rotat taken each time a turn completes; rotation does not change rotat itself.
	/// </summary>
	private RotationEnum lastRightRot;
	private bool recheck = false;
	
	private SelectableUnit itemGUIReference;
	private bool isPosRight = true;
	
	void Start(){
	}
	
	public override void OnSelected(){
		
		renderer.material.color = new Color(0.5f,0.9f,0.35f);
		
		iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(0,0.1f,0), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "UpLiftDone", "time", 0.1f));
	}
	
	public override void OnDelete(){
		
		EffectManagerEditor.instance.PlayEffect(EffectEnum.BuildingDelete, transform.position);
		
		
		itemBusy = true;
		
		
		// Only the item or box placement state that is currently active is reset; in any other
		// state these lists are left alone.
		if(GameState_Manager.instance.CurrentState == GameState_Manager.instance.S_GameStatePositionItem){
			GameState_Manager.instance.S_GameStatePositionItem.currentItem = null;
			UseItemHandler.instance.itemList.Clear();
		}
		else if(GameState_Manager.instance.CurrentState == GameState_Manager.instance.S_GameStatePositionBox){
			GameState_Manager.instance.S_GameStatePositionBox.currentItem = null;
			UseBoxItemHandler.instance.itemList.Clear();
			UseBoxItemHandler.instance.ClearItemListGUI();
		}
		
		
		itemReference.Square = null;
		itemReference.Detach(false);
		
		Destroy (this.gameObject);
	}
	
	public void OnDestroy(){
		Destroy (this.gameObject);
	}
	
	public override void OnDrag(){
	}
	
	public override void OnDrop(){
		
		
		print ("IN DROP ITEM!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
		
		renderer.material.color = new Color(1,1,1);
	}
	
	public override void OnRotate(){
			
		print ("IN ROTATE OBJECT");
		
		if(!itemBusy){
			itemBusy = true;
			
			iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(0,0.1f,0), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "RotationItem", "time", 0.1f));
		}
		
	}
	
	
	/// <summary>
	/// Reverses OnSelected: untints the model and lowers it by the same 0.1.
	/// </summary>
	public void OnUnselectItem(){
		renderer.material.color = new Color(1,1,1);
		iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(0,-0.1f,0), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "DropDone", "time", 0.1f));
		
		EffectManagerEditor.instance.PlayEffect(EffectEnum.BuildingDrop, transform.position);
	}
	
	/// <summary>
	/// Adds 90 degrees of yaw over 0.3 seconds, then DropDownItem lowers the 0.1 lift from
	/// OnRotate.
	/// </summary>
	void RotationItem(){
		iTween.RotateTo(gameObject, iTween.Hash("rotation",transform.rotation.eulerAngles+new Vector3(0,90,0), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "DropDownItem", "time", 0.3f));
		
	}
	
	void DropDownItem(){
		iTween.MoveTo(gameObject, iTween.Hash("position", transform.position+new Vector3(0,-0.1f,0), "oncompletetarget", gameObject, "easetype", "linear", "oncomplete", "RotationDone", "time", 0.1f));
	}
	
	
	
	void RotationDone(){
		
		EffectManagerEditor.instance.PlayEffect(EffectEnum.BuildingDrop, transform.position);
		
		int yRotation = Mathf.RoundToInt(transform.rotation.eulerAngles.y);
		
		isPosRight = true;
		
		if(isPosRight){
			
			print ("THE POSITION IS RIGHT!!!!!!!!!!&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&");
			
			gameObject.renderer.material.color = new Color(0,1,0);
			
			lastRightRot = rotat;
			
			wasRotWrong = false;
			
		}
		else{
			
			print ("WRONG POOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOS");
			
			gameObject.renderer.material.color = new Color(1,0,0);
			
			wasRotWrong = true;
		}
		
		
		itemBusy = false;
	
	}
	
	public void SetWorldPos(Vector2 wp){
		worldPos = wp;
		print ("BUILDING SET WORLD POS " + worldPos);
	}
	
	public override void SetName(string n)
	{
		itemName = n;
		base.itemName = n;
	}
	
	public override void SetSize(Vector2 s)
	{
	}
	
	public void SetItemReference(Item itRef){
		itemReference = itRef;
	}
	
	public void SetUnitGUIReference(SelectableUnit unGUIRef){
		itemGUIReference = unGUIRef;
	}
}
