/*
 * Plays a scripted intro animation, frame by frame, once `Play` sets `isUpdating`. Phase 0 eases
 * the camera, capsule and thrusters over three seconds. Phase 1 waits until `loaded` is true.
 * Phase 2 fades into clouds, shrinks and then hides the capsule, and calls `EndIntro`. Every frame
 * also adds a small bobbing offset to the camera and three capsules. `Play` must run first because
 * it records the start time and colours, and `StartPhase0` captures the start transforms that
 * phase 0 interpolates from.
 */
using UnityEngine;
using UnityEngine.UI;

public class IntroVideo : MonoBehaviour
{
    public GameObject IntroCanvas;
    public Text IntroText;

    #region Exosuit Graphics
    public GameObject Thruster1;
    public GameObject Thruster2;
    public GameObject Thruster3;
    public ParticleSystem CapsuleEngine1;
    public ParticleSystem CapsuleEngine2;

    public Transform Camera, Capsule1, Capsule2, Capsule3;
    /// <summary>
    /// Each offset holds what was added last frame, so it can be subtracted before the new one is
    /// added and the bobbing never accumulates into drift.
    /// </summary>
    private Vector3 CameraOffset;
    private Vector3 Capsule1Offset;
    private Vector3 Capsule2Offset;
    private Vector3 Capsule3Offset;
    public ParticleSystem Clouds;
    public GameObject Background;
    public Camera Cam;
    /// <summary>
    /// 0 is the opening move, 1 is waiting for `loaded`, and 2 is the cloud transition.
    /// </summary>
    private int phase = 0;
    private float cloudStartTime = 0;
    public Color CloudColor;
    private Color OriginalBackgroundColor;
    private Quaternion CapsuleOriginalRotation;
    public GameObject props;
    #endregion

    #region Sound Effects
    public AudioClipGroup FlyingSound;
    public AudioClipGroup DoorsSound;
    public AudioClipGroup LandSound;
    public AudioClipGroup SignatureSound;
    public AudioClipGroup EnginesSound;
    #endregion

    private bool landed;


