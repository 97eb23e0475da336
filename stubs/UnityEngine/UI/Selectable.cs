// Stand-in for Unity's UnityEngine.UI.Selectable (engine not available): the interactable flag and the
// target graphic (the Image that shows the control).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        /// <summary>
        /// The target graphic as an Image. When none is set, the control's own Image is taken, as Unity
        /// does when the component is added; a control built without one (a placeholder) gets a blank
        /// Image, as Unity's default controls carry one.
        /// </summary>
        public Image image
        {
            get
            {
                if (m_TargetGraphic == null)
                {
                    Image own = GetComponent<Image>();
                    m_TargetGraphic = own != null ? own : gameObject.AddComponent<Image>();
                }
                return m_TargetGraphic as Image;
            }
            set { m_TargetGraphic = value; }
        }

        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }
    }
}
