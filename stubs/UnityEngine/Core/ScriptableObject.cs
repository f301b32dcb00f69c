// Stand-in for Unity's UnityEngine.ScriptableObject (UnityEngine.CoreModule): data assets; creating one sends Awake and OnEnable.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = CreateBlank(type);
            so.Load();
            return so;
        }

        internal static ScriptableObject CreateBlank(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            return so;
        }

        // As when Unity loads or creates the asset: Awake, then OnEnable.
        internal void Load()
        {
            Messages.Call(this, "Awake");
            Messages.Call(this, "OnEnable");
        }
    }
}
