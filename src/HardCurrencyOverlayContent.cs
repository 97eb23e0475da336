/*
 * An overlay that pairs a text with a sprite: the elements class carries the data, and Init copies
 * both into the label and the image.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HardCurrencyOverlayElements : OverlayElements
{
    public string text;
    public Sprite sprite;
}

public class HardCurrencyOverlayContent : OverlayContent
{
    public TextMeshProUGUI text;
    public Image image;

    public override void Init(OverlayElements overlayElements)
    {
        var content = overlayElements as HardCurrencyOverlayElements;
        text.text = content.text;
        image.sprite = content.sprite;
    }
}
