/*
 * Fills one shop row for a booster offer with its icon, a count shown as "x" plus the number, a
 * diamond price label and a buy callback on the button.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BoosterShopItem : MonoBehaviour
{
    public Image sprite;

    public MultipleText countText;

    public TextMeshProUGUI priceText;

    public Button button;

    public Color activeColor;

    public Color inactiveColor;

    public void InitBooster(IBooster toBuy, System.Action buyAction,int count, int price)
    {
        sprite.sprite = toBuy.icon;
        countText.SetText("x" + count.ToString());

        // The TextMeshPro sprite tag draws the diamondIcon sprite after the number, so a price of
        // 50 reads as "50" followed by the icon.
        priceText.SetText(price +" <sprite=\"diamondIcon\" index=0>");

        button.AddClickListener(buyAction);
    }
}
