/*
 * Keeps three balances (soft, hard and clapper) as ReactiveProperty values that the UI can
 * observe, backed by PlayerPrefs. Init loads them from prefs, falling back to the model's starting
 * amounts when a key is missing. Save writes all three, optionally forwards them through
 * PlayerDataManager, and sets a flag that stops SetStartingCurrency from changing balances
 * afterwards. The Add methods record the last gain, report a LiveOps goal and save. The TryToBuy
 * methods check, deduct and save, or return false, optionally showing a not-enough-coins overlay.
 */
using Common.Managers;
using UnityEngine;
using UniRx;

public class CurrencyManager : Manager
{
    private const string HARD_CURRENCY_KEY = "hard_currency_value";

    private const string CURRENCY_KEY = "currency_value";

    private const string CLAPPER_KEY = "clapper_value";

    private const string SHOWN_NOT_ENOUGH = "currency_not_enough";
    private const string WAS_MONEY_USED = "was_money_ever_shown";

    /// <summary>
    /// Last-gain fields hold the amount most recently passed to the matching Add call; spending
    /// claps passes a negative value, so clapperLastGain can be negative.
    /// </summary>
    [HideInInspector]
    public int currencyLastGain = 0;
    [HideInInspector]
    public int hardCurrencyLastGain = 0;
    [HideInInspector]
    public int clapperLastGain = 0;

    public ReactiveProperty<int> currency;
    public ReactiveProperty<int> hardCurrency;
    public ReactiveProperty<int> clapperCurrency;

    public Sprite softSprite;
    public Sprite hardSprite;
    public Sprite clapperSprite;

	public TextOverlayContent textOverlayContent;

    private int _currency
    {
        // The model default is used only while the key is absent, so until the first Save each
        // read returns the current starting value.
        get => PlayerPrefs.GetInt(CURRENCY_KEY, GetStartingCurrency());
        set => PlayerPrefs.SetInt(CURRENCY_KEY, value);
    }

    private int _hardCurrency
    {
        get => PlayerPrefs.GetInt(HARD_CURRENCY_KEY, GetStartingHardCurrency());
        set => PlayerPrefs.SetInt(HARD_CURRENCY_KEY, value);
    }

    private int _clapper
    {
        get => PlayerPrefs.GetInt(CLAPPER_KEY, GetStartingClapper());
        set => PlayerPrefs.SetInt(CLAPPER_KEY, value);
    }

    private bool wasCurrencyUsed
    {
        get => PlayerPrefs.GetInt(WAS_MONEY_USED, 0) == 1;
        set => PlayerPrefs.SetInt(WAS_MONEY_USED, value ? 1 : 0);
    }

    private bool wasDialogShown
    {
        get => PlayerPrefs.GetInt(SHOWN_NOT_ENOUGH, 0) == 1;
        set => PlayerPrefs.SetInt(SHOWN_NOT_ENOUGH, value ? 1 : 0);
    }

    public override void Init()
    {
        currency = new ReactiveProperty<int>(_currency);
        hardCurrency = new ReactiveProperty<int>(_hardCurrency);
        clapperCurrency = new ReactiveProperty<int>(_clapper);
    }

    /// <summary>
    /// Writes all three balances, sends them to the server when sendSave is set and that manager
    /// is registered, and marks currency as used.
    /// </summary>
    public void Save(bool sendSave)
    {
        _currency = currency.Value;
        _hardCurrency = hardCurrency.Value;
        _clapper = clapperCurrency.Value;

        if (sendSave && Manager.Contains<PlayerDataManager>())
        {
            Manager.Get<PlayerDataManager>().SaveCurrency();
        }

        // Once set, this flag is never cleared here, so every later SetStartingCurrency call
        // returns without changing anything.
        wasCurrencyUsed = true;
    }

    public void Clear()
    {
        // Only soft and hard balances are reset; the clapper balance is left as it is.
        currency.Value = 0;
        hardCurrency.Value = 0;
        Save(true);
    }

    public void SetStartingCurrency(int sc, int hc, int clapper)
    {
        // Starting values apply only before any Save has run; the Save below is local only and
        // then sets the flag, so this works at most once.
        if (wasCurrencyUsed)
        {
            return;
        }

        currency.Value = sc;
        hardCurrency.Value = hc;
        clapperCurrency.Value = clapper;
        Save(false);
    }

    public void AddCurrency(int value)
    {
        currencyLastGain = value;
        currency.Value += value;
        Manager.Get<LiveOpsManager>().AddGoal("SoftCurrency", value);
        Save(true);
    }

    public bool HaveEnoughCurrency(int value)
    {
        // A value equal to the balance counts as enough.
        return value <= currency.Value;
    }

    public bool TryToBuyCurrency(int value, bool showText = true)
    {
        // For example, with a balance of 50, a price of 60 returns false and leaves the balance
        // unchanged, while a price of 50 leaves 0.
        if (value > currency.Value)
        {
            if (showText)
            {
                ShowNoMoney();
            }

            return false;
        }

        currency.Value -= value;
        Save(true);
        return true;
    }

    public void AddHardCurrency(int value)
    {
        hardCurrencyLastGain = value;
        hardCurrency.Value += value;
        Manager.Get<LiveOpsManager>().AddGoal("HardCurrency", value);
        Save(true);
    }

    public bool HaveEnoughHardCurrency(int value)
    {
        return value <= hardCurrency.Value;
    }

    /// <summary>
    /// Unlike the soft-currency version, no overlay is shown unless requested.
    /// </summary>
    public bool TryToBuyHardCurrency(int value, bool showText = false)
    {
        if (value > hardCurrency.Value)
        {
            if (showText)
            {
                ShowNoMoney();
            }

            return false;
        }

        hardCurrency.Value -= value;
        Save(true);
        return true;
    }

    public void AddClapper(int value = 1)
    {
        clapperLastGain = value;
        clapperCurrency.Value += value;
        Manager.Get<LiveOpsManager>().AddGoal("Clapper", value);
        Save(true);
    }

    public bool HasEnoughClapperCurrency(int value)
    {
        return value <= clapperCurrency.Value;
    }

    public void TryToSpendClapps(int claps, System.Action<bool> onFinish)
    {
        if (HasEnoughClapperCurrency(claps))
        {
            // Spending is done as a negative gain, so LiveOps also receives a negative Clapper
            // goal; for example, 3 claps from 5 leaves 2.
            AddClapper(-claps);
            onFinish(true);
        }
        else
        {
            // The shortfall is passed on: needing 5 with 2 in hand passes 3.
            ShowNoClaps(claps - clapperCurrency.Value, onFinish);
        }
    }

    public void ShowNoClaps(int needed, System.Action<bool> onFinish)
    {
        _ = Manager.Get<ModelManager>().currency.clapperCost;
    }

    public void ShowBuyClapsForHC() { }

    public void ShowNoMoney()
    {
        Manager.Get<OverlayManager>().ShowTextOverlayContent(
                    Manager.Get<Common.Managers.TranslationsManager>().GetText("gameplay.popup.nomoney", "Not enough coins!"), null);
    }

    public int GetStartingCurrency()
    {
        return Manager.Get<ModelManager>().currency.startCurrency;
    }

    public int GetStartingHardCurrency()
    {
        return Manager.Get<ModelManager>().currency.startHardCurrency;
    }

    public int GetStartingClapper()
    {
        return Manager.Get<ModelManager>().currency.startClapper;
    }
}
