/*
 * Shows CurrencyManager's hard currency in the attached text, kept live by a subscription or set
 * on demand by the two setters.
 */
using Common.Managers;
using TMPro;
using UniRx;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class HardCurrencyShower : MonoBehaviour
{
    private TextMeshProUGUI _textComponent;
    /// <summary>
    /// Cached lazily; RequireComponent keeps the component present.
    /// </summary>
    private TextMeshProUGUI textComponent
    {
        get
        {
            if (_textComponent == null)
            {
                _textComponent = GetComponent<TextMeshProUGUI>();
            }
            return _textComponent;
        }
    }

    public bool subscribeToEvent = true;

    private void Start()
    {
        if (textComponent != null && subscribeToEvent)
        {
            // AddTo(gameObject) disposes the subscription on destroy; later emissions overwrite
            // text set by the setters.
            Manager.Get<CurrencyManager>().hardCurrency.Subscribe(i => { textComponent.SetText(i.ToString()); }).AddTo(gameObject);
        }
    }

    public void SetFakeValue()
    {
        if (textComponent != null)
        {
            var currentStorage = Manager.Get<CurrencyManager>().hardCurrency.Value;
            var lastStorage = Manager.Get<CurrencyManager>().hardCurrencyLastGain;
            // Shows the amount before the last gain: 120 held with a last gain of 20 shows 100.
            textComponent.SetText((currentStorage - lastStorage).ToString());
        }
    }

    public void SetCurrentValue()
    {
        if (textComponent != null)
        {
            textComponent.SetText(Manager.Get<CurrencyManager>().hardCurrency.Value.ToString());
        }
    }


}
