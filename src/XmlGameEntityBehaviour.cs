using UnityEngine;

/// <summary>
/// Ties a UI widget to the game entity (unit, recruitment tile, slot or option) it shows, so a
/// click on the widget can find it.
/// </summary>
public class XmlGameEntityBehaviour : MonoBehaviour
{
	public XmlGameEntity XmlGameEntity;
}
