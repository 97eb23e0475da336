using UnityEngine;

/// <summary>
/// Marks the highlight image inside a booster button (its glow).
/// </summary>
public class ImageHighlight : MonoBehaviour
{
}
