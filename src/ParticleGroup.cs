/*
 * Asset that plays pooled copies of ParticlePrefab. Play takes an instance from the pool and
 * positions it, or parents it to a target. OnGet starts the system and subscribes pool.Release to
 * its ParticlesStoppedCallback, so a finished system returns itself to the pool. OnRelease hides
 * the system, moves it under the "ParticlePool" scene object, stops it and removes that
 * subscription.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Game/ParticleGroup")]
public class ParticleGroup : ScriptableObject
{
    public ParticleSystem ParticlePrefab;

    private Transform poolTransform;
    private ObjectPool<ParticleSystem> pool;

    private void OnEnable()
    {
        // The pool object may not exist yet when the asset is enabled, so OnRelease retries the
        // lookup.
        var obj = GameObject.Find("ParticlePool");
        if (obj != null)
        {
            poolTransform = obj.transform;
        }
        pool = new ObjectPool<ParticleSystem>(OnGet, OnRelease, ParticlePrefab);
    }

    public ParticleSystem Play(Vector3 position)
    {
        var ps = pool.Get();
        ps.transform.position = position;
        return ps;
    }
    
    public ParticleSystem Play(Transform target, Vector3 offset = default, float duration = 0f)
    {
        var ps = pool.Get();
        ps.transform.SetParent(target, false);
        ps.transform.localPosition = offset;

        // The default duration of 0 lets the system run until it stops by itself. A nonzero value
        // asks the callback component, added earlier by OnGet inside pool.Get, to stop it after
        // that time.
        if (Math.Abs(duration) > float.Epsilon)
        {
            ps.GetComponent<ParticlesStoppedCallback>().StopAfter(duration);
        }
        
        return ps;
    }

    private void OnGet(ParticleSystem ps)
    {
        ps.Play();
        var main = ps.main;
        // With the Callback stop action, the system notifies scripts when it stops;
        // ParticlesStoppedCallback relies on this to raise OnFinished.
        main.stopAction = ParticleSystemStopAction.Callback;

        var cb = ps.GetComponent<ParticlesStoppedCallback>();

        if (cb == null)
        {
            cb = ps.gameObject.AddComponent<ParticlesStoppedCallback>();
        }
        // Subscribed on every Get and removed on every Release, so each use holds a single
        // subscription.
        cb.OnFinished += pool.Release;
        ps.gameObject.SetActive(true);
    }

    private void OnRelease(ParticleSystem ps)
    {
        if (poolTransform == null)
        {
            var obj = GameObject.Find("ParticlePool");
            if (obj != null)
            {
                poolTransform = obj.transform;
            }
        }

        ps.gameObject.SetActive(false);
        // If no pool object is found, poolTransform stays null and SetParent moves the system to
        // the scene root.
        ps.transform.SetParent(poolTransform);

        ps.Stop();
        var cb = ps.GetComponent<ParticlesStoppedCallback>();
        if (cb != null)
        {
            cb.OnFinished -= pool.Release;
        }
    }
}
