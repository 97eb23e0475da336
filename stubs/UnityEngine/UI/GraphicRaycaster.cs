// Stand-in for Unity's UnityEngine.UI.GraphicRaycaster (engine not available): a canvas marker; the host
// decides what a click hits.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
