using UnityEngine;

/// <summary>
/// One of the sprite managers on the tokens object; the tokens manager finds each by its TYPE.
/// </summary>
public class cSceneSpriteManager : MonoBehaviour {
	public eSpriteManagerTypes TYPE;
}
