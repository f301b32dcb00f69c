// Stand-in for Unity's UnityEngine.UI.Graphic (UnityEngine.UI): keeps colour, material and raycast flag; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] internal Color m_Color = Color.white;
        [SerializeField] internal Material m_Material;
        [SerializeField] internal bool m_RaycastTarget = true;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual Material material
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        // Null when the object was made with a plain Transform.
        public RectTransform rectTransform => transform as RectTransform;
    }
}
