using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of sprites as one Inspector entry, so a list of them can be a list of lists (one per
/// graphic version).
/// </summary>
[Serializable]
public class SpriteList
{
    public List<Sprite> sprites = new List<Sprite>();
}
