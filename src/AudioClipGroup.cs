using UnityEngine;
using UnityEngine.Audio;

[CreateAssetMenu(menuName = "Game/AudioClipGroup")]
public class AudioClipGroup : ScriptableObject
{
	[Tooltip("How often can a clip from this group be played.")]
	public float cooldown;
	public AudioClip[] Clips;
	public AudioMixerGroup Output;

	private float timeStamp;

	[Range(0f, 2f)]
	public float VolumeMin = 1;

	[Range(0f, 2f)]
	public float VolumeMax = 1;

	[Range(0f, 2f)]
	public float PitchMin = 1;
	[Range(0f, 2f)]
	public float PitchMax = 1;

	private AudioSourcePool pool;

	private void OnEnable()
	{
		// Starts the stamp one cooldown in the past so the first Play after loading is never
		// blocked.
		timeStamp = -cooldown;
		pool = FindObjectOfType<AudioSourcePool>();
	}

	[ContextMenu("Play")]
	public void DebugPlay()
	{
		var instance = GameObject.Find("DebugAudioSource");
		var source = instance.GetComponent<AudioSource>();
		if (source != null)
		{
			Play(source, true);
		}
	}

	public void Play()
	{
		if(pool == null)
		{
			pool = FindObjectOfType<AudioSourcePool>();
		}

		var source = pool.Get();
		source.spatialBlend = 0f;
		Play(source);
	}

	public void Play(Vector3 position)
	{
		if (pool == null)
		{
			pool = FindObjectOfType<AudioSourcePool>();
		}

		var source = pool.Get();
		source.transform.position = position;
		Play(source);
	}

	public void Play(Transform target)
	{
		if (pool == null)
		{
			pool = FindObjectOfType<AudioSourcePool>();
		}

		var source = pool.Get();
		source.transform.SetParent(target, false);
		Play(source);
	}

	/// <summary>
	/// All public overloads end here; a group with no clips plays nothing and the pooled source is
	/// not released.
	/// </summary>
	private void Play(AudioSource source, bool editorCall = false)
	{
		if (Clips.Length == 0)
		{
			return;
		}

		// The gap is the smaller of cooldown and 0.1 seconds, so a cooldown of 2 still allows a
		// replay after 0.1 s. Outside play mode the check is skipped so the editor menu can always
		// preview.
		if (Time.time < timeStamp + Mathf.Min(cooldown, 0.1f) && Application.isPlaying)
		{
			return;
		}
		timeStamp = Time.time;

		source.outputAudioMixerGroup = Output;

		source.clip = Clips[Random.Range(0, Clips.Length)];
		source.volume = Random.Range(VolumeMin, VolumeMax);
		source.pitch = Random.Range(PitchMin, PitchMax);

		if(editorCall)
		{
			// PlayOneShot keeps the clip independent of the source, so clearing the clip
			// afterwards does not cut it short.
			source.PlayOneShot(source.clip);
			source.clip = null;
		}
		else
		{
			if (pool == null)
			{
				pool = FindObjectOfType<AudioSourcePool>();
			}
			source.Play();
			// Release waits for the clip length, which ignores pitch, so a pitch below 1 can
			// release a source while it is still audible.
			pool?.ReleaseWhenDone(source);
		}
	}
}
