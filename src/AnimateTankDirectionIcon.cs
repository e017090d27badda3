/*
 * Slides a direction icon from its local rest position myPos toward a target. Setup starts the
 * motion, and each frame eases the world position a small fraction toward the target. Every second
 * the icon snaps back to myPos, so the slide repeats until the object is disabled.
 */
using UnityEngine;

public class AnimateTankDirectionIcon : MonoBehaviour
{
    private bool Animate;

    private float time;

    private Vector3 targetPos;

    public Vector3 myPos;

    public AnimateTankDirectionIcon()
    {
        this.targetPos = Vector3.zero;
        this.myPos = Vector3.zero;
    }

    private void Awake()
    {
    }

    public void Init()
    {
    }

    public void Setup(Vector3 target)
    {
        base.transform.localPosition = this.myPos;
        float y = this.myPos.y;
        this.targetPos = target;
        // The target takes myPos's y, so the icon moves only horizontally. myPos is local, but
        // targetPos is compared against the world position.
        this.targetPos.y = y;
        this.Animate = true;
        this.time = 0f;
    }

    private void Update()
    {
        if (this.Animate)
        {
            Vector3 position = base.transform.position;
            Vector3 b = Vector3.Lerp(position, this.targetPos, 0.1f);
            // The two lerps compound: each step is 10% of the remaining distance scaled by
            // deltaTime. At 60 fps that is about 0.1 × 0.016 ≈ 0.16% per frame, so the icon creeps
            // slowly toward the target.
            Vector3 position2 = Vector3.Lerp(position, b, Time.deltaTime);
            base.transform.position = position2;
            this.time += Time.deltaTime;
            if (this.time > 1f)
            {
                base.transform.localPosition = this.myPos;
                this.time = 0f;
            }
        }
    }

    private void OnDisable()
    {
        // Disabling stops the loop; it resumes only after another Setup call.
        this.Animate = false;
    }
}
