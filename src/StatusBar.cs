/*
 * A bar with two fills: `quick` jumps straight to the new value, and `lazy` follows after a delay
 * at a fixed speed, showing the recent change.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class StatusBar : MonoBehaviour
{
    public Text Level;
    public Image quick;
    public Image lazy;
    public bool ShowLevel = false;
    private const float LazySpeed = 0.5f;

    void OnEnable()
    {
        Level.gameObject.SetActive(ShowLevel);
    }

    public void SetBarValue (float value)
    {
        // Values outside 0..1 are clamped, so 1.3 fills the bar completely.
        value = Mathf.Clamp01(value);
        quick.fillAmount = value;

        // Coroutines cannot start on an inactive object. The lazy fill then stays where it is
        // until another call or `MoveLazyToQuick`.
        if( !isActiveAndEnabled )
        {
            return;
        }

        // Each new value restarts the delay, so rapid changes hold the lazy fill still until they
        // pause.
        StopAllCoroutines();
        StartCoroutine(MoveLazy());
    }

    public void SetText( string text )
    {
        Level.text = text;
    }

    public void MoveLazyToQuick()
    {
        StopAllCoroutines();
        lazy.fillAmount = quick.fillAmount;
    }

    IEnumerator MoveLazy()
    {
        yield return new WaitForSeconds(LazySpeed);
        while (Mathf.Abs(quick.fillAmount - lazy.fillAmount) > float.Epsilon)
        {
            // Moves 0.5 of the fill per second; a gap of 0.25 closes in 0.5 s after the 0.5 s
            // wait.
            lazy.fillAmount = Mathf.MoveTowards(lazy.fillAmount, quick.fillAmount, LazySpeed * Time.deltaTime);
            yield return null;
        }
    }
}