    void Update()
    {
        // Stays idle until `Play` and again after `EndIntro` clears the flag.
        if( !isUpdating )
        {
            return;
        }

        if( phase == 0 )
        {
            // The camera starts rolled -46° and offset by (2.5, -3, 0), then returns to its
            // captured pose during the first 0.5 s.
            Camera.rotation = Quaternion.Slerp(CameraStartRotation * Quaternion.Euler(0, 0, -46), CameraStartRotation, GetLerpFactor(0, 0.5f, Time.time - StartTime));
            Camera.position = Vector3.Slerp(CameraStartPosition + new Vector3(2.5f, -3, 0), CameraStartPosition, GetLerpFactor(0, 0.5f, Time.time - StartTime));
            Capsule1.rotation = Quaternion.Slerp(CapsuleStartRotation, CapsuleStartRotation * Quaternion.Euler(0, 0, -20), GetLerpFactor(0, 1.5f, Time.time - StartTime));
            // The thrusters move only between 1.8 s and 2.4 s of elapsed time; at 2.1 s the factor
            // is 0.5.
            float lerp2 = GetLerpFactor(1.8f, 2.4f, Time.time - StartTime);
            Thruster1.transform.localPosition = Vector3.Slerp(Thruster1StartPosition, Thruster1StartPosition + new Vector3(-6, 1, 0), lerp2);
            Thruster2.transform.localPosition = Vector3.Slerp(Thruster2StartPosition, Thruster2StartPosition + new Vector3(-4, -1, 0), lerp2);
            Thruster3.transform.localPosition = Vector3.Slerp(Thruster3StartPosition, Thruster3StartPosition + new Vector3(-4, 0, 0), lerp2);
            Thruster1.transform.localRotation = Quaternion.Slerp(Thruster1StartRotation, Thruster1StartRotation * Quaternion.Euler(0, 0, 40), lerp2);
            Thruster2.transform.localRotation = Quaternion.Slerp(Thruster2StartRotation, Thruster2StartRotation * Quaternion.Euler(0, 0, -20), lerp2);
            Thruster3.transform.localRotation = Quaternion.Slerp(Thruster3StartRotation, Thruster3StartRotation * Quaternion.Euler(0, 0, -30), lerp2);

            // `phase0Step` makes the doors sound fire once at 1.8 s instead of on every later
            // frame.
            if( Time.time > StartTime + 0.3 && phase0Step == 0)
            {
                phase0Step = 1;
            }

            if( phase0Step == 1 && Time.time > StartTime + 1.8)
            {
                DoorsSound.Play(transform);
                phase0Step = 2;
            }

            // After 3 s, `StartPhase1` advances `phase` from 0 to 1.
            if( Time.time > StartTime + 3f)
            {
                StartPhase1();
            }
        }
        else if( phase == 1)
        {
            // If `Play(false)` was called, the intro holds here until `Loaded()` sets the flag.
            if( loaded )
            {
                phase = 2;
                cloudStartTime = Time.time;
                Clouds?.gameObject.SetActive(true);
                // Captured once so phase 2 can interpolate the rotation from where phase 0 left
                // it.
                CapsuleOriginalRotation = Capsule1.rotation;
                landed = false;
            }
        }
        else if( phase == 2 )
        {
            // `lerp` runs from 0 to 2 over twice `cloudDuration` (4 s). The scale `(2 - lerp) *
            // 0.5` gives 1 at lerp 0, 0.5 at lerp 1 and 0 at lerp 2.
            float lerp = (Time.time - cloudStartTime) / cloudDuration;
            Capsule1.transform.localScale = Vector3.one * (2 - lerp) * 0.5f;
            
            // The colour fade and rotation cover only the first `cloudDuration`. After that the
            // engines are stopped on every remaining frame.
            if( lerp < 1 )
            {
                Cam.backgroundColor = Color.Lerp(OriginalBackgroundColor, CloudColor, lerp);
                Capsule1.rotation = Quaternion.Lerp(CapsuleOriginalRotation, Quaternion.Euler(25, 10, -50), lerp);
            }
            else
            {
                CapsuleEngine1.Stop();
                CapsuleEngine2.Stop();
            }

            // At lerp 1.6 the scene switches to white and hides the capsule. `landed` keeps the
            // land sound from repeating.
            if( lerp > 1.6 && !landed)
            {
                Cam.backgroundColor = Color.white;
                Capsule1.gameObject.SetActive(false);
                Background.gameObject.SetActive(false);
                Clouds?.gameObject.SetActive(false);
                landed = true;
                LandSound.Play(transform);
            }

            // Ends the intro at lerp 2, 4 s after the clouds start.
            if( lerp > 2)
            {
                EndIntro();
            }
        }

        // Camera
        Camera.transform.position -= CameraOffset;
        // Vertical camera bob of ±0.5 units, with a period of 2π seconds.
        CameraOffset = Mathf.Sin(Time.time) *new Vector3(0, 0.5f, 0);
        Camera.transform.position += CameraOffset;

        // Capsule1
        Capsule1.transform.position -= Capsule1Offset;
        Capsule1Offset = Mathf.Sin(Time.time * 6.3f) * new Vector3(0, 0.2f, 0);
        Capsule1.transform.position += Capsule1Offset;

        // Capsule2
        Capsule2.transform.position -= Capsule2Offset;
        // Capsule 2's bob is scaled by 0.2, so its largest offset is (0.01, 0.012, 0).
        Capsule2Offset = Mathf.Cos(Time.time * 5.2f) * 0.2f * new Vector3(0.05f, 0.06f, 0);
        Capsule2.transform.position += Capsule2Offset;

        // Capsule3
        Capsule3.transform.position -= Capsule3Offset;
        Capsule3Offset = Mathf.Cos(Time.time * 5.7f) * 0.2f * new Vector3(0.07f, 0.03f, 0);
        Capsule3.transform.position += Capsule3Offset;
    }

