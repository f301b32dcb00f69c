// Stand-in for Unity's UnityEngine.EventSystems.EventSystem (UnityEngine.UI): no input module; answers what the scene's UI raycasters hit at a pointer position.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
        GameObject selected;

        // The first active and enabled EventSystem of the scene, else null.
        public static EventSystem current
        {
            get
            {
                foreach (EventSystem system in FindObjectsOfType<EventSystem>())
                {
                    if (system.isActiveAndEnabled)
                    {
                        return system;
                    }
                }
                return null;
            }
        }

        // Nothing selects on its own here (no input module); only SetSelectedGameObject does.
        public GameObject currentSelectedGameObject => selected ? selected : null;

        public void SetSelectedGameObject(GameObject selected)
        {
            this.selected = selected;
        }

        // Every active raycaster's hits, topmost first; a raycaster later in the scene is on top.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            BaseRaycaster[] raycasters = FindObjectsOfType<BaseRaycaster>();
            for (int i = raycasters.Length - 1; i >= 0; i--)
            {
                if (raycasters[i].isActiveAndEnabled)
                {
                    raycasters[i].Raycast(eventData, raycastResults);
                }
            }
        }

        // True when a UI graphic of the scene is under Input.mousePosition.
        public bool IsPointerOverGameObject()
        {
            List<RaycastResult> results = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = Input.mousePosition }, results);
            return results.Count > 0;
        }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }
}
