using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An image with two looks: Enable(true) shows enabledSprite, Enable(false) disabledSprite.
/// </summary>
[RequireComponent(typeof(Image))]
public class IconSwaper : MonoBehaviour
{
    public Sprite enabledSprite;

    public Sprite disabledSprite;

    public void Enable(bool enable)
    {
        GetComponent<Image>().sprite = enable ? enabledSprite : disabledSprite;
    }
}
