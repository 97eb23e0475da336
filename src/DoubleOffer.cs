/*
 * Shows a timed special offer of two IAP packages and keeps its lifetime in PlayerPrefs. The first
 * start stores the current timestamp under OFFER_SHOWN. The time left is that stamp plus the
 * model's offer duration minus now. ShouldShowOffer refuses once the offer has been bought or its
 * time has run out. It also refuses after one showing per process unless the caller passes timer
 * as true. TryToShowSpecialOfferOnce also records each place key, so a given place shows the offer
 * at most once across sessions. The connector's callbacks toggle a wait overlay, pop the state
 * when a purchase flow ends and store the bought flag.
 */
using System;
using Common.Managers;
using Common.Managers.States;
using Common.Utils;
using Newtonsoft.Json;
using UniRx;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class DoubleOffer : HomeDesignState<DoubleOfferConnector>
{
    public const string OFFER_SHOWN = "event_offer_shown_time";
    public const string OFFER_BOUGHT = "event_offer_bought";
    public const string SHOWN_PLACES = "event_offer_shown_places";
    /// <summary>
    /// Static, so it outlives this state. StartState sets it and nothing in this class clears it.
    /// </summary>
    public static bool shown = false;
    /// <summary>
    /// Stays null until LoadShownPlaces runs for the first time in TryToShowSpecialOfferOnce.
    /// </summary>
    public static HashSet<string> shownPlaces;

    public override void StartState(StartParameter startParameter)
    {
        base.StartState(startParameter);
        IAPModel iapModel = Manager.Get<ModelManager>().iap;
        shown = true;

        // PlayerPrefs has no double type, so the timestamp is kept as text; the "-1" default means
        // the offer has never been shown.
        double shownTime = double.Parse(PlayerPrefs.GetString(OFFER_SHOWN, "-1"));
        
        // Only the first start records the time, so the countdown runs from the first display and
        // later showings do not extend it.
        if (shownTime == -1)
        {
            shownTime = Misc.GetTimeStampDouble();
            PlayerPrefs.SetString(OFFER_SHOWN, shownTime.ToString());
        }

        // onStart turns the wait overlay on, OnOfferBought turns it off and closes the pop-up, and
        // BoughtSuccess persists the purchase.
        connector.Init( iapModel.GetSpecialPackageOffer(0), 
                        iapModel.GetSpecialPackageOffer(1), 
                        ()=>{EnableWait(true);}, OnOfferBought, GetTimeToEndString, BoughtSuccess);
    }

    public static double GetTimeToEnd()
    {
        double shown = double.Parse(PlayerPrefs.GetString(OFFER_SHOWN, "-1"));
        // Before any showing the time to end is 0, which does not count as ended because
        // HaveTimeEnded needs a value below zero. Example: shown at 1000, offer time 3600, now
        // 4000 gives 600 seconds left.
        if (shown == -1) return 0;
        return shown + Manager.Get<ModelManager>().iap.GetSpecialOfferTime() - Misc.GetTimeStampDouble();
    }
    
    public static bool HaveTimeEnded()
    {
        return GetTimeToEnd() < 0;
    }

    public void EnableWait(bool enable)
    {
        if(connector != null && connector.waitObject != null)
            connector.waitObject.SetActive(enable);
    }

    public static double GetTimeShown()
    {
        return double.Parse( PlayerPrefs.GetString(OFFER_SHOWN, "-1") );
    }

    public static string GetTimeToEndString()
    {
        // Hours come from TotalHours, so the days of the TimeSpan fold in: 93784 seconds gives 26,
        // 3 and 4, not 2 hours.
        var timeLeft = TimeSpan.FromSeconds(GetTimeToEnd());
        return string.Format(Manager.Get<TranslationsManager>().GetText("special.offer.timeleft", "Time left: {00}:{01}:{02}!!!"), Mathf.FloorToInt((float)timeLeft.TotalHours), timeLeft.Minutes, timeLeft.Seconds);
    }

    public static bool WasOfferShown()
    {
        return GetTimeShown() != -1;
    }

    public static bool WasOfferBought()
    {
        return PlayerPrefs.GetInt(OFFER_BOUGHT, -1) == 1;
    }

    public void OnOfferBought()
    {
        EnableWait(false);
        Manager.Get<StateMachineManager>().PopState();
    }

    public void BoughtSuccess()
    {
        PlayerPrefs.SetInt(OFFER_BOUGHT, 1);
    }

    public static void TryToShowSpecialOfferOnce(string place)
    {
        if (!ShouldShowOffer())
            return;

        // The set is loaded from PlayerPrefs only once per process and then kept in the static
        // field.
        LoadShownPlaces();
        if (shownPlaces.Contains(place))
            return;

        // The place is saved before the state is pushed, so it counts as shown even if the pop-up
        // is closed immediately.
        shownPlaces.Add(place);
        SaveShownPlaces();

        Manager.Get<StateMachineManager>().PushState<DoubleOffer>();
    }

    public static void TryToShowSpecialOffer()
    {
        if (!ShouldShowOffer())
            return;
                    
        Manager.Get<StateMachineManager>().PushState<DoubleOffer>();
    }

    static void LoadShownPlaces()
    {
        if (shownPlaces == null)
        {
            string loaded = PlayerPrefs.GetString(SHOWN_PLACES, "");

            if (string.IsNullOrEmpty(loaded))
                shownPlaces = new HashSet<string>();
            else
                shownPlaces = JsonConvert.DeserializeObject<HashSet<string>>(loaded);
        }
    }
    
    static void SaveShownPlaces()
    {
        PlayerPrefs.SetString(SHOWN_PLACES, JsonConvert.SerializeObject(shownPlaces));
    }

    /// <summary>
    /// timer only bypasses the once-per-process check; a bought or expired offer is refused either
    /// way.
    /// </summary>
    public static bool ShouldShowOffer(bool timer = false)
    {
        if (WasOfferBought())
            return false;

        if (HaveTimeEnded())
            return false;

        if (shown && !timer)
            return false;

        return true;
    }
}
