/*
 * Places and spins a map highlight marker. Setup puts it over a map square, and SetupGrenade puts
 * it over a map point for an area shot. Each uses the map manager's infantry world position for
 * the (Micro_y, Micro_x) pair plus a height offset, caches that spot and activates the object.
 * Hide drops the marker 100 units below the cached spot and Show returns it. Each enable resets
 * its tilt to 90 degrees about x, and each physics step turns it about local z while AllowRotation
 * is set.
 */
using UnityEngine;

public class AnimateRotateObject : MonoBehaviour
{
    public eHighlightObjectType hot;

    public MapSquare ms;

    public MapPoint mp;

    public AreaShootingAction areashoot;

    private eFireType fireType;

    public string coords;

    private Vector3 origPos;

    private float rotationsPerMinute;

    public bool AllowRotation;

    public AnimateRotateObject()
    {
        this.coords = "(null)";
        this.origPos = Vector3.zero;
        this.rotationsPerMinute = 3f;
        this.AllowRotation = true;
    }

    public void Setup(MapSquare _ms, GAME_WORLD game_world, float yOffset)
    {
        this.fireType = eFireType.Normal;
        this.ms = _ms;
        // coords is a two-digit "x y" label; for example, square (3,12) gives "03 12".
        this.coords = this.ms.Position.Micro_x.ToString("00") + " " + this.ms.Position.Micro_y.ToString("00");
        // Note the argument order: y is passed before x.
        this.origPos = game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(this.ms.Position.Micro_y, this.ms.Position.Micro_x, UnitType.INFANTRY);
        this.origPos.y += yOffset;
        base.transform.position = this.origPos;
        if (this.hot == eHighlightObjectType.SimplePositional)
        {
            this.AllowRotation = true;
        }
        else if (this.hot == eHighlightObjectType.SimplePositional)
        {
            this.AllowRotation = false;
        }
        base.gameObject.SetActive(true);
        // A square highlight carries no area shot, so any earlier area shot reference is cleared.
        this.areashoot = null;
    }

    public void SetupGrenade(MapPoint _mp, GAME_WORLD game_world, float yOffset, AreaShootingAction asa)
    {
        this.fireType = eFireType.Blast;
        this.mp = _mp;
        this.areashoot = asa;
        this.coords = this.mp.Micro_x.ToString("00") + " " + this.mp.Micro_y.ToString("00");
        this.origPos = game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(this.mp.Micro_y, this.mp.Micro_x, UnitType.INFANTRY);
        this.origPos.y += yOffset;
        // Grenade markers are shifted one AreaWidth along +x and -z from the point's position.
        // This step reads the map manager through Settings.GAMEWORLD rather than through the
        // game_world argument.
        this.origPos.x += Settings.GAMEWORLD.GAME_Scenario.MapManager.AreaWidth;
        this.origPos.z -= Settings.GAMEWORLD.GAME_Scenario.MapManager.AreaWidth;
        base.transform.position = this.origPos;
        if (this.hot == eHighlightObjectType.SimplePositional)
        {
            this.AllowRotation = true;
        }
        else if (this.hot == eHighlightObjectType.SimplePositional)
        {
            this.AllowRotation = false;
        }
        base.gameObject.SetActive(true);
    }

    public void Punch()
    {
    }

    private void ResetRotation()
    {
        base.transform.rotation = Quaternion.Euler(new Vector3(90f, 0f, 0f));
    }

    public void Hide()
    {
        // Hide works on a copy, so origPos stays intact for Show.
        Vector3 origPos = this.origPos;
        origPos.y -= 100f;
        base.transform.position = origPos;
    }

    public void Show()
    {
        base.transform.position = this.origPos;
    }

    private void OnEnable()
    {
        this.ResetRotation();
    }

    private void FixedUpdate()
    {
        if (this.AllowRotation)
        {
            // At 3 rotations per minute this is -18 degrees per second, since 6 degrees per second
            // is one turn per minute.
            base.transform.Rotate(0f, 0f, -6f * this.rotationsPerMinute * Time.deltaTime);
        }
    }
}
