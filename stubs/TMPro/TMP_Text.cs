// Stand-in for TextMesh Pro's TMPro.TMP_Text (package not available): the text and its settings as
// plain values; nothing is laid out or drawn, so the mesh updates do nothing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public virtual TextAlignmentOptions alignment
        {
            get { return m_textAlignment; }
            set { m_textAlignment = value; }
        }

        public virtual void ForceMeshUpdate() { }

        public virtual void UpdateVertexData() { }

        public virtual void UpdateMeshPadding() { }
    }
}
