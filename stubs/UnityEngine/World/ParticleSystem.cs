// Stand-in for Unity's UnityEngine.ParticleSystem (ParticleSystemModule): no particles; plays, stops by itself after main.duration, and reports the stop by message.
namespace UnityEngine
{
    public enum ParticleSystemStopAction
    {
        None = 0,
        Callback = 3
    }

    public class ParticleSystem : Component
    {
        [SerializeField]
        private float m_Duration = 5f;
        [SerializeField]
        private bool m_PlayOnAwake = true;
        [SerializeField]
        private ParticleSystemStopAction m_StopAction;

        private bool playing;
        private float elapsed;
        private int playFrame;

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration
            {
                get { return system.m_Duration; }
                set { system.m_Duration = value; }
            }

            public bool playOnAwake
            {
                get { return system.m_PlayOnAwake; }
                set { system.m_PlayOnAwake = value; }
            }

            public ParticleSystemStopAction stopAction
            {
                get { return system.m_StopAction; }
                set { system.m_StopAction = value; }
            }
        }

        public MainModule main => new MainModule(this);

        public bool isPlaying => playing;

        public void Play()
        {
            playing = true;
            elapsed = 0f;
            playFrame = Physics.FrameCount;
        }

        // Stopping a playing system applies its stop action at once (Callback sends OnParticleSystemStopped).
        public void Stop()
        {
            if (!playing)
            {
                return;
            }
            playing = false;
            if (m_StopAction == ParticleSystemStopAction.Callback)
            {
                gameObject.SendMessage("OnParticleSystemStopped", null, SendMessageOptions.DontRequireReceiver);
            }
        }

        // No particles are kept, so there is nothing to clear.
        public void Clear()
        {
        }

        protected internal override void OnEngineEnable()
        {
            if (m_PlayOnAwake)
            {
                Play();
            }
        }

        // A deactivated system stops silently, as in Unity.
        protected internal override void OnEngineDisable()
        {
            playing = false;
        }

        // Time counts from the frame after Play, like a script ticking a lifetime from its next Update;
        // the system stops once that time is past its duration.
        internal override void EngineFrame()
        {
            if (!playing || Physics.FrameCount <= playFrame)
            {
                return;
            }
            elapsed += Time.deltaTime;
            if (elapsed > m_Duration + 1e-4f)
            {
                Stop();
            }
        }
    }
}
