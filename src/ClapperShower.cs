/*
 * Shows the clapper currency in a TextMeshPro text on the same object, either live through a
 * subscription to the currency's reactive value or on demand through the two setters.
 */
using System;
using Common.Managers;
using TMPro;
using UniRx;
using UnityEngine;

public class ClapperShower : MonoBehaviour
{
	private TextMeshProUGUI _textComponent;

	/// <summary>
	/// Looks up the component once and caches it; it stays null if there is none, and each caller
	/// checks for that.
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

	private void Start()
	{
		if (textComponent != null && subscribeToEvent)
		{
			CurrencyManager manager = Common.Managers.Manager.Get<CurrencyManager>();
			manager.clapperCurrency.Subscribe(delegate(int i)
			{
				textComponent.SetText(i.ToString());
			}).AddTo(gameObject);
		}
	}

	/// <summary>
	/// Shows the balance before the last gain, so 120 with a last gain of 20 shows 100;
	/// SetCurrentValue then shows the full amount.
	/// </summary>
	public void SetFakeValue()
	{
		if (textComponent != null)
		{
			CurrencyManager manager = Common.Managers.Manager.Get<CurrencyManager>();
			int current = manager.clapperCurrency.Value;
			int last = manager.clapperLastGain;
			textComponent.SetText((current - last).ToString());
		}
	}

	public void SetCurrentValue()
	{
		if (textComponent != null)
		{
			textComponent.SetText(Common.Managers.Manager.Get<CurrencyManager>().clapperCurrency.Value.ToString());
		}
	}

	public bool subscribeToEvent = true;
}
