/*
 * Holds the event lobby's buttons, texts and scene references, and builds its day buttons. Init
 * fills days with one instantiated representation per place, and SelectDay marks one of them. The
 * Fx methods animate the coin and diamond counters once their stream effects finish.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Common.Managers;
using Common.Managers.States.UI;
using System;

namespace States
{
    public class EventLobbyStateConnector : UIConnector
    {
        [Header("Buttons")]
        public Button backButton;
        public Button playButton;
        public Button settings;
        [Header("Dev Buttons")]
        public Button resetProgress;
        public Button getDiorama;
        
        [Header("Texts")]
        public MultipleText levelCounter;
        public TextMeshProUGUI tutorial;
        [Header("References")]
        public GameObject[] places;
        public GameObject[] disableOnPause;
        public GameObject energyInfinite;
        public GameObject energyMax;
        public GameObject energyTimer;
        public GameObject coinTextHolder;
        public GameObject diamondTextHolder;
        public GameObject blockInput;
        public Image background;
        public EventChestPanel eventChestPanel;
        public ProgressSlider progressSlider;
        public DioramaRepresentation dioramaRepresentation;
        public StreamCoinFx coinStreamFx;
        public StreamCoinFx diamondsFx;
        public OpenOfferpack offerpack;
        public Image[] checkpoints;
        public Image[] lights;
        public EventDayRepresentation[] days;

        public void Init(EventDayRepresentation eventDayRepresentation, EventData eventData, Action<int> onClick, Action<int> onUnlock, Action<int, bool> raiseDayReadyForUpdate)
        {
            // Rebuilt on each Init, one per place; index i is given to each as its day number,
            // along with the click, paid unlock and free unlock callbacks.
            days = new EventDayRepresentation[places.Length];
            for (int i = 0; i < places.Length; i++)
            {
                days[i] = Instantiate(eventDayRepresentation.gameObject, places[i].transform)
                    .GetComponent<EventDayRepresentation>();
                days[i].Init(i, eventData, onClick, onUnlock, raiseDayReadyForUpdate);
            }
            
        }

        public void SelectDay(int day)
        {
            // Clears every selection first so exactly one day is marked; day must be a valid index
            // into days.
            foreach(var current in days)
            {
                current.Selected(false);
            }
            
            days[day].Selected(true);
        }

        public void UpdateLevelCounter(int number)
        {
            levelCounter.text = number.ToString();
        }

        public void ActivateCoinFx()
        {
            // When the stream ends, the counter counts up from before the last gain to now:
            // currency 150 with a last gain of 30 animates from 120 to 150, and a sound plays.
            coinStreamFx.Init(() => {
                // CAUTION you transmit to Components real Scene Objects, not game prefabs or some scene prefab
                CoinCounterAnimation.Animate(coinTextHolder, Manager.Get<CurrencyManager>().currency.Value - Manager.Get<CurrencyManager>().currencyLastGain, Manager.Get<CurrencyManager>().currency.Value);
                AudioAssistant.Shot("CoinFX");
            } );
        }

        public void ActivateDiamondsFx()
        {
            // Same count-up for hard currency, on diamondTextHolder.
            diamondsFx.Init(() => { CoinCounterAnimation.Animate(diamondTextHolder, Manager.Get<CurrencyManager>().hardCurrency.Value - Manager.Get<CurrencyManager>().hardCurrencyLastGain ,Manager.Get<CurrencyManager>().hardCurrency.Value); AudioAssistant.Shot("CoinFX"); }, 0.3f);
        }
    }
}
