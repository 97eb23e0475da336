/*
 * Shows one sprite: Init assigns the given sprite to image.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageContent : MonoBehaviour
{
    public Image image;

    public void Init(Sprite sprite)
    {
        image.sprite = sprite;
    }

}
