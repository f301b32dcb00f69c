// Stand-in for Unity's UnityEngine.UI.GraphicRaycaster (UnityEngine.UI): hits the graphics of its canvas whose host-set screen rect holds the pointer, topmost (latest in hierarchy) first.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Graphic[] graphics = GetComponentsInChildren<Graphic>();
            for (int i = graphics.Length - 1; i >= 0; i--)
            {
                Graphic graphic = graphics[i];
                if (!graphic.isActiveAndEnabled || !graphic.raycastTarget)
                {
                    continue;
                }
                // A graphic under a nested canvas belongs to that canvas's raycaster.
                if (graphic.GetComponentInParent<GraphicRaycaster>() != this)
                {
                    continue;
                }
                RectTransform rect = graphic.rectTransform;
                if (rect == null)
                {
                    continue;
                }
                Rect screen = rect.screenRect;
                if (screen.width <= 0f || screen.height <= 0f || !screen.Contains(eventData.position))
                {
                    continue;
                }
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = graphic.gameObject,
                    module = this,
                    index = resultAppendList.Count,
                    depth = i,
                    screenPosition = eventData.position
                });
            }
        }
    }
}
