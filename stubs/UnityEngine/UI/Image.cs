// Stand-in for Unity's UnityEngine.UI.Image (engine not available): the sprite, draw type and fill as plain values.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        /// <summary>How the sprite is drawn; a Filled image shows fillAmount of it (a bar).</summary>
        public Type type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        /// <summary>0..1, clamped as Unity does.</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }
}
