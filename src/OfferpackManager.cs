using System;
using System.Collections.Generic;
using System.Linq;
using Common.Managers;
using Common.Offerpacks;
using Common.Utils;
using Newtonsoft.Json;
using Offerpacks;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The limited-time offer packs. RealInit downloads the list named by the model
/// (offerpack.modelname, a JSON array of Offerpack) from the files server. An offer is active while
/// it is switched on, today lies between its start and end dates, it is not bought, and its own
/// timer (duration seconds, started when the player first gets it) runs; an ended generic offer
/// comes back after offerpack.resetgenericks hours. offerpackChangedEvent fires when the active
/// list changes. The player's record (OfferpacksRuntime) is kept in PlayerPrefs.
/// An offer pops up by itself when a state named in offerpack.allowedstates starts, at least
/// offerpack.timebetweenpopups seconds after the last such popup and after
/// offerpack.losesbetweenpopups lost runs, and not again before its cooldown ends.
/// </summary>
public class OfferpackManager : Manager
{
    public OfferpackDownloader offerpackDownloader = new OfferpackDownloader();

    private readonly Subject<bool> offerpackChanged = new Subject<bool>();

    public IObservable<bool> offerpackChangedEvent
    {
        get { return offerpackChanged; }
    }

    private List<Offerpack> offerpacks = new List<Offerpack>();
    private List<Offerpack> activeOfferpacks = new List<Offerpack>();
    private OfferpacksRuntime runtime;
    private string[] allowedStates = new string[0];
    private int losesSinceLastPopup;
    private double lastAutomaticPopup;
    private bool stateChangeSubscribed;
    private float nextCheck;
    private bool listDownloaded;

    public override void Init()
    {
        runtime = OfferpacksRuntime.Load();
    }

    /// <summary>
    /// Called once the store is set up: downloads the offer list and starts watching the states.
    /// </summary>
    public void RealInit()
    {
        if (!stateChangeSubscribed)
        {
            stateChangeSubscribed = true;
            MonoBehaviourSingleton<UtilScript>.get.onStateChange.Subscribe(OnStateChange).AddTo(this);
            Get<AbstractIAPManager>().onPurchaseSuccesful += OnPurchaseSuccesful;
        }

        CDNDownloader.DownloadFromCDN(Get<ModelManager>().offerpacks.GetOfferpackModelName(), www =>
        {
            offerpacks = JsonConvert.DeserializeObject<List<Offerpack>>(www.text) ?? new List<Offerpack>();
            listDownloaded = true;
            Refresh();
        });
    }

    public void SetAllowedStates(string[] states)
    {
        allowedStates = states;
    }

    public List<Offerpack> GetActiveOfferpack()
    {
        return activeOfferpacks;
    }

    /// <summary>
    /// The time left of the offer, e.g. "05:12:09" or "2d 05:12:09"; empty once it has ended or for
    /// an offer the player does not have.
    /// </summary>
    public string GetTimeString(string uiq)
    {
        Offerpack offerpack = activeOfferpacks.FirstOrDefault(x => x.uiq == uiq);
        if (offerpack == null)
        {
            return "";
        }
        double secondsLeft = GetEndTime(offerpack) - Misc.GetTimeStampDouble();
        if (secondsLeft <= 0)
        {
            return "";
        }
        TimeSpan left = TimeSpan.FromSeconds(secondsLeft);
        string time = string.Format("{0:00}:{1:00}:{2:00}", left.Hours, left.Minutes, left.Seconds);
        return left.Days > 0 ? left.Days + "d " + time : time;
    }

    /// <summary>
    /// Opens the offer's window (the prefab at its layoutPrefab under Resources, on the UI canvas).
    /// An automatic popup only opens when the rules in the summary allow it.
    /// </summary>
    public void TryShowOfferpack(Offerpack offerpack, bool automatic)
    {
        if (offerpack == null)
        {
            return;
        }
        if (automatic)
        {
            double now = Misc.GetTimeStampDouble();
            OfferpackModel model = Get<ModelManager>().offerpacks;
            if (now < lastAutomaticPopup + model.GetTimeBetween() || losesSinceLastPopup < model.GetLosesBetween())
            {
                return;
            }
            if (runtime.lastOfferpackShown == offerpack.uiq && now < runtime.cooldownEnd)
            {
                return;
            }
            lastAutomaticPopup = now;
            losesSinceLastPopup = 0;
        }

        runtime.currrentOfferPack = offerpack.uiq;
        runtime.AtShow(offerpack);

        GameObject layout = Resources.Load<GameObject>(offerpack.layoutPrefab);
        if (layout == null)
        {
            Debug.LogErrorFormat("No layout {0} for offerpack {1}", offerpack.layoutPrefab, offerpack.uiq);
            return;
        }
        GameObject window = Instantiate(layout, Get<CanvasManager>().canvas.transform, false);
        window.name = offerpack.gameobjectName;
        window.transform.SetAsLastSibling();

        // The window's tiles sell the offer's packages in order, through the shop's purchase path
        // (a tile with no package hides itself); it closes when a purchase ends or on its
        // closeOfferpack button.
        PackageShopItem[] tiles = window.GetComponentsInChildren<PackageShopItem>(true);
        for (int i = 0; i < tiles.Length; i++)
        {
            tiles[i].Init(offerpack.CreatePackage(i), "offerpack", () => { }, () => Destroy(window), null, false);
        }
        Transform close = window.transform.Find("closeOfferpack");
        if (close != null)
        {
            close.GetComponent<Button>().AddClickListener(() => Destroy(window));
        }
    }

