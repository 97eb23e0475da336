/*
 * Maps each ItemColor to the Unity Color used to draw it, through one static table read by Get,
 * which falls back to white.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class RealColors {
    static Dictionary<ItemColor, Color> colors = new Dictionary<ItemColor, Color>
    {
        {ItemColor.Red, new Color(0.99f, 0.37f, 0.4f, 1)},
        {ItemColor.Green, new Color(0.61f, 0.89f, 0.52f, 1)},
        {ItemColor.Blue, new Color(0.52f, 0.86f, 0.87f, 1)},
        {ItemColor.Yellow, new Color(1f, 0.93f, 0.47f, 1)},
        {ItemColor.Pink, new Color(1f, 0.64f, 0.85f, 1)},
        {ItemColor.Orange, new Color(0.99f, 0.64f, 0.33f, 1)},

        { ItemColor.Dust, new Color(0.8f, 0.8f, 0.8f, 0.8f) }
    };

    public static Color Get(ItemColor color)
    {
        // A physical colour missing from the table throws KeyNotFoundException, which the empty
        // catch swallows, so that colour also gets white.
        try {
            if (ItemColorUtils.IsPhysicalColor(color))
                return colors[color];
        }
        catch (Exception) {
        }
        return Color.white;
    }
}
