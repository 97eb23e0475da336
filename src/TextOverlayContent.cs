/*
 * A text-only overlay: TextOverlayElements carries one string, and Init copies it into the
 * MultipleText label.
 */
using UnityEngine;
using TMPro;

public class TextOverlayElements : OverlayElements
{
    public string text;
}

public class TextOverlayContent : OverlayContent
{
    public MultipleText text;

    public override void Init(OverlayElements overlayElements)
    {
        var content = overlayElements as TextOverlayElements;
        text.text = content.text;
    }
}
