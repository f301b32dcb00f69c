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
		var source = instance != null ? instance.GetComponent<AudioSource>() : null;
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
		source.spatialBlend = 1f;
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
		source.spatialBlend = 1f;
		source.transform.SetParent(target, false);
		source.transform.localPosition = Vector3.zero;
		Play(source);
	}

	/// <summary>
	/// All public overloads end here; a group with no clips plays nothing and the pooled source goes
	/// back to the pool.
	/// </summary>
	private void Play(AudioSource source, bool editorCall = false)
	{
		if (Clips.Length == 0)
		{
			if (!editorCall)
			{
				pool?.Release(source);
			}
			return;
		}

		// No clip plays again until cooldown seconds have passed; the pooled source goes back
		// unplayed. Outside play mode the check is skipped so the editor menu can always preview.
		if (Time.time < timeStamp + cooldown && Application.isPlaying)
		{
			if (!editorCall)
			{
				pool?.Release(source);
			}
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
			// Release waits for the clip length divided by pitch, so a slowed clip plays to its end.
			pool?.ReleaseWhenDone(source);
		}
	}
}
