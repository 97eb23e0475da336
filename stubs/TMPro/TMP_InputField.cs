// Stand-in for TextMesh Pro's TMPro.TMP_InputField (package not available): the typed text; there is no
// keyboard, so activating the field does nothing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [SerializeField] protected string m_Text = string.Empty;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public void ActivateInputField() { }
    }
}