    private Vector3 CameraStartPosition;
    private Quaternion CameraStartRotation;
    private Quaternion CapsuleStartRotation;
    /// <summary>
    /// Overwritten by `StartPhase0` on every `Play`, so values set in the inspector are replaced.
    /// </summary>
    public Vector3 Thruster1StartPosition;
    public Vector3 Thruster2StartPosition;
    public Vector3 Thruster3StartPosition;
    public Quaternion Thruster1StartRotation;
    public Quaternion Thruster2StartRotation;
    public Quaternion Thruster3StartRotation;

    /// <summary>
    /// True by default, so phase 1 passes through at once unless `Play(false)` clears it.
    /// </summary>
    private bool loaded = true;
    private float cloudDuration = 2f;
    private float StartTime = -1f;
    private bool isUpdating = false;

    private int phase0Step = 0;

    /// <summary>
    /// Clamps the time into [sTime, eTime] and normalises it to 0..1. For example, sTime 1.8, eTime
    /// 2.4 and current 2.1 give 0.5; any time before 1.8 gives 0 and any after 2.4 gives 1.
    /// </summary>
    private float GetLerpFactor(float sTime, float eTime, float currentTime)
    {
        currentTime = Mathf.Clamp(currentTime, sTime, eTime);
        return (currentTime - sTime) / (eTime - sTime);
    }

    /// <summary>
    /// Records the starting transforms so that each phase-0 frame interpolates from a fixed base,
    /// not from the previous frame.
    /// </summary>
    private void StartPhase0()
    {
        phase = 0;
        phase0Step = 0;
        CameraStartPosition = Camera.transform.position;
        CameraStartRotation = Camera.transform.rotation;
        CapsuleStartRotation = Capsule1.rotation;
        Thruster1StartPosition = Thruster1.transform.localPosition;
        Thruster2StartPosition = Thruster2.transform.localPosition;
        Thruster3StartPosition = Thruster3.transform.localPosition;
        Thruster1StartRotation = Thruster1.transform.localRotation;
        Thruster2StartRotation = Thruster2.transform.localRotation;
        Thruster3StartRotation = Thruster3.transform.localRotation;
    }

    /// <summary>
    /// Swaps the thrusters for the running capsule engines and restores the camera's original
    /// background colour.
    /// </summary>
    private void StartPhase1()
    {
        phase++;
        CapsuleEngine1?.gameObject.SetActive(true);
        CapsuleEngine2?.gameObject.SetActive(true);
        EnginesSound.Play(transform);
        CapsuleEngine1.Play();
        CapsuleEngine2.Play();
        Thruster1?.gameObject.SetActive(false);
        Thruster2?.gameObject.SetActive(false);
        Thruster3?.gameObject.SetActive(false);
        Cam.backgroundColor = OriginalBackgroundColor;
    }

    /// <summary>
    /// Resets the visibility of every animated object so the intro can be replayed.
    /// `playLimitedTime` decides whether phase 1 waits for `Loaded()`.
    /// </summary>
    public void Play(bool playLimitedTime = true)
    {
        StartTime = Time.time;
        loaded = playLimitedTime;
        Services.UIStack.HideUI();
        props.gameObject.SetActive(true);
        CapsuleEngine1?.gameObject.SetActive(false);
        CapsuleEngine2?.gameObject.SetActive(false);
        Thruster1?.gameObject.SetActive(true);
        Thruster2?.gameObject.SetActive(true);
        Thruster3?.gameObject.SetActive(true);
        Clouds?.gameObject.SetActive(false);
        // Captured before any colour change so phase 1 and phase 2 can return to it or fade from
        // it.
        OriginalBackgroundColor = Cam.backgroundColor;
        Capsule1.gameObject.SetActive(true);
        Background.SetActive( true );
        FlyingSound.Play( transform );
        isUpdating = true;
        StartPhase0();
    }

    public void Loaded()
    {
        loaded = true;
    }

    /// <summary>
    /// Shows the UI again and stops updates. The capsule and background stay hidden until the next
    /// `Play` reactivates them.
    /// </summary>
    private void EndIntro()
    {
        Services.UIStack.ShowUI();
        props.gameObject.SetActive(false);
        SignatureSound.Play( transform.position );
        isUpdating = false;
    }

    public void SetText(string value)
    {
        IntroText.text = value;
    }

    public void HideText()
    {
        IntroCanvas.SetActive(false);
    }
}
