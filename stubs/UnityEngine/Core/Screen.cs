// Stand-in for Unity's UnityEngine.Screen (UnityEngine.CoreModule): a screen size the host sets.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1920;

        public static int height { get; set; } = 1080;
    }
}
