// Stand-in for Unity's UnityEngine.UI.Text (UnityEngine.UI): keeps its string (never null); nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        [SerializeField] internal string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text ?? string.Empty; }
            set { m_Text = value ?? string.Empty; }
        }
    }
}
