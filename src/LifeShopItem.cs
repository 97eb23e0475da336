/*
 * A shop row that wires its buy button to the given action and sets the button text, and also sets
 * the title when a title label is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LifeShopItem : ShopItem
{
    public TextMeshProUGUI  title;
    public MultipleText     buttonText;
    public Button           button;

    public void Initialize(string titleStr, string buttonTextStr, System.Action action)
    {
        button.AddClickListener(action);
        buttonText.SetText(buttonTextStr);
        if (title)
        {
            title.SetText(titleStr);
        }
    }
}
