// Stand-in for Unity's UnityEngine.AudioSource, AudioClip and UnityEngine.Audio.AudioMixerGroup (AudioModule): no sound device; settings and clip lengths are kept.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        private float m_Length;

        private AudioClip()
        {
        }

        // Length in seconds.
        public float length => m_Length;

        // Unity's factory: the length is lengthSamples / frequency seconds.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            var clip = new AudioClip();
            clip.name = name;
            clip.m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public float spatialBlend;
        public Audio.AudioMixerGroup outputAudioMixerGroup;

        // No sound is made.
        public void Play()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }
}

namespace UnityEngine.Audio
{
    // Host-side: new AudioMixerGroup { name = "SFX" }.
    public class AudioMixerGroup : Object
    {
    }
}
