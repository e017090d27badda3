/*
 * Spins a marker about the vertical axis. Hide drops it 100 units below its stored position and
 * pauses the spin until Show puts it back.
 */
using UnityEngine;

public class AnimateSimpleRotate : MonoBehaviour
{
    public eHighlightObjectType hot;

    public MapSquare ms;

    public string coords;

    private Vector3 origPos;

    private float rotationsPerMinute;

    private bool AllowRotation;

    public AnimateSimpleRotate()
    {
        this.coords = "(null)";
        this.origPos = Vector3.zero;
        this.rotationsPerMinute = 3f;
        this.AllowRotation = true;
    }

    public void Hide()
    {
        Vector3 origPos = this.origPos;
        origPos.y -= 100f;
        base.transform.position = origPos;
        this.AllowRotation = false;
    }

    public void Show()
    {
        base.transform.position = this.origPos;
        this.AllowRotation = true;
    }

    private void FixedUpdate()
    {
        if (this.AllowRotation)
        {
            // At the default 3 this turns -60 degrees per second, a full turn every 6 seconds.
            base.transform.Rotate(0f, -20f * this.rotationsPerMinute * Time.deltaTime, 0f);
        }
    }
}
