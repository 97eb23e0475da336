// Stand-in for Unity's UnityEngine.EventSystems.EventSystem (engine not available): a scene marker;
// input is delivered by the host, not dispatched here.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
    }
}
