/*
 * Shows a booster's icon and owned count. When the count is zero or below, it swaps the count for
 * an ad icon. A foreground layer can cover the button and hides the ad icon while shown. Clicks
 * reach the supplied action only while the match rule is in Wait mode.
 */
using System;
using Common.Managers;
using Common.Managers.Analytics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BoosterCounterButton : MonoBehaviour
{
    public Image icon;
    public Button button;
    public TextMeshProUGUI text;
    public Image adIcon;
    public GameObject counters;
    public Image forgroundLayer;
    public bool clicked = false;
    
    public string boosterName;
    public GameObject counter;

    public void Init(string boosterName, Sprite sprite, Action buttonAction) {
        icon.sprite = sprite;

        this.boosterName = boosterName;
        
        // Clicks in any other playing mode are ignored, so boosters can't be triggered mid-move.
        button.AddClickListener(() => {
            if (SessionInfo.current.rule.GetMode() == PlayingMode.Wait)
                buttonAction();
        });
        
        UpdateText();
        EnableForground(false);
    }

    public void EnableForground(bool enable) {
        forgroundLayer.gameObject.SetActive(enable);
        // Turning the overlay off recomputes the ad icon from the current count instead of
        // restoring a saved state.
        if (enable)
            adIcon.gameObject.SetActive(false);
        else
            CheckAdIcon();
        
    }
    
    public void CheckAdIcon() {

        // The ad icon and the counter and text are mutually exclusive.
        var enable = Manager.Get<BoosterManager>().GetBoosterCount(boosterName) <= 0;
        adIcon.gameObject.SetActive(enable);
        counter.gameObject.SetActive(!enable);
        text.gameObject.SetActive(!enable);
    }

    
    public void UpdateText() {
        // Nothing updates until Init has set a name.
        if (String.IsNullOrEmpty(boosterName))
            return;

        CheckAdIcon();
        
        text.text = Manager.Get<BoosterManager>().GetBoosterCount(boosterName).ToString();
    }


}
