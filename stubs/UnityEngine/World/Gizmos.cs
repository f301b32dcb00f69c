// Stand-in for Unity's UnityEngine.Gizmos and ScreenCapture (CoreModule, ScreenCaptureModule): editor drawing and screenshots, no output here.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
        }
    }
}
