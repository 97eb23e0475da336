/*
 * An energy shop popup offering two purchases paid in hard currency: an energy refill or infinite
 * energy. Init sets the translated labels and prices, wires the buttons and plays Show. A
 * successful purchase closes the popup through CloseWithAnimation, which pops the state only after
 * the hide animation has had time to play.
 */
using Common.Managers;
using Common.Managers.States.UI;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace States
{
	public class HPShopConnector : UIConnector
	{
		public MultipleText headerText;

		public Button energyForHC;
		public Button infiniteEnergy;
		public Button closeButton;

		public TextMeshProUGUI energyHCText;
		public TextMeshProUGUI infinityText;

		public MultipleText energyCostText;
		public MultipleText infinityCostText;

		/// <summary>
		/// Pops the state 0.5 seconds after the Hide trigger is set. AddTo(this) drops the pending
		/// pop if this object is destroyed first.
		/// </summary>
		void CloseWithAnimation()
		{
			GetComponent<Animator>().SetTrigger("Hide");

			Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(l =>
			{
				Manager.Get<StateMachineManager>().PopState();
			}).AddTo(this);
		}

		public void Init()
		{
			closeButton.AddClickListener(() =>
			{
				CloseWithAnimation();
			});

			// The whole length in hours reaches the label, e.g. 37.5 for 37 hours 30 minutes.
			TimeSpan ts = TimeSpan.FromSeconds(Manager.Get<ModelManager>().energy.infiniteEnergyTime);

			energyHCText.SetText(Manager.Get<Common.Managers.TranslationsManager>().GetText("shop.energy.refiil", "REFILL"));
			infinityText.SetText(string.Format(Manager.Get<Common.Managers.TranslationsManager>().GetText("shop.energy.infinity", "{0}hrs"), ts.TotalHours));

			headerText.SetText(Manager.Get<Common.Managers.TranslationsManager>().GetText("shop.energy.header", "MORE LIFE"));

			energyCostText.text = Manager.Get<ModelManager>().energy.energyCost.ToString();
			infinityCostText.text = Manager.Get<ModelManager>().energy.infiniteEnergyCost.ToString();

			// The refill button is hidden while energy is already at its maximum. Its visibility
			// is set only here, not updated while the popup is open.
			energyForHC.gameObject.SetActive(!Manager.Get<EnergyManager>().isEnergyMax());

			energyForHC.AddClickListener(() =>
			{
				// Energy is added only if the hard-currency payment succeeds. On failure the
				// no-diamonds popup is shown with a callback that ignores its result.
				if (Manager.Get<CurrencyManager>().TryToBuyHardCurrency(Manager.Get<ModelManager>().energy.energyCost))
				{
					Manager.Get<EnergyManager>().AddEnergy(Manager.Get<ModelManager>().energy.refillCount);
					
					CloseWithAnimation();
				}
				else
				{
					Manager.Get<ContentManager>().ShowNoDiamonds((bool value) => { });
				}
			});

			infiniteEnergy.AddClickListener(() =>
			{
				if (Manager.Get<CurrencyManager>().TryToBuyHardCurrency(Manager.Get<ModelManager>().energy.infiniteEnergyCost))
				{
					Manager.Get<EnergyManager>().SetInfiniteEnergy();

					CloseWithAnimation();
				}
				else
				{
					Manager.Get<ContentManager>().ShowNoDiamonds((bool value) => { });
				}
			});

			GetComponent<Animator>().SetTrigger("Show");
		}

	}
}
