// Stand-in for Unity's UnityEngine.Renderer and SpriteRenderer (CoreModule): draws nothing; keeps sprite, materials and sort order. `material` gives the renderer's own copy.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public Material sharedMaterial;
        public int sortingOrder;

        private Material instance;

        // As in Unity: reading clones the shared material into this renderer's own instance once.
        public Material material
        {
            get
            {
                if (sharedMaterial == null)
                {
                    return null;
                }
                if (!ReferenceEquals(sharedMaterial, instance))
                {
                    instance = new Material(sharedMaterial);
                    instance.name = sharedMaterial.name + " (Instance)";
                    sharedMaterial = instance;
                }
                return instance;
            }
            set
            {
                sharedMaterial = value;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }
}
