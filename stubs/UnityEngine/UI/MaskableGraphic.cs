// Stand-in for Unity's UnityEngine.UI.MaskableGraphic (engine not available): a Graphic that masks may clip.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
