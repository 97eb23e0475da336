// Stand-in for Unity's UnityEngine.UI.VertexHelper (engine not available): a UI mesh kept as a
// triangle stream of vertices, for mesh effects to read and rewrite.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        private readonly List<UIVertex> m_Stream = new List<UIVertex>();

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            stream.AddRange(m_Stream);
        }

        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            m_Stream.AddRange(verts);
        }

        public void Clear()
        {
            m_Stream.Clear();
        }
    }
}
