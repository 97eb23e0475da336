/*
 * Tracks lives as currentEnergy and currentTimer, the timestamp of the next refill, both
 * ReactiveProperties persisted to PlayerPrefs through Save. Update adds one energy per elapsed
 * refill period up to the maximum, catching up over several periods after a pause. Infinite energy
 * is stored as an end timestamp, and while it lies in the future DecreaseEnergy does nothing.
 * Every energy write also sends a OneSignal tag, and TryToUseEnergy schedules a refill
 * notification.
 */
using Common.Managers;
using UnityEngine;
using Common.Utils;
using UniRx;

public class EnergyManager : Manager
{
    public ReactiveProperty<int> currentEnergy;
    public ReactiveProperty<double> currentTimer;
    public Sprite infEnergyIcon;

    private const string ENERGY_KEY = "energy_value";

    private const string ENERGY_TIME_KEY = "energy_time";

    private const string ENERGY_KEY_NOTIFICATION = "energy.notification";
    private const string ENERGY_INFINITE_END_KEY = "energy_infinite_end";

    private int _energy
    {
        get => PlayerPrefs.GetInt(ENERGY_KEY, GetStartingEnergy());
        set
        {
            // The tag is pushed on every save, even when the value is unchanged.
            Get<OneSignalManager>().AddTag("player.energy", value.ToString());

            PlayerPrefs.SetInt(ENERGY_KEY, value);
        }
    }

    private double _energytime
    {
        // With no stored time the default is now, so the timer is already due on the next Update
        // and energy rises by one right away, capped at the maximum.
        get => double.Parse(PlayerPrefs.GetString(ENERGY_TIME_KEY, Misc.GetTimeStampDouble().ToString()));
        set => PlayerPrefs.SetString(ENERGY_TIME_KEY, value.ToString());
    }

    /// <summary>
    /// The setter also refills energy to max and saves it. The default of -1 means infinite
    /// energy was never granted.
    /// </summary>
    private double infinity_end
    {
        get => double.Parse(PlayerPrefs.GetString(ENERGY_INFINITE_END_KEY, "-1"));
        set
        {
           currentEnergy.Value = GetMaxEnergy();
            Save();
            PlayerPrefs.SetString(ENERGY_INFINITE_END_KEY, value.ToString());
        }
    }
    public override void Init()
    {
        currentEnergy = new ReactiveProperty<int>(_energy);
        currentTimer = new ReactiveProperty<double>(_energytime);
    }

    public void Save()
    {
        _energy = currentEnergy.Value;
        _energytime = currentTimer.Value;
    }

    public string GetEnergyString()
    {

        return currentEnergy.Value.ToString();
    }

    public bool IsEnergyInfinite()
    {
        return infinity_end > Misc.GetTimeStampDouble();
    }

    public void SetInfiniteEnergySec(int seconds)
    {
        if (IsEnergyInfinite())
        {
            // An active period is extended from its current end; for example, 100 s left plus 3600
            // gives 3700 s. Both branches go through the setter, which also refills energy.
            infinity_end += seconds;
            return;
        }

        infinity_end = Misc.GetTimeStampDouble() + seconds;
    }

    public void SetInfiniteEnergy(float hours)
    {
        // Hours become whole seconds, truncated; for example, 1.5 hours gives 5400.
        SetInfiniteEnergySec((int)(hours * 3600));
    }

    public void SetInfiniteEnergy()
    {
        SetInfiniteEnergySec((int)Get<ModelManager>().energy.infiniteEnergyTime);
    }

    public System.TimeSpan GetTimeToInfinityEnd()
    {
        // Negative when the period has ended or was never granted (end of -1).
        return System.TimeSpan.FromSeconds(infinity_end - Misc.GetTimeStampDouble());
    }

    public System.TimeSpan GetTimeToEnergy()
    {
        return System.TimeSpan.FromSeconds(currentTimer.Value - Misc.GetTimeStampDouble());
    }

    public bool isEnergyMax()
    {
        return currentEnergy.Value == GetMaxEnergy();
    }

    void Update()
    {
        bool shouldSave = false;

        // For example, with a refill time of 600, a timer of 1000 and now at 2300, the loop runs
        // three times (to 1600, 2200 and 2800) and adds up to three energy. The timer keeps
        // advancing even at max, so it always ends in the future.
        while (currentTimer.Value < Misc.GetTimeStampDouble())
        {
            currentTimer.Value = currentTimer.Value + GetRecoveryTime();
            int newEnergyValue = Mathf.Min(currentEnergy.Value + 1, GetMaxEnergy());

            if (currentEnergy.Value != newEnergyValue)
            {
                currentEnergy.Value = newEnergyValue;
            }

            shouldSave = true;
        }

        if (shouldSave)
        {
            Save();
        }
    }

    public void Clear()
    {
        currentEnergy.Value = 0;
        Save();
    }

    public void DecreaseEnergy()
    {
        if (IsEnergyInfinite())
        {
            return;
        }

        if (currentEnergy.Value > 0)
        {
            currentEnergy.Value--;
        }

        Save();
    }

    public bool TryToUseEnergy()
    {
        if (!CanUseEnergy())
        {
            return false;
        }

        DecreaseEnergy();

        // No notification is scheduled when the last energy was just spent; DecreaseEnergy has
        // already saved, and this saves again.
        if (currentEnergy.Value != 0)
        {
            ScheduleEnergyNotification();
        }

        Save();
        return true;
    }

    /// <summary>
    /// Saves at once, so a life given back is kept over a restart.
    /// </summary>
    public void AddEnergy()
    {
        if (!isEnergyMax())
        {
            currentEnergy.Value++;
        }
        Save();
    }

    public void AddEnergy(int toAdd)
    {
        currentEnergy.Value = Mathf.Min(currentEnergy.Value + toAdd, GetMaxEnergy());
        Save();
    }


    public bool CanUseEnergy()
    {
        return currentEnergy.Value > 0;
    }

    public int GetStartingEnergy()
    {
        return Manager.Get<ModelManager>().energy.startEnergy;
    }

    public int GetMaxEnergy()
    {
        return Manager.Get<ModelManager>().energy.maxEnergy;
    }

    public double GetRecoveryTime()
    {
        return Manager.Get<ModelManager>().energy.refillTime;
    }

    public void ScheduleEnergyNotification()
    {
        // Delay is refill time times missing energy; for example, 600 s with a max of 5 and 3
        // current gives 1200 s.
        float scheduleTime = (float)GetRecoveryTime() * (GetMaxEnergy() - currentEnergy.Value);
        Debug.LogFormat("Schedule notfication for: {0}", scheduleTime);

        Get<OneSignalManager>().ScheduleNotification(scheduleTime,
                                                         Manager.Get<Common.Managers.TranslationsManager>()
                                                                .GetText("energy.push.title", "Energy recovered"),
                                                         Manager.Get<Common.Managers.TranslationsManager>()
                                                                .GetText("energy.push.body", "Your energy was recovered!"),
														 ENERGY_KEY_NOTIFICATION);
    }
}
