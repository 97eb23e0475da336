// Stand-in for Unity's UnityEngine.UI.ScrollRect (engine not available): scroll settings as plain
// values; there is no layout, so a position set is kept as given (clamped to 0..1).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private bool m_Horizontal = true;
        private float m_VerticalNormalizedPosition = 1f;

        public bool horizontal
        {
            get { return m_Horizontal; }
            set { m_Horizontal = value; }
        }

        public float verticalNormalizedPosition
        {
            get { return m_VerticalNormalizedPosition; }
            set { m_VerticalNormalizedPosition = Mathf.Clamp01(value); }
        }
    }
}
