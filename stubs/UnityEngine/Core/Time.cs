// Stand-in for Unity's UnityEngine.Time (UnityEngine.CoreModule): game time that Engine.Step advances.
namespace UnityEngine
{
    /// <summary>
    /// deltaTime stays at 0.02 unless the internal setter changes it; Unity measures it every
    /// frame.
    /// </summary>
    public static class Time
    {
        internal static double now;
        internal static double levelStart;

        public static float time
        {
            get { return (float)now; }
        }

        public static float deltaTime { get; internal set; } = 0.02f;

        public static float timeSinceLevelLoad
        {
            get { return (float)(now - levelStart); }
        }

        internal static void Reset()
        {
            now = 0;
            levelStart = 0;
            deltaTime = 0.02f;
        }
    }
}
