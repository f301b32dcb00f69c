// Stand-in for Unity's UnityEngine.UI layout (GridLayoutGroup, LayoutRebuilder): no renderer, so no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GridLayoutGroup : UIBehaviour
    {
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
