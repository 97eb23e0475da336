// Stand-in for Unity's UnityEngine.UI.Graphic (engine not available): colour as a plain value; nothing
// is drawn, so the dirty flags and rebuilds do nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual void SetAllDirty() { }

        public virtual void SetVerticesDirty() { }

        public virtual void Rebuild(CanvasUpdate update) { }
    }
}
