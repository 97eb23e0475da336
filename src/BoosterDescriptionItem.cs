/*
 * Writes a description string into this object's TextMeshPro label and rebuilds its layout
 * immediately.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BoosterDescriptionItem : MonoBehaviour
{
    public void Init(string text)
    {
        TextMeshProUGUI tm = GetComponent<TextMeshProUGUI>();
        tm.text = text;
        tm.Rebuild(CanvasUpdate.Layout);
    }
}
