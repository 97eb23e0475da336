/*
 * The in-game HUD connector: Init wires each button and the background touch catcher to callbacks
 * passed in by the gameplay state, sets up the child panels, and starts the minigame button's
 * repeating bump. The state then drives the HUD through the public methods: showing or hiding
 * children, starting currency fly effects, observing the blende's animator, and swapping to the
 * item panel. The currency effects read the CurrencyManager only when an effect's completion
 * callback fires, not when the effect starts.
 */
namespace States {
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Common.Managers.States.UI;
using Common.Managers;
using UniRx;
using System;
using UniRx.Triggers;

public class GameplayConnector : UIConnector
{

	public Button minigameBtn;
	public Button runAIBtn;

	public Button runDialogButton;
	public Button toLevelChangeBtn;
	public Button openDevSettings;
	public Button clearDataBtn;

	public Button settings;

	public ItemChooserPanel itemPanel;
	public BuyButtons buyButtons;
	public Common.GameUI.SimpleRepeatButton clickCatcher;

	public GameObject blende;

	public MultipleText levelText;

	public StreamCoinFx coinStreamFx;

	public StreamCoinFx diamondsFx;

	public GameObject genericFxParent;
	public StreamCoinFx[] genericFx;

	public GameObject coinTextHolder;
	public GameObject diamondTextHolder;
	public GameObject devButtonsParent;
	public GameObject levelCompleted;
	public GameObject energyInfinite;
	public GameObject energyMax;
	public GameObject energyTimer;

	public ChestPanel chestPanel;
	public HardIndicator hardIndicator;
	public OfferpackButtonsPanel offerpack;
	public GameObject liveOps;
	public SocialButton socialButton;
	public FakeSocialButton fakeSocialButton;

	[HideInInspector]
	public GameObject blockInputInstance;

	/// <summary>
	/// The finger index that clickCatcher passes is ignored, so down, stay and up from any finger
	/// reach the same three callbacks. Each call adds another set of listeners and starts another
	/// bump timer.
	/// </summary>
	public void Init(System.Action<bool> minigameAction, System.Action runAI, System.Action runDialog, System.Action<LevelChooserStart> toLevelChange, System.Action onDownBackground,
		System.Action onMove, System.Action onClickAtBackground)
	{
		// The minigame button always calls minigameAction with false, and the level-change button
		// always passes null.
		minigameBtn.AddClickListener(() =>
		{
			minigameAction(false);
		});
		runAIBtn.AddClickListener(runAI);
		runDialogButton.AddClickListener(runDialog);
		toLevelChangeBtn.AddClickListener(() =>
		{
			toLevelChange(null);
		});
		// Despite its name, this button ends the current offerpack.
		openDevSettings.AddClickListener(() =>
		{
			Manager.Get<OfferpackManager>().EndCurrentOfferpack();
		});
		clearDataBtn.AddClickListener(() =>
		{
			UtilScript.ClearThings();
		});

		settings.AddClickListener(() =>
		{
			Manager.Get<StateMachineManager>().PushState<SettingsState>();
		});

		clickCatcher.onFingerDown = (int finger) =>
		{
			onDownBackground();
		};
		clickCatcher.onFingerStay = (int finger) =>
		{
			onMove();
		};
		clickCatcher.onFingerUp = (int finger) =>
		{
			onClickAtBackground();
		};
		itemPanel.gameObject.SetActive(false);

		chestPanel.Init();
		hardIndicator.Init();
		blende.SetActive(true);

		offerpack.Init();

		AnimatePlay();
	}

	/// <summary>
	/// Read only when AnimatePlay runs, so changing it later does not affect a timer that is
	/// already running.
	/// </summary>
	public float intervalOfMinigameBump = 30;

	/// <summary>
	/// Returns without a timer if the minigame button has no Animator below it. Otherwise the
	/// animator's Speed is set to 0.5 and Bump fires every intervalOfMinigameBump seconds.
	/// AddTo(this) disposes the timer when this object is destroyed.
	/// </summary>
	public void AnimatePlay()
	{
		var animState = minigameBtn.GetComponentInChildren<Animator>();
		if (animState == null)
			return;

		animState.SetFloat("Speed", 0.5f);

		Observable.Interval(TimeSpan.FromSeconds(intervalOfMinigameBump)).Subscribe(l => {
			animState.SetTrigger("Bump");
		}).AddTo(this);
	}

	/// <summary>
	/// Toggles every direct child except blende, so the blende keeps its own active state.
	/// </summary>
	public void EnableChildren(bool enable)
	{
		for (var i = 0; i < transform.childCount; i++)
		{
			if (blende.gameObject == transform.GetChild(i).gameObject)
			{
				continue;
			}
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
		// The counter runs from the balance before the last gain up to the current balance. For
		// example, a currency of 150 with a currencyLastGain of 50 counts from 100 to 150.
		coinStreamFx.Init(() =>
		{
			CoinCounterAnimation.Animate(coinTextHolder, Manager.Get<CurrencyManager>().currency.Value - Manager.Get<CurrencyManager>().currencyLastGain, Manager.Get<CurrencyManager>().currency.Value);
			AudioAssistant.Shot("CoinFX");
		}, 0f);

	}

	public void ActivateDiamondsFx()
	{
		diamondsFx.Init(() =>
		{
			CoinCounterAnimation.Animate(diamondTextHolder, Manager.Get<CurrencyManager>().hardCurrency.Value - Manager.Get<CurrencyManager>().hardCurrencyLastGain, Manager.Get<CurrencyManager>().hardCurrency.Value);
			AudioAssistant.Shot("CoinFX");
		}, 0.3f);
	}

	/// <summary>
	/// Next slot in the genericFx pool, reused round-robin.
	/// </summary>
	int genericIndex = 0;

	/// <summary>
	/// Whatever the sprite, the completion callback runs the optional action and then animates the
	/// diamond counter. genericFx must hold at least one effect, or the index and the modulo fail.
	/// </summary>
	public void ActivateGenericFx(Sprite sprite, Vector3 start, Vector3 target, Action action)
	{
		genericFx[genericIndex].Init(() =>
		{
			if (action != null)
				action();
			CoinCounterAnimation.Animate(diamondTextHolder, Manager.Get<CurrencyManager>().hardCurrency.Value - Manager.Get<CurrencyManager>().hardCurrencyLastGain, Manager.Get<CurrencyManager>().hardCurrency.Value);
			AudioAssistant.Shot("CoinFX");
		}, 0.3f, sprite, start, target);
		// Wraps the slot index. With three effects the slots go 0, 1, 2, 0.
		genericIndex = (genericIndex + 1) % genericFx.Length;
	}

	/// <summary>
	/// Every state the blende's animator enters is forwarded, and only its AnimatorStateInfo is
	/// passed on.
	/// </summary>
	public void AddToObservableOnBlende(Action<AnimatorStateInfo> onBlendeAnimation)
	{
		blende.AddStateMachineObserableEnter(info =>
		{
			onBlendeAnimation(info.StateInfo);
		});
	}

	/// <summary>
	/// The panel is activated before its Show trigger is set, and the HUD's own animator is sent
	/// Hide at the same time.
	/// </summary>
	public void ShowItemPanel()
	{
		itemPanel.gameObject.SetActive(true);
		itemPanel.gameObject.GetComponent<Animator>().SetTrigger("Show");
		GetComponent<Animator>().SetTrigger("Hide");
	}
}
}