    /// <summary>
    /// A lost run counts towards the next automatic popup.
    /// </summary>
    public void AtLose()
    {
        losesSinceLastPopup++;
    }

    /// <summary>
    /// Ends the first active offer's timer now (a developer button), so the next offer takes its place.
    /// </summary>
    public void EndCurrentOfferpack()
    {
        if (!listDownloaded)
        {
            return;
        }
        Offerpack offerpack = activeOfferpacks.FirstOrDefault();
        if (offerpack == null)
        {
            return;
        }
        runtime.offerpacksEnds[offerpack.uiq] = new OfferpackRuntime(Misc.GetTimeStampDouble() - offerpack.GetDuration(), offerpack.uiq);
        Refresh();
    }

    private void Update()
    {
        // Timers run out between the other events, so the active list is checked each second.
        if (listDownloaded && Time.unscaledTime >= nextCheck)
        {
            nextCheck = Time.unscaledTime + 1f;
            Refresh();
        }
    }

    private void OnStateChange(string stateName)
    {
        if (allowedStates.Contains(stateName))
        {
            TryShowOfferpack(activeOfferpacks.FirstOrDefault(), true);
        }
    }

    private void OnPurchaseSuccesful(object sender, AbstractIAPManager.ProductEvent e)
    {
        string productId = e.product.definition.id;
        Offerpack offerpack = offerpacks.FirstOrDefault(x => x.iapId != null && x.iapId.Contains(productId));
        if (offerpack != null && !runtime.boughtOfferpacks.Contains(offerpack.uiq))
        {
            runtime.AtBuy(offerpack.uiq, offerpack.isGeneric);
            runtime.Save();
            Refresh();
        }
    }

    private double GetEndTime(Offerpack offerpack)
    {
        OfferpackRuntime started;
        double end = runtime.offerpacksEnds.TryGetValue(offerpack.uiq, out started)
            ? started.timeStarted + offerpack.GetDuration()
            : double.MaxValue;
        return Math.Min(end, offerpack.endDate.ConvertToTimestamp());
    }

    /// <summary>
    /// Works out the active offers, starting the timer of each one the player gets for the first
    /// time, and tells the listeners when the list changed.
    /// </summary>
    private void Refresh()
    {
        runtime.TryToResetGenerics(Get<ModelManager>().offerpacks.GetHoursToResetGenericks() * 3600);

        double now = Misc.GetTimeStampDouble();
        bool changedRecord = false;
        List<Offerpack> active = new List<Offerpack>();
        foreach (Offerpack offerpack in offerpacks.OrderByDescending(x => x.priority))
        {
            if (!offerpack.isActive || runtime.boughtOfferpacks.Contains(offerpack.uiq)
                || now < offerpack.startDate.ConvertToTimestamp() || now >= offerpack.endDate.ConvertToTimestamp())
            {
                continue;
            }
            if (!runtime.offerpacksEnds.ContainsKey(offerpack.uiq))
            {
                // Also a generic offer whose end record was reset: it starts again.
                runtime.offerpacksEnds[offerpack.uiq] = new OfferpackRuntime(now, offerpack.uiq);
                runtime.endedOfferpacks.Remove(offerpack.uiq);
                if (!runtime.activeOfferpacks.Contains(offerpack.uiq))
                {
                    runtime.activeOfferpacks.Add(offerpack.uiq);
                }
                changedRecord = true;
            }
            if (now < GetEndTime(offerpack))
            {
                active.Add(offerpack);
            }
            else if (!runtime.endedOfferpacks.Contains(offerpack.uiq))
            {
                runtime.endedOfferpacks.Add(offerpack.uiq);
                if (offerpack.isGeneric)
                {
                    runtime.endedGenericks.Add(offerpack.uiq);
                }
                changedRecord = true;
            }
        }
        if (changedRecord)
        {
            runtime.Save();
        }

        if (!active.SequenceEqual(activeOfferpacks))
        {
            activeOfferpacks = active;
            offerpackChanged.OnNext(true);
        }
    }
}
