/*
 * Displays one package content entry as an icon plus a text. Init stores the content key and count
 * and picks the Image on the same object as background. It routes "HC" and "SC" to currency
 * sprites, "INF_E" to a formatted duration, and any other key to a booster icon. ResetItem
 * restores full background alpha and rebuilds the same display from the stored values, so Init
 * must have run first.
 */
using Common.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PackageContentItem : MonoBehaviour
{
    public Image image;
    public TextMeshProUGUI count;
    public Image backgroundImage;
    string value;
    string content;
    public void Init(string content, string count)
    {
        value = count;
        this.content = content;
        // Overwrites any background assigned in the inspector with this object's own Image.
        backgroundImage = GetComponent<Image>();
        if (content.Equals("HC"))
        {
            SetHCContent(count);
        }
        else if (content.Equals("SC"))
        {
            SetSCContent(count);
        }
        else if (content.Equals("INF_E"))
        {
            SetEnergyContent(count);
        }
        else
        {
            SetBoosterContent(content, count);
        }
    }

    /// <summary>
    /// Without a prior Init, content is null and Equals throws.
    /// </summary>
    public void ResetItem()
    {
        backgroundImage.color = backgroundImage.color.WithAlpha(1);
        if (content.Equals("HC"))
        {
            SetHCContent(value);
        }
        else if (content.Equals("SC"))
        {
            SetSCContent(value);
        }
        else if (content.Equals("INF_E"))
        {
            SetEnergyContent(value);
        }
        else
        {
            SetBoosterContent(content, value);
        }
    }

    /// <summary>
    /// Changes only alpha; the RGB of the background color is kept.
    /// </summary>
    public void SetBackgroundAlpha(float alpha)
    {
        backgroundImage.color = backgroundImage.color.WithAlpha(alpha);
    }

    void SetBoosterContent(string boosterName, string count)
    {
        var icon = Manager.Get<BoosterManager>().GetBoosterIcon(boosterName);
        SetContent(icon, count);
    }
    void SetHCContent(string count)
    {
        var icon = Manager.Get<CurrencyManager>().hardSprite;
        SetContent(icon, count);
    }
    void SetEnergyContent(string count)
    {
        // The count is read as fractional hours with the current culture; text that is not numeric
        // throws. For example, "1.5" gives hours 1 and minutes 30 and uses the hours-and-minutes
        // pattern. "2" gives minutes 0, so only hours are shown. "0.25" gives 15 minutes only. "0"
        // takes the first branch and shows zero hours.
        float amount = float.Parse(count);
        int hours = Mathf.FloorToInt(amount);
        int minutes = Mathf.FloorToInt((amount - hours) * 60);
        string timeSt = "";
        if (minutes == 0)
        {
            timeSt = string.Format(Manager.Get<TranslationsManager>().GetText("key_hours", "{0}h"), hours);
        }
        else if (hours == 0)
        {
            timeSt = string.Format(Manager.Get<TranslationsManager>().GetText("key_minutes", "{0}min"), minutes);
        }
        else
        {
            timeSt = string.Format(Manager.Get<TranslationsManager>().GetText("key_hours_minutes", "{0}h {1}min"), hours, minutes);
        }
        var icon = Manager.Get<EnergyManager>().infEnergyIcon;
        SetContent(icon, timeSt);
    }
    void SetSCContent(string count)
    {
        var icon = Manager.Get<CurrencyManager>().softSprite;
        SetContent(icon, count);
    }
    void SetContent(Sprite sprite, string text)
    {
        image.sprite = sprite;
        Debug.LogError(text);
        count.SetText(text);
    }
}
