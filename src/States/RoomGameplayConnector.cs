/*
 * Holds the room screen's UI references and wires them for gameplay. Init attaches the button
 * callbacks, hides the item panel and initializes the chest, hard-indicator and offer-pack panels.
 * It also shows the blende and starts the periodic bump on the minigame button. The caller drives
 * the rest: AnimateStart re-enables the children and plays Show, the currency effects count
 * balances up after a gain, and ShowItemPanel swaps this screen for the item panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

namespace States
{
	public class RoomGameplayConnector: Common.Managers.States.UI.UIConnector
	{
		
		[SerializeField] public GameObject room;
		
		[SerializeField] public Button minigameBtn;
		[SerializeField] public Button runAIBtn;
		[SerializeField] public Button runDialogButton;
		[SerializeField] public Button toLevelChangeBtn;
		[SerializeField] public Button openDevSettings;
		[SerializeField] public Button clearDataBtn;
		[SerializeField] public Button settings;
		[SerializeField] public ItemChooserPanel itemPanel;
		[SerializeField] public BuyButtons buyButtons;
		[SerializeField] public GameObject blende;
		[SerializeField] public MultipleText levelText;
		[SerializeField] public StreamCoinFx coinStreamFx;
		[SerializeField] public StreamCoinFx diamondsFx;
		[SerializeField] public GameObject coinTextHolder;
		[SerializeField] public GameObject diamondTextHolder;
		[SerializeField] public GameObject devButtonsParent;
		[SerializeField] public GameObject levelCompleted;
		[SerializeField] public GameObject energyInfinite;
		[SerializeField] public GameObject energyMax;
		[SerializeField] public GameObject energyTimer;
		[SerializeField] public ChestPanel chestPanel;
		[SerializeField] public HardIndicator hardIndicator;
		[SerializeField] public OfferpackButtonsPanel offerpack;
		
		/// <summary>
		/// Seconds between "Bump" triggers on the minigame button's animator.
		/// </summary>
		private float intervalOfMinigameBump = 30f;

        public void Init(Action<bool> minigameAction, Action runAI, Action runDialog, Action onDownBackground, Action<AnimatorStateInfo> onBlendeAnimation)
        {
	        // The minigame button always passes false to the minigame callback.
	        minigameBtn.AddClickListener(() => minigameAction(false));
	        runAIBtn.AddClickListener(runAI);
		    runDialogButton.AddClickListener(runDialog);
	        
	        openDevSettings.AddClickListener(() =>
	        {
		        Common.Managers.Manager.Get<OfferpackManager>().EndCurrentOfferpack();
	        });
		    clearDataBtn.AddClickListener(() =>
		    {
			    UtilScript.ClearThings();
		    });

		    itemPanel.gameObject.SetActive(false);
	        
	        chestPanel.Init();
	        hardIndicator.Init();
	        blende.SetActive(true);
	        offerpack.Init();

	        AnimatePlay();
        }

        public void AnimatePlay()
        {
	        Animator animator = minigameBtn.GetComponentInChildren<Animator>();
	        // Without an Animator under the minigame button, no bump timer is started.
	        if(animator == null) return;
	        
	        animator.SetFloat("Speed", 0.5f);
	        // Fires "Bump" every 30 seconds. AddTo ties the subscription to this component, so it
	        // stops when the component is destroyed.
	        Observable.Interval(TimeSpan.FromSeconds(intervalOfMinigameBump)).Subscribe(l =>
	        {
		        animator.SetTrigger("Bump");
	        }).AddTo(this);
        }
        
        public void EnableChildren(bool enable)
        {
	        for (int i = 0; i < transform.childCount; i++)
	        {
		        // The blende is skipped, so toggling the UI leaves its visibility as it is.
		        if(blende.gameObject == transform.GetChild(i).gameObject) continue;
		        transform.GetChild(i).gameObject.SetActive(enable);
	        }
        }
        
        public void AnimateStart()
        {
	        EnableChildren(true);
	        GetComponent<Animator>().SetTrigger("Show");
        }

        public void ActivateCoinFx()
        {
	        coinStreamFx.Init(() =>
	        {
		        // Counts up from the balance before the last gain to the current balance. For
		        // example, currency 150 with a last gain of 50 animates from 100 to 150.
		        CoinCounterAnimation.Animate(
			        coinTextHolder,
			        Common.Managers.Manager.Get<CurrencyManager>().currency.Value - Common.Managers.Manager.Get<CurrencyManager>().currencyLastGain,
			        Common.Managers.Manager.Get<CurrencyManager>().currency.Value);
		        
		        AudioAssistant.Shot("CoinFX");
	        });
        }
        
        public void ActivateDiamondsFx()
        {
	        diamondsFx.Init(() =>
	        {
		        // Same count-up for hard currency, using hardCurrencyLastGain; this stream's Init
		        // also receives 0.3.
		        CoinCounterAnimation.Animate(
			        diamondTextHolder,
			        Common.Managers.Manager.Get<CurrencyManager>().hardCurrency.Value - Common.Managers.Manager.Get<CurrencyManager>().hardCurrencyLastGain,
			        Common.Managers.Manager.Get<CurrencyManager>().hardCurrency.Value);
		        
		        AudioAssistant.Shot("CoinFX");
	        }, 0.3f);
        }

        public void AddToObservableOnBlende(Action<AnimatorStateInfo> onBlendeAnimation)
        {
	        // Hands the blende animator's state info to the callback each time one of its states
	        // is entered.
	        blende.AddStateMachineObserableEnter(info => onBlendeAnimation(info.StateInfo));
        }

        public void ShowItemPanel()
        {
	        itemPanel.gameObject.SetActive(true);
	        // The panel and this screen are animated through their own animators: the panel gets
	        // Show and this screen gets Hide.
	        itemPanel.gameObject.GetComponent<Animator>().SetTrigger("Show");
	        GetComponent<Animator>().SetTrigger("Hide");
        }
	}
}
