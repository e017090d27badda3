/*
 * Fills the option areas of one recruitment tile. SetOption turns on the area at an index, gives
 * it the option's sprite from the German or US counter atlas by side, links it back here and
 * highlights it if selected. Area clicks are passed on to the owning panel handler.
 */
using UnityEngine;
/// <summary>
///Creation class for tiles with options INSIDE. Also creates options
/// </summary>
public class SelectOptionInTileHandler : MonoBehaviour {
	
	public UISprite tileSpriteName;
	public OptionSelectableArea[] optionAreas;
	public GameObject glowWindow;
	public SelectOptionPanelHandler father;
	public RecruitmentTile recTileReference;
	public float scaleFactor = 0.5f;
	
	/// <summary>
	/// areaID indexes optionAreas directly, so it must be below that array's length.
	/// </summary>
	public void SetOption(int areaID, RecruitmentOption opt, bool isSelected)
	{
		
		print ("ID IS "+areaID+" OPT SI"+opt.Src);
		optionAreas[areaID].gameObject.SetActive(true);
		
		optionAreas[areaID].optionSprite.spriteName = opt.Src;
		if(opt.PlayerSide == PlayerSide.GERMAN)
		{
			optionAreas[areaID].optionSprite.atlas = MenuManager.instance.GetAtlas(AtlasEnum.CounterGER);
			
		}
		else
		{
			optionAreas[areaID].optionSprite.atlas = MenuManager.instance.GetAtlas(AtlasEnum.CounterUSA);
		}
		
		
		optionAreas[areaID].optionReference = opt;
		optionAreas[areaID].father = this;
		if(isSelected)
		{
			optionAreas[areaID].HighlightArea();
		}
	}
	public void OnOptionSelected(OptionSelectableArea selected)
	{
		father.OnOptionSelected(selected);
	}
}
