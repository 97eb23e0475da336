/*
 * Tracks the player's progress through timed events. EventData records, for one event, which days
 * are unlocked and finished and whether the reward has been consumed. EventManager keeps a list of
 * these serialized to JSON in PlayerPrefs, and once InitEvents has applied server data it also
 * sends the list through PlayerDataManager. Init loads the list and selects the Christmas entry,
 * creating one from eventList when it is missing. LoadDay picks the map for a day, and FinishLevel
 * marks that day finished when the map reports completion.
 */
using Common.Managers;
using Common.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using UnityEngine;

public class EventData
{
    public string eventName;
    public int days;
    public bool unlocked;
    public bool rewardConsumed;
    public DateTime dateUnlocked;
    public HashSet<int> daysUnlocked;
    public HashSet<int> daysFinished;

    public bool IsEventFinished()
    {
        // Compares counts only, not which days are in the set.
        return days == daysFinished.Count;
    }

    public bool HasUnfinishedDays()
    {
        // Counts only, so this relies on finished days being a subset of unlocked ones.
        return daysUnlocked.Count > daysFinished.Count;
    }

    public bool IsRewardAvailable()
    {
        return IsEventFinished() && !rewardConsumed;
    }

    public void ConsumeReward()
    {
        rewardConsumed = true;
    }

    public void UnlockDay(int day)
    {
        daysUnlocked.Add(day);
    }

    public bool IsDayFinished(int day)
    {
        return daysFinished.Contains(day);
    }

    public bool IsDayUnlocked(int day)
    {
        return daysUnlocked.Contains(day);
    }
}


public class EventManager : Manager
{
    private const string KEY_EVENT_DATA = "event.data.";

    public EventList eventList;

    public EventMap currentEventMap { get; private set; }
    public EventData currentEventData { get; private set; }

    List<EventData> eventsData;

    /// <summary>
    /// The same converter is used for serializing and deserializing, so stored dates are read back
    /// with this format.
    /// </summary>
    IsoDateTimeConverter dateTimeConverter = new IsoDateTimeConverter() { DateTimeFormat = format };
    const string format = "yyyy/MM/ddTHH:mm:ss";

    public int requiredLevel = 24;

    private bool IsDataValid
    {
        // Stays false until InitEvents runs; SaveData sends to the server only when it is true.
        get { return PlayerPrefs.GetInt(KEY_EVENT_DATA + "valid", 0) != 0; }
        set { PlayerPrefs.SetInt(KEY_EVENT_DATA + "valid", value ? 1 : 0); }
    }

    public DateTime CurrentEventStartDate => eventList.startDate;
    public DateTime CurrentEventEndDate => eventList.endDate;

    public override void Init()
    {
        LoadDataFromPrefs();
        // The name is fixed here, while a newly created entry takes eventList.eventName, so the
        // two must match for the lookup to find it next time.
        LoadEvent("Christmas");
    }

    private void FinishDay(int day)
    {
        currentEventData.daysFinished.Add(day);
    }

    public bool IsEventFinished()
    {
        return currentEventData.IsEventFinished();
    }

    public bool HasUnfinishedDays()
    {
        return currentEventData.HasUnfinishedDays();
    }

    public bool IsCurrentDayFinished()
    {
        return currentEventData.IsDayFinished(currentEventMap.day);
    }

    public void LoadEvent(string eventName)
    {
        if (eventsData != null)
        {
            // FirstOrDefault yields null when no entry has this name, which leads to creation
            // below.
            var eventData = eventsData
                .FirstOrDefault(data => data.eventName == eventName);

            currentEventData = eventData;
        }

        if (currentEventData == null)
        {
            currentEventData = CreateEventData(eventList);
            eventsData.Add(currentEventData);
        }

        SaveData();
    }

    public void ResetEvent()
    {
        currentEventData.eventName = eventList.eventName;
        currentEventData.days = eventList.eventMaps.Length;
        currentEventData.unlocked = true;
        currentEventData.rewardConsumed = false;
        // Resets to only day 0 unlocked, dated now; nothing is saved here.
        currentEventData.dateUnlocked = DateTime.Now;
        currentEventData.daysUnlocked = new HashSet<int>() { 0 };
        currentEventData.daysFinished = new HashSet<int>();
    }

    public int GetFirstNotFinishedDay()
    {
        // Requires at least one unlocked, unfinished day, since Min on an empty sequence throws
        // InvalidOperationException.
        return currentEventData.daysUnlocked
                               .Where(day => !currentEventData.daysFinished.Contains(day))
                               .Min();
    }

