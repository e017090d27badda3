/*
 * Pulses the object's scale around a fixed base of (5,5,1). Each physics step advances a 0–1
 * progress by deltaTime over TIME and scales by a multiplier lerped from startValue to endValue.
 * When a pass ends, the two values swap so the next pass runs back. Hide and Show do nothing.
 */
using UnityEngine;

public class AnimateBlast : MonoBehaviour
{
    private float amount;
    public float startValue;
    public float endValue;
    public float TIME;
    private bool animate;
    private Vector3 baseScale;

    public AnimateBlast()
    {
        this.startValue = 1.25f;
        this.endValue = 0.75f;
        this.TIME = 0.8f;
        this.animate = true;
        this.baseScale = new Vector3(5f, 5f, 1f);
    }

    public void Hide()
    {
    }

    public void Show()
    {
    }



    private void FixedUpdate()
    {
        this.amount += Time.deltaTime / this.TIME;
        if (this.amount < 1f && this.animate)
        {
            if (this.amount > 0.5f)
            {
                this.amount = this.amount;
            }
            // For example, at progress 0.5 with the defaults the multiplier is 1.25 + (0.75 -
            // 1.25) * 0.5 = 1.0, which gives scale (5,5,1).
            base.gameObject.transform.localScale = this.baseScale * (this.startValue + (this.endValue - this.startValue) * this.amount);
        }
        else
        {
            // Resetting progress and swapping the ends makes passes alternate: 1.25→0.75, then
            // 0.75→1.25, and so on.
            this.amount = 0f;
            float oldEndValue = this.endValue;
            this.endValue = this.startValue;
            this.startValue = oldEndValue;
        }
    }
}
