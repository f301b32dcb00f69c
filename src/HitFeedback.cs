/*
 * Plays a one-shot squash and stretch on enable. Each frame the curves' deviation from 1 is
 * scaled, so a curve value of 1.2 with ScaleMultiplier 0.5 gives 1.1. This runs until progress
 * reaches 1, when the component disables itself.
 */
using UnityEngine;

public class HitFeedback : MonoBehaviour
{
    public AnimationCurve XScale;
    public AnimationCurve YScale;
    private float progress;

    public float SpeedMultiplier = 1;
    public float ScaleMultiplier = 1;

    void OnEnable()
    {
        progress = 0;
    }

    void Update()
    {
        transform.localScale = new Vector3
            ((XScale.Evaluate(progress) - 1) * ScaleMultiplier + 1
            ,(YScale.Evaluate(progress) - 1) * ScaleMultiplier + 1
            ,1);

        progress += SpeedMultiplier * Time.deltaTime;
        if (progress >= 1)
            enabled = false;
    }
}
