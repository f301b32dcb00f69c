// Stand-in for Unity's UnityEngine.Material (CoreModule): no shader; a name and a colour, copyable.
namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;

        // Host-side constructor for the scene's material assets.
        public Material(string name)
        {
            this.name = name;
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }
}
