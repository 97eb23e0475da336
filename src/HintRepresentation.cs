/*
 * Shows a hint: Init assigns the given sprite and string to the icon and description.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HintRepresentation : MonoBehaviour
{
    public Image icon;
    public TextMeshProUGUI description;

    public void Init(Sprite icon, string description)
    {
        this.icon.sprite = icon;
        this.description.text = description;
    }
}
