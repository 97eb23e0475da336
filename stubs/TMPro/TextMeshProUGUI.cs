// Stand-in for TextMesh Pro's TMPro.TextMeshProUGUI (package not available): the UI text component.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
