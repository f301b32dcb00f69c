// Stand-in for Unity's UnityEngine.UI.Image (UnityEngine.UI): keeps its sprite, override sprite and fill amount.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        [SerializeField] internal Sprite m_Sprite;
        [SerializeField] internal float m_FillAmount = 1f;
        Sprite overriding;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        // Reads back the sprite shown: the override if set, else sprite.
        public Sprite overrideSprite
        {
            get { return overriding != null ? overriding : m_Sprite; }
            set { overriding = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }
}
