// Stand-in for Unity's UnityEngine.UI.CanvasUpdate (engine not available): the canvas rebuild stages.
namespace UnityEngine.UI
{
    public enum CanvasUpdate
    {
        Layout = 1,
        PreRender = 3,
    }
}
