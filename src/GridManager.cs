using UnityEngine;

/// <summary>
/// One map tile of the editor's 3D map. Tiles are one world unit wide and laid out one unit
/// apart, x to the right and negative z downward; each holds 7 x 7 squares, that is 14 x 14 micro
/// squares. offset is the tile's top-left square in the map (a multiple of 7), as set by
/// Map3dManager when it builds the layout. toRender is the textured quad whose y angle shows the
/// tile's rotation (0 to 3 quarter turns).
/// </summary>
public class GridManager : MonoBehaviour {

	const int microPerTile = 14;

	public Renderer toRender;

	private Vector2 offset;
	private int rotation;

	public void SetOffset(Vector2 o)
	{
		offset = o;
	}

	public void SetRotationValue(int r)
	{
		rotation = r;
	}

	/// <summary>
	/// Turns a point given in this tile's local space (a ray hit) into map micro coordinates.
	/// For example, on the tile at offset (7, 0) a hit 0.1 right of the tile's left edge and
	/// 0.5 below its top edge gives (15, 7).
	/// </summary>
	public Vector2 CalculateWorldCoordinates_Micro(Vector3 localPoint)
	{
		Vector3 d = transform.TransformPoint(localPoint) - transform.position;
		int x = Mathf.Clamp((int)System.Math.Floor((d.x + 0.5f) * microPerTile), 0, microPerTile - 1);
		int y = Mathf.Clamp((int)System.Math.Floor((0.5f - d.z) * microPerTile), 0, microPerTile - 1);
		return new Vector2(offset.x * 2 + x, offset.y * 2 + y);
	}

	/// <summary>
	/// The scenario's map tile this tile shows.
	/// </summary>
	public MapTile GetMapTile()
	{
		return ScenarioCreator.instance.GetTileAtPoint((int)offset.x, (int)offset.y);
	}

	/// <summary>
	/// Turns the tile a quarter turn and records the new rotation in the scenario's map.
	/// </summary>
	public void SetRotation(Vector3 hitPos)
	{
		rotation = (rotation + 1) % 4;
		toRender.transform.rotation = Quaternion.Euler(90, 90f * rotation, toRender.transform.rotation.eulerAngles.z);

		MapTile tile = GetMapTile();
		int index = System.Array.IndexOf(ScenarioCreator.instance.mapTiles, tile);
		if (index >= 0)
		{
			ScenarioCreator.instance.ChangeMap(index, offset, tile.Src, rotation);
		}
		EffectManagerEditor.instance.PlayEffect(EffectEnum.MapDrop, transform.position);
	}

	/// <summary>
	/// Puts the map tile named src in this tile's place in the scenario's map, in the same rotation.
	/// </summary>
	public void ChangeTile(string src)
	{
		int index = System.Array.IndexOf(ScenarioCreator.instance.mapTiles, GetMapTile());
		if (index < 0)
			return;
		ScenarioCreator.instance.ChangeMap(index, offset, src, rotation);
		Map3dManager.instance.SetMapTiles(ScenarioCreator.instance.mapTiles);
		EffectManagerEditor.instance.PlayEffect(EffectEnum.MapDrop, transform.position);
	}

	public void HighLight(bool b)
	{
		if (b)
			toRender.material.color = new Color(0.5f, 0.9f, 0.35f);
		else
			toRender.material.color = new Color(1f, 1f, 1f);
	}
}
