using TMPro;
using UnityEngine;

/// <summary>
/// A label with two looks, one text object each: Enable(true) shows enabledText, Enable(false)
/// disabledText. The text goes to both, so a swap keeps it.
/// </summary>
public class TextSwapper : MonoBehaviour
{
    public TextMeshProUGUI enabledText;

    public TextMeshProUGUI disabledText;

    public string text
    {
        get { return enabledText.text; }
        set
        {
            enabledText.text = value;
            disabledText.text = value;
        }
    }

    public void Enable(bool enable)
    {
        enabledText.gameObject.SetActive(enable);
        disabledText.gameObject.SetActive(!enable);
    }
}
