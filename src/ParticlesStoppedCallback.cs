/*
 * Reports through OnFinished when its sibling particle system stops, either on its own or after a
 * delay requested with StopAfter.
 */
using System;
using System.Collections;
using UnityEngine;

public class ParticlesStoppedCallback : MonoBehaviour
{
    private ParticleSystem ps;
    private void Awake()
    {
        ps = GetComponent<ParticleSystem>();
        if (ps == null)
        {
            // Without a particle system, the component removes itself.
            Destroy(this);
        }
    }

    private void OnParticleSystemStopped()
    {
        OnFinished?.Invoke(ps);
    }

    public void StopAfter(float delay)
    {
        StartCoroutine(Stop(delay));
    }

    private IEnumerator Stop(float delay)
    {
        yield return new WaitForSeconds(delay);
        ps.Stop();
    }

    public event Action<ParticleSystem> OnFinished;
}
