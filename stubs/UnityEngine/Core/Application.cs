// Stand-in for Unity's UnityEngine.Application (UnityEngine.CoreModule): platform flag set by the host; always playing.
namespace UnityEngine
{
    public static class Application
    {
        public static bool isMobilePlatform { get; set; }

        public static bool isPlaying
        {
            get { return true; }
        }
    }
}
