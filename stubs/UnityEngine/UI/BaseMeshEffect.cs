// Stand-in for Unity's UnityEngine.UI.BaseMeshEffect (engine not available): a component that rewrites
// the mesh of the Graphic on its GameObject.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour
    {
        protected Graphic graphic
        {
            get { return GetComponent<Graphic>(); }
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }
}
