/*
 * Whenever the color is set, pushes it to every SetSpriteColor below this counter, including
 * inactive ones.
 */
using UnityEngine;

public class TargetCounterColor : TargetCounter
{
    private ItemColor _color;

    public ItemColor color
    {
        get { return _color; }
        set
        {
            _color = value;
            foreach (var setSpriteColor in GetComponentsInChildren<SetSpriteColor>(true))
            {
                setSpriteColor.SetColor(_color, false);
            }
        }
    }
}
