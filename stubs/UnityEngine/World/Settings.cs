// Stand-in for Unity's UnityEngine.RenderSettings and QualitySettings (CoreModule): values kept for the scripts, nothing rendered.
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.white;
    }

    public static class QualitySettings
    {
        private static int level = 1;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            level = index;
        }

        public static int GetQualityLevel()
        {
            return level;
        }
    }
}
