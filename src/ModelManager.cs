using System;
using System.Collections.Generic;
using Common;
using Common.Managers;
using Common.Model;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;

public class ModelManager : AbstractModelManager
{
    /// <summary>
    /// In seconds: 24 * 60 * 60 = 86400, one day between forced model downloads.
    /// </summary>
    public int refreshTime = 24 * 60 * 60;

    public const string KEY_TIMESTAMP_SAVE = "KEY_TIMESTAMP_SAVE";

    public TimeBasedRateUsReminderModule timeBasedRateUs;
    public GlobalBannerModule globalBanner;
    public SeeOtherGamesModule sog;
    public AdsFreeModule adsFree;
    public IOSAppURLModule iOSAppURL;

    public CurrencyModel currency;
    public EnergyModel energy;
    public ItemModel items;
    public MinigameModel minigame;
    public IAPModel iap;
    public LevelsModel levels;
    public DioramasModel dioramas;
    public ChestModel chest;
    public PlayerSkillModel skill;
    public PassiveBoostersModel passiveBoosters;
    public RateUsModel rateUs;
    public OfferpackModel offerpacks;
    public EventModel events;
    public DownloadModel download;
    public SocialModel social;

    public bool shouldRefreshModel;
    private DateTime settingsDownloadedTime;

    public double timeToRefresh
    {
        // PlayerPrefs has no double type, so the deadline is stored as a string. The default "0"
        // means a device with no saved deadline counts as already due.
        get { return double.Parse(PlayerPrefs.GetString(KEY_TIMESTAMP_SAVE, "0")); }
    }

    public void SetRefreshTime()
    {
        // Next deadline = current timestamp + refreshTime.
        PlayerPrefs.SetString(KEY_TIMESTAMP_SAVE, (Common.Utils.Misc.GetTimeStampDouble() + refreshTime).ToString());
    }

    protected override int modelVersion
    {
        get { return 0; }
    }

    public override void Init()
    {
        base.Init();

        // Checks the deadline every 600 seconds (10 minutes). AddTo ends the subscription when
        // this component is destroyed.
        Observable.Interval(TimeSpan.FromSeconds(600))
            .Subscribe(l => CheckModelDownloaded())
            .AddTo(this);

        settingsDownloadedTime = DateTime.Now;
    }

    /// <summary>
    /// Unity passes true when the app gains focus, so this re-downloads on return once two hours
    /// have passed since the last download.
    /// </summary>
    void OnApplicationFocus(bool pause)
    {
        if (pause)
        {
            if ((DateTime.Now - settingsDownloadedTime).TotalHours >= 2)
            {
                Debug.LogError("Refresh");
                RefreshModel();
                settingsDownloadedTime = DateTime.Now;
            }
        }
    }

    private void RefreshModel()
    {
        // Cancels any download still running before safeModel is replaced, so an older callback
        // can't assign settings afterwards.
        StopAllCoroutines();
        var connectionManager = Manager.Get<ConnectionInfoManager>();
        safeModel = new SafeModel(connectionManager.gameName, connectionManager.GetUrl("model"), modelDescription, modelMode, forbiddenToLogFromSafeModel);
        safeModel.StartDownloadFromServer(this, () =>
        {
            // Every module gets the new settings before ModelDownloaded runs, which also pushes
            // the refresh deadline forward.
            foreach (var modelModule in Modules)
            {
                modelModule.AssignSettings(safeModel.settings);
            }

            ModelDownloaded();
        });
    }

    void CheckModelDownloaded()
    {
        if (timeToRefresh < Common.Utils.Misc.GetTimeStampDouble())
        {
            StopCoroutinesAndDownload();
        }
    }

    public override bool ModelCheck()
    {
        // Always passes, so a downloaded model is never rejected here.
        return true;
    }

    protected override List<ModelModule> ConstructModelModules()
    {
        // Each entry also assigns its public field, so those fields are null until this list is
        // built.
        return new List<ModelModule>()
        {
            (timeBasedRateUs = new TimeBasedRateUsReminderModule()),
            (sog = new SeeOtherGamesModule()),
            (adsFree = new AdsFreeModule()),
            (iOSAppURL = new IOSAppURLModule()),
            (currency = new CurrencyModel()),
            (energy = new EnergyModel()),
            (items = new ItemModel()),
            (minigame = new MinigameModel()),
            (iap = new IAPModel()),
            (levels = new LevelsModel()),
            (chest = new ChestModel()),
            (skill = new PlayerSkillModel()),
            (passiveBoosters = new PassiveBoostersModel()),
            (rateUs = new RateUsModel()),
            (dioramas = new DioramasModel()),
            (offerpacks = new OfferpackModel()),
            (events = new EventModel()),
            (download = new DownloadModel()),
            (social = new SocialModel()),
            (globalBanner = new GlobalBannerModule())
        };
    }

    protected override void ModelDownloaded()
    {
        base.ModelDownloaded();
        // After every successful download, the deadline moves one refreshTime ahead.
        SetRefreshTime();
    }
}
