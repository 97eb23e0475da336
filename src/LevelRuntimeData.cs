/*
 * Saved progress of one level: unlock and finish flags, the start-dialog flag, the chosen item
 * index for each placement slot and the set of bought categories. Changes are announced on
 * dirtyData, which LevelManager subscribes to so that it can save.
 */
using System;
using System.Collections.Generic;
using Common.Managers;
using UniRx;
using UnityEngine;

[Serializable]
public class LevelRuntimeData
{
    public Subject<LevelRuntimeData> dirtyData;
    public IObservable<LevelRuntimeData> dirtyDataEvent => dirtyData.AsObservable();

    public int index;
    public bool _unlocked;
    public bool unlocked
    {
        get => _unlocked;
        set
        {
            // Publishes only on a real change, so setting the same value again triggers no save.
            var prev = _unlocked;
            _unlocked = value;
            if (_unlocked != prev)
                dirtyData.OnNext(this);
        }
    }

    public bool _isFinished;

    public bool startDialogRun;

    public void OnStartDialog()
    {
        startDialogRun = true;
        // Publishes on every call, even when the flag was already set.
        dirtyData.OnNext(this);
    }

    public bool isFinished
    {
        get => _isFinished;
        set
        {
            var prev = _isFinished;
            _isFinished = value;
            if (_isFinished != prev)
                dirtyData.OnNext(this);
        }
    }

    public Dictionary<string, int> placedItems;

    public HashSet<string> boughtItems;

    public LevelRuntimeData()
    {
        _unlocked = false;
        _isFinished = false;
        placedItems = new Dictionary<string, int>();
        boughtItems = new HashSet<string>();
        dirtyData = new Subject<LevelRuntimeData>();
    }

    public void UnlockLevel()
    {
        unlocked = true;
    }

    public void FinishLevel()
    {
        isFinished = true;
    }

    public bool WasCategoryBought(string category)
    {
        return boughtItems.Contains(category);
    }

    public bool BuyCategory(string category, int cost)
    {
        if (String.IsNullOrEmpty(category))
            return false;

        if (boughtItems.Contains(category))
            return false;

        // Empty or already-bought categories are refused before any currency is spent; the
        // category is added only when TryToBuyCurrency succeeds.
        if (Manager.Get<CurrencyManager>().TryToBuyCurrency(cost))
        {
            boughtItems.Add(category);
            return true;
        }

        return false;
    }

    public void PlaceObject(string place, int itemIndex)
    {
        placedItems[place] = itemIndex;
        dirtyData.OnNext(this);
    }

    public int GetPlacedObject(string place)
    {
        if (placedItems.ContainsKey(place))
            return placedItems[place];

        // -1 marks a slot with nothing placed, which is the empty index that the furniture lists
        // show as their default.
        return -1;
    }
}
