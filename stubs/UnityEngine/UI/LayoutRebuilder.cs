// Stand-in for Unity's UnityEngine.UI.LayoutRebuilder (engine not available): there is no layout pass,
// so a rebuild does nothing.
namespace UnityEngine.UI
{
    public class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