    public void LoadDay(int day)
    {
        // Sets a per-day key, built as the event name, a dot and the day, to 1 the first time the
        // day is loaded.
        if (PlayerPrefs.GetInt(currentEventData.eventName + "." + day, 0) == 0)
        {
            PlayerPrefs.SetInt(currentEventData.eventName + "." + day, 1);
        }

        currentEventMap = eventList.GetEventMap(day);
        currentEventMap.Init(currentEventData.eventName, day);
    }

    /// <summary>
    /// Unlike SaveData, this sends to PlayerDataManager even before IsDataValid is set.
    /// </summary>
    public void ForceSaveData()
    {
        var data = GetEventsData();
        PlayerPrefs.SetString(KEY_EVENT_DATA + "events", data);
        Manager.Get<PlayerDataManager>().SaveEventsData(data);
    }

    public void SaveData()
    {
        var data = GetEventsData();
        PlayerPrefs.SetString(KEY_EVENT_DATA + "events", data);

        if (IsDataValid)
        {
            Manager.Get<PlayerDataManager>().SaveEventsData(data);
        }
    }

    void LoadDataFromPrefs()
    {
        var data = PlayerPrefs.GetString(KEY_EVENT_DATA + "events", "");
        if (data.IsNOTNullOrEmpty())
        {
            eventsData = JsonConvert.DeserializeObject<List<EventData>>(data, dateTimeConverter);
        }
        else
        {
            eventsData = new List<EventData>();
        }
    }

    public void UnlockToday()
    {
        // For example, with the latest unlocked day at 2, unlocked on the 1st, the end date is the
        // 3rd. If now is the 5th at noon, day 4 is unlocked, never a day past the last. Skipped
        // days are not added, and nothing is saved.
        var endDate = currentEventData.dateUnlocked.AddDays(currentEventData.daysUnlocked.Max());
        if (DateTime.Now > endDate)
        {
            int difference = (DateTime.Now - endDate).Days;
            currentEventData.UnlockDay(Math.Min(currentEventData.daysUnlocked.Max() + difference, eventList.eventMaps.Length - 1));
        }
    }

    public void UnlockDay(int day)
    {
        currentEventData.UnlockDay(day);
        SaveData();
    }

    public EventData CreateEventData(EventList eventList)
    {
        var day = DateTime.Now;

        // Unlocked only when the local time lies strictly between the list's start and end dates.
        bool isUnlocked = day > eventList.startDate && day < eventList.endDate;

        return new EventData()
        {
            eventName = eventList.eventName,
            days = eventList.eventMaps.Length,
            unlocked = isUnlocked,
            rewardConsumed = false,
            dateUnlocked = day,
            daysUnlocked = new HashSet<int>() { 0 },
            daysFinished = new HashSet<int>()
        };
    }

    public LevelDesign GetCurrentLevelDesign()
    {
        // Parses the current level's text asset as XML and also stores the result in
        // LevelDesign.selected.
        var xmlData = LevelDesign.selected = LevelDesign.Deserialize(XDocument.Parse(currentEventMap.GetCurrentLevelAsset().text).Root);
        return xmlData;
    }

    public bool FinishLevel()
    {
        if (currentEventMap.FinishLevel())
        {
            // Not saved here; a later SaveData or ForceSaveData persists it.
            currentEventData.daysFinished.Add(currentEventMap.day);
            return true;
        }

        return false;
    }

    string GetEventsData()
    {
        return Regex.Unescape(JsonConvert.SerializeObject(eventsData, dateTimeConverter));
    }

    public EventData GetEventData(string eventName)
    {
        // An empty list returns null early, the same result FirstOrDefault would give.
        if (eventsData.Count <= 0)
        {
            return null;
        }

        return eventsData.FirstOrDefault(data => data.eventName == eventName);
    }

    public void InitEvents(string events)
    {
        if (events.IsNullOrEmpty())
        {
            eventsData = new List<EventData>();
        }
        else
        {
            // Unreadable server JSON falls back to an empty list, which the SaveData below writes
            // over the local prefs.
            try
            {
                eventsData = JsonConvert.DeserializeObject<List<EventData>>(events, dateTimeConverter);
            }
            catch (Exception)
            {
                eventsData = new List<EventData>();
            }
        }

        // Runs before IsDataValid is set, so the first call writes prefs only; later SaveData
        // calls also send.
        SaveData();

        IsDataValid = true;
    }

    public bool HasEvent(int index)
    {
        return index >= 0 && index < eventList.eventMaps.Length;
    }
}
