// Stand-in for Unity's UnityEngine.UIVertex (engine not available): one vertex of a UI mesh.
namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }
}
