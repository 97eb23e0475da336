/*
 * Window telling the player a booster is still locked: Init sets the translated title and OK text
 * and builds the booster icon and a description naming its unlock level. Both the close and OK
 * buttons call CloseWindow, which destroys the window and then runs onFinish.
 */
using Common.Managers;
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class LevelNotEnough : MonoBehaviour
{
    public GameObject boosterItemPrefab;
    public Transform boosterParent;
    public Button closeButton;
    public MultipleText titleText;
    public BoosterDescriptionItem boosterDescription;
    public Button button;
    public MultipleText okButtonText;

    protected Action onFinish;

    /// <summary>
    /// Stores onFinish for CloseWindow to run after the window is destroyed.
    /// </summary>
    public virtual void Init(IBooster boosterToSell, int level, Action onFinish)
    {
        titleText.text = Manager.Get<TranslationsManager>().GetText("buy.boosters", "BUY BOOSTERS");
        closeButton.AddClickListener(() => CloseWindow(), true);

        CreateItem(boosterToSell, level);
        this.onFinish = onFinish;
        okButtonText.text = Manager.Get<TranslationsManager>().GetText("shop.ok", "OK");
    }

    protected void CreateItem(IBooster boosterToSell, int level)
    {
        GameObject boosterItem = Instantiate(boosterItemPrefab, Vector3.zero, Quaternion.identity, boosterParent);
        boosterItem.transform.localPosition = Vector3.zero;

        boosterItem.GetComponent<BoosterRepresentation>().Init(boosterToSell, 0, false);
        GameObject boosterItemDescriptionObj = Instantiate(boosterDescription.gameObject, Vector3.zero, Quaternion.identity, boosterParent);
        boosterItemDescriptionObj.transform.localPosition = Vector3.zero;

        // The translated template has {0} replaced by BoosterManager's unlock level for this
        // booster, e.g. 7 gives "You need to finish level 7...".
        string description = string.Format(Manager.Get<TranslationsManager>().GetText("shop.passive.bosters.level", "You need to finish level {0} to unlock that booster"), Manager.Get<BoosterManager>().GetLevelBoosterUnlocked(boosterToSell));
        boosterItemDescriptionObj.GetComponent<BoosterDescriptionItem>().Init(description);

        button.AddClickListener(() => CloseWindow(), true);
    }

    private string GetDescription(IBooster booster)
    {
        return string.Format(booster.GetDescription(), booster.count);
    }

    public void CloseWindow()
    {
        // Unity defers Destroy to the end of the frame, so onFinish still runs while this window
        // exists.
        Destroy(gameObject);
        if (onFinish != null)
        {
            onFinish();
        }
    }
}
