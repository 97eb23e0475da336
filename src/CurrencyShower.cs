/*
 * Shows the CurrencyManager's currency in the TextMeshProUGUI on this object. It updates live
 * through a subscription made in Start and tied to the GameObject's lifetime, or on demand as the
 * current value or the value before the last gain.
 */
using System;
using Common.Managers;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyShower : MonoBehaviour {
    TextMeshProUGUI _textComponent;
    TextMeshProUGUI textComponent
        => _textComponent ? _textComponent : _textComponent = GetComponent<TextMeshProUGUI>();

    public bool subscribeToEvent = true;

    void Start() {
        if (textComponent != null && subscribeToEvent) {
            CurrencyManager manager = Manager.Get<CurrencyManager>();
            manager.currency.Subscribe((int i) => { textComponent.SetText(i.ToString()); }).AddTo(gameObject);
        }
    }

    public void SetFakeValue() {
        if (textComponent != null) {
            int currentValue = Manager.Get<CurrencyManager>().currency.Value;
            int previousValue = Manager.Get<CurrencyManager>().currencyLastGain;
            
            // With currency 150 and a last gain of 50 this shows 100.
            textComponent.SetText((currentValue - previousValue).ToString());
        }
    }
    
    public void SetCurrentValue() {
        if (textComponent != null) {
            textComponent.SetText(Manager.Get<CurrencyManager>().currency.Value.ToString());
        }
    }
}
