/*
 * Plays a one-shot scale pop. While enabled, Update sets a uniform scale from the curve over
 * animationTime seconds and then disables itself. Play restarts it by re-enabling, which runs
 * OnEnable to reset the start time.
 */
using UnityEngine;

public class ScaleAnimation : MonoBehaviour
{
    public AnimationCurve AnimationCurve;
    public float animationTime;
    private float progress;

    private float startStamp;
    private Transform myTransform;

    public void OnEnable()
    {
        startStamp = Time.time;
        myTransform = transform;

        // Draw this sucker on top
        transform.SetAsLastSibling();
    }

    public void Update()
    {
        progress = (Time.time - startStamp) / animationTime;

        var value = AnimationCurve.Evaluate(progress);

        myTransform.localScale = new Vector3(value, value, value);

        if (progress > 1)
        {
            enabled = false;
        }
    }

    internal void Play()
    {
        // Ignored while the animation is running, so a second Play partway through does not
        // restart it.
        if (enabled)
        {
            return;
        }

        var value = AnimationCurve.Evaluate(0);

        transform.localScale = new Vector3(value, value, value);

        enabled = true;
    }
}
