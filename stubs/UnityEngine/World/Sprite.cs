// Stand-in for Unity's UnityEngine.Sprite (CoreModule): no texture; a name, a pixel rect and pixels per unit.
namespace UnityEngine
{
    public class Sprite : Object
    {
        private Rect m_Rect;
        private float m_PixelsPerUnit = 100f;

        private Sprite()
        {
        }

        public Rect rect => m_Rect;

        public float pixelsPerUnit => m_PixelsPerUnit;

        // Host-side factory (the scene's sprite assets): e.g. Sprite.Create("body_3", new Rect(0, 0, 32, 32), 32).
        public static Sprite Create(string name, Rect rect, float pixelsPerUnit = 100f)
        {
            var sprite = new Sprite();
            sprite.name = name;
            sprite.m_Rect = rect;
            sprite.m_PixelsPerUnit = pixelsPerUnit;
            return sprite;
        }
    }
}
