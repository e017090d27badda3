using UnityEngine;

/// <summary>
/// On an order token of the orders window: its number (-1 for a bluff token), its sprites and the
/// unit it has been given to.
/// </summary>
public class scriptButtonOrderType : MonoBehaviour
{
	public int iOrderNumber;
	public UISprite spriteNumber;
	public UISprite spriteOrderMain;
	public UISprite textureUnit;
	public cGameUnit unit;
}
