/*
 * Hands out pooled audio sources and takes them back, either at once or after the assigned clip
 * finishes. The pool is built on the first Get, with callbacks that activate a source when it is
 * handed out and that deactivate it and reparent it under this object when it is returned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioSourcePool : MonoBehaviour
{
	public AudioSource prefab;

	private ObjectPool<AudioSource> pool;

	public AudioSource Get()
	{
		if(pool == null)
		{
			pool = new ObjectPool<AudioSource>(OnGet, OnRelease, prefab);
		}

		return pool.Get();
	}

	/// <summary>
	/// Requires an earlier Get, since only Get creates the pool.
	/// </summary>
	public void Release(AudioSource source)
	{
		pool.Release(source);
	}

	public void ReleaseWhenDone(AudioSource source)
	{
		StartCoroutine(DelayedRelease(source));
	}

	private IEnumerator DelayedRelease(AudioSource source)
	{
		yield return new WaitForSeconds(source.clip.length / source.pitch);
		// The source may have been destroyed during the wait, so both references are checked
		// again.
		if(pool != null && source != null)
		{
			pool.Release(source);
		}
	}

	private void OnGet(AudioSource source)
	{
		source.gameObject.hideFlags = HideFlags.DontSaveInEditor;
		source.gameObject.SetActive(true);
	}

	private void OnRelease(AudioSource source)
	{
		source.gameObject.SetActive(false);
		source.transform.SetParent(transform);
	}
}
