/*
 * Fades a UI graphic from `StartColor` to `EndColor` along `AnimationCurve` over `animationTime`
 * seconds, starting on every enable. Once finished, it disables itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGraphicColorAnimation : MonoBehaviour {

    public Graphic target;
    public Color StartColor;
    public Color EndColor;
    public AnimationCurve AnimationCurve;
    public float animationTime;
    private float progress;
    private float startStamp;

    public void OnEnable()
    {
        if (target == null) {
            // Without an assigned target, it falls back to the `Graphic` on the same object.
            this.target = this.GetComponent<Graphic>();
        }
        startStamp = Time.time;
    }

    public void Update() 
    {
        // Progress is the share of time elapsed. For example, 1 s into a 2 s animation gives 0.5.
        progress = (Time.time - startStamp) / animationTime;
        float step = AnimationCurve.Evaluate(progress);
        target.color = Color.Lerp (StartColor, EndColor, step);

        // Stops updating once past 1, leaving the final curve colour. Enabling it again restarts
        // from `OnEnable`.
        if (progress > 1) {
            this.enabled = false;
        }
    }

}
