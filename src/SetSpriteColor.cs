using UnityEngine;

/// <summary>
/// Tints its SpriteRenderer with the item colour's real colour (RealColors); with keepAlpha the
/// renderer keeps its own alpha.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class SetSpriteColor : MonoBehaviour
{
    public void SetColor(ItemColor color, bool keepAlpha)
    {
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        Color realColor = RealColors.Get(color);
        if (keepAlpha)
        {
            realColor.a = spriteRenderer.color.a;
        }
        spriteRenderer.color = realColor;
    }
}
