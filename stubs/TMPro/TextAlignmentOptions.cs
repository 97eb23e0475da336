// Stand-in for TextMesh Pro's TMPro.TextAlignmentOptions (package not available): the values the scripts name.
namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        MidlineLeft = 4097,
    }
}
