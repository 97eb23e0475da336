/*
 * Shows an icon with a count; Init assigns the sprite and writes the integer as text.
 */
using Common.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LiveOpCount : MonoBehaviour
{
    public Image icon;
    public TextMeshProUGUI count;

    public void Init(Sprite icon, int count)
    {
        this.icon.sprite = icon;
        this.count.text = count.ToString();
    }
}
