using TMPro;
using UnityEngine;

/// <summary>
/// Popup content that shows one text (ContentManager.GetTextContent).
/// </summary>
public class TextContent : MonoBehaviour
{
    public TextMeshProUGUI text;

    public void Init(string value)
    {
        text.SetText(value);
    }
}
