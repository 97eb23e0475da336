/*
 * Holds the game's booster catalogue, decides which boosters are unlocked at a given level, and
 * opens booster shop popups. It keeps the player's owned and used count per booster in
 * PlayerPrefs. Init builds the name lookup and the unlock-level table from the inspector lists, so
 * it has to run before any lookup. The two count dictionaries load lazily through properties on
 * first access and are saved together on every change, with an optional push to the player data
 * manager. Running a booster is handed to the BoosterAssistant coroutine once the player owns at
 * least one.
 */
using Common.Managers;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Newtonsoft.Json;
using Yurowm.GameCore;
using System;

public class BoosterManager : Manager
{
    public List<IBooster> listOfBoosters;

    public Dictionary<string, IBooster> boosterByName;

    /// <summary>
    /// Parallel to enabledLevel: enabledLevel[i] is the level at which boosterName[i] unlocks, and
    /// Init reads them index by index.
    /// </summary>
    public List<string> boosterName;
    public List<int> enabledLevel;
    public List<IBooster> listOfPassiveBoosters;

    /// <summary>
    /// Parallel to listOfPassiveBoosters, giving the unlock level of each passive booster by index.
    /// </summary>
    public List<int> passiveBoostersEnabledLevel;
    public GameObject boosterShopPrefab;
    public GameObject passiveBoosterShopPrefab;
    public GameObject levelNotEnoughPrefab;

    /// <summary>
    /// Both sets are filled in Init; WhatItIs checks the active set first, so a name present in
    /// both counts as active.
    /// </summary>
    public HashSet<string> setPassiveBoosters = new HashSet<string>();
    public HashSet<string> setActiveBoosters = new HashSet<string>();

    /// <summary>
    /// Owned count per booster name; null until first read through playerBoosters, which loads it
    /// from PlayerPrefs.
    /// </summary>
    Dictionary<string, int> _playerBoosters;
    /// <summary>
    /// Use count per booster name, read by the most-used and least-used queries.
    /// </summary>
    Dictionary<string, int> _usedBoosters;
    /// <summary>
    /// Unlock level per booster name; a booster missing here counts as unlocked from the start and
    /// reports level 0.
    /// </summary>
    Dictionary<string, int> boosterLevelEnabled = new Dictionary<string, int>();

    Dictionary<string, int> playerBoosters
    {
        get
        {
            if (_playerBoosters == null)
                LoadPlayerData();
            return _playerBoosters;
        }
    }
    Dictionary<string, int> usedBoosters
    {
        get
        {
            if (_usedBoosters == null)
                LoadUsedBoosters();
            return _usedBoosters;
        }
    }
    public override void Init()
    {
        boosterByName = new Dictionary<string, IBooster>();
        listOfBoosters.ForEach(booster =>
        {
            // A later entry with the same name replaces an earlier one, so passive boosters
            // overwrite active ones of the same name.
            boosterByName[booster.name] = booster;
        });

        listOfPassiveBoosters.ForEach(booster =>
        {
            boosterByName[booster.name] = booster;
        });

        for (int i = 0; i < boosterName.Count; i++)
        {
            boosterLevelEnabled[boosterName[i]] = enabledLevel[i];
            setActiveBoosters.Add(boosterName[i]);
        }

        for (int i = 0; i < listOfPassiveBoosters.Count; i++)
        {
            boosterLevelEnabled[listOfPassiveBoosters[i].name] = passiveBoostersEnabledLevel[i];
            setPassiveBoosters.Add(listOfPassiveBoosters[i].name);
        }

    }
    public BoosterType WhatItIs(string name)
    {
        if (setActiveBoosters.Contains(name))
            return BoosterType.Active;
        if (setPassiveBoosters.Contains(name))
            return BoosterType.Passive;
        return BoosterType.None;
    }
    public List<IBooster> GetEnabledBoosters(int level)
    {
        return GetUnlockedBoosters(listOfBoosters, level);
    }
    public List<IBooster> GetEnabledPassiveBoosters(int level)
    {
        return GetUnlockedBoosters(listOfPassiveBoosters, level);
    }
    public int GetLevelBoosterUnlocked(IBooster booster)
    {
        if (boosterLevelEnabled.ContainsKey(booster.name))
            return boosterLevelEnabled[booster.name];
        return 0;
    }
    /// <summary>
    /// Keeps list order. A booster is included when its unlock level is at most level, or when it
    /// is still locked but has any owned entry (even a count of 0) and the minigame model allows
    /// showing owned boosters. For example, a booster unlocking at 10 appears at level 7 only in
    /// that second case.
    /// </summary>
    List<IBooster> GetUnlockedBoosters(List<IBooster> boosters, int level)
    {
        List<IBooster> boostersList = new List<IBooster>();
        var showOwned = Get<ModelManager>().minigame.ShowOwnedBoosters();
        foreach (var booster in boosters)
        {
            if (boosterLevelEnabled.ContainsKey(booster.name))
            {
                if (boosterLevelEnabled[booster.name] <= level)
                {
                    boostersList.Add(booster);
                }
                else if (playerBoosters.ContainsKey(booster.name) && showOwned)
                {
                    boostersList.Add(booster);
                }
            }
            else
            {
                boostersList.Add(booster);
            }
        }
        return boostersList;
    }

    public void ShowBoosterShop(IBooster booster, Action onFinish)
    {
        ShowShop(boosterShopPrefab, booster, onFinish);
    }
    public void ShowPassiveBoosterShop(IBooster booster, Action onFinish)
    {
        ShowShop(passiveBoosterShopPrefab, booster, onFinish);
    }
    public void ShowShop(GameObject prefab, IBooster booster, Action onFinish)
    {
        // Lowers the game camera depth while the popup is open and restores it to 1 when the shop
        // reports it is finished, before the optional callback.
        GameCamera.camera.depth = 0.75f;
        GameObject shop = Instantiate(prefab, Get<CanvasManager>().canvas.transform);
        shop.transform.localScale = Vector3.one;
        shop.GetComponentInChildren<BoosterShop>().Init(booster, () =>
        {
            GameCamera.camera.depth = 1f;

            if (onFinish != null)
                onFinish();
        });
    }
    public void ShowLevelNotEnough(IBooster booster, int level)
    {
        GameCamera.camera.depth = 0.75f;
        GameObject shop = Instantiate(levelNotEnoughPrefab, Get<CanvasManager>().canvas.transform);
        shop.transform.localScale = Vector3.one;
        // Restores the camera the same way, but this popup gives the caller no finish callback.
        shop.GetComponentInChildren<LevelNotEnough>().Init(booster, level, () =>
        {
            GameCamera.camera.depth = 1f;
        });
    }
    public string RandomEnabledBooster()
    {
        // Picks from the active boosters unlocked at the level currently shown and returns its
        // name.
        return GetEnabledBoosters(Get<MinigameManager>().GetLevelNumberToShow()).GetRandomItem().name;
    }
    void LoadUsedBoosters()
    {
        var data = PlayerPrefs.GetString("player.boosters.used", null);
        _usedBoosters = TryToLoad(data);
        // With no stored usage, every active booster name starts at 0, so the most-used and
        // least-used queries have entries to compare.
        if (_usedBoosters.Count == 0)
        {
            foreach (var item in boosterName)
            {
                _usedBoosters[item] = 0;
            }
        }
    }
    void LoadPlayerData()
    {
        // Missing or empty data gives an empty dictionary through TryToLoad.
        var data = PlayerPrefs.GetString("player.boosters", null);
        _playerBoosters = TryToLoad(data);
    }

    /// <summary>
    /// Resets every active booster to 0 owned, drops any other entries such as passive ones, then
    /// saves locally and remotely.
    /// </summary>
    public void Clear()
    {
        _playerBoosters = new Dictionary<string, int>();
        foreach (string item in boosterName)
        {
            _playerBoosters[item] = 0;
        }
        Save(true);
    }

    /// <summary>
    /// Replaces the owned counts with the given JSON without saving it.
    /// </summary>
    public void ForceLoadPlayerBoosters(string data)
    {
        _playerBoosters = TryToLoad(data);
    }
    /// <summary>
    /// Gives an empty dictionary for null or empty input, or when the JSON deserialises to null;
    /// malformed JSON throws from JsonConvert.
    /// </summary>
    public Dictionary<string, int> TryToLoad(string data)
    {
        Dictionary<string, int> outData = null;

        if (!string.IsNullOrEmpty(data))
            outData = JsonConvert.DeserializeObject<Dictionary<string, int>>(data);

        if (outData == null)
            outData = new Dictionary<string, int>();
        return outData;
    }
    /// <summary>
    /// Serialising through the properties loads either dictionary first if it has not been read
    /// yet. The remote save runs only when asked for and when a PlayerDataManager is registered.
    /// </summary>
    public void Save(bool sendSave)
    {
        PlayerPrefs.SetString("player.boosters", GetPlayerBoosterJson());
        PlayerPrefs.SetString("player.boosters.used", GetBoosterUsedJson());
        if (sendSave && Contains<PlayerDataManager>())
            Get<PlayerDataManager>().SaveBoosters();
    }

    public string GetBoosterUsedJson()
    {
        return Serialize(usedBoosters);
    }

    public string GetPlayerBoosterJson()
    {
        return Serialize(playerBoosters);
    }
    string Serialize(Dictionary<string, int> dict)
    {
        return JsonConvert.SerializeObject(dict);
    }

    public IBooster GetBoosterByName(string name)
    {
        return boosterByName.GetValue(name);
    }

    public Sprite GetBoosterIcon(string name)
    {
        var booster = GetBoosterByName(name);
        return booster != null ? booster.icon : null;
    }
    /// <summary>
    /// A booster with no entry gets the model's default count, looked up by lower-cased name; that
    /// value is stored and saved, so the default applies only on the first read.
    /// </summary>
    public int GetBoosterCount(string booster)
    {
        if (!playerBoosters.ContainsKey(booster))
        {
            playerBoosters[booster] = Get<ModelManager>().minigame.GetDefaultBoosterNumber(booster.ToLower());
            Save(true);
        }
        return playerBoosters[booster];
    }
    public bool CanUseBooster(string booster)
    {
        // Unlike GetBoosterCount, this creates no default entry, so a booster that was never
        // counted reports false.
        return playerBoosters.ContainsKey(booster) && playerBoosters[booster] > 0;
    }
    public void AddEachBooster(int count)
    {
        foreach (var item in boosterByName)
            AddBooster(item.Key, count);
    }
    public void UseBooster(string booster)
    {
        // Owned goes down by one and used goes up by one, creating entries when absent; the owned
        // count is not checked here.
        playerBoosters.AddToValueOrCreate(booster, -1);

        usedBoosters.AddToValueOrCreate(booster, 1);
        Save(true);
    }
    public void AddBooster(string booster, int count)
    {
        playerBoosters.AddToValueOrCreate(booster, count);
        Save(true);
    }
    public void CancelBooster()
    {
        MonoBehaviourAssistant<BoosterAssistant>.main.Cancel();
    }

    public bool IsBoosterActive(string boosterName)
    {
        // Compares with the assistant's current booster name, case-sensitively.
        return MonoBehaviourAssistant<BoosterAssistant>.main.GetCurrentBoosterName().Equals(boosterName);
    }

    public void TryToRunBooster(string name)
    {
        if (!CanUseBooster(name))
            return;
        var booster = GetBoosterByName(name);
        if (booster == null)
            return;
        // Returns silently when none are owned or the name is unknown; otherwise the run coroutine
        // is started on CorutineProvider's object.
        CorutineProvider.instance.StartCoroutine(MonoBehaviourAssistant<BoosterAssistant>.main.Run(booster));
    }

    /// <summary>
    /// On a tie the first entry enumerated wins, and with no entries the result is an empty string.
    /// </summary>
    public string GetMostUsedBooster()
    {
        int currentMax = -1;
        string key = "";
        foreach (var item in usedBoosters)
        {
            if (item.Value > currentMax)
            {
                key = item.Key;
                currentMax = item.Value;
            }
        }
        return key;
    }

    public string GetRandomBooster()
    {
        return boosterName.GetRandomItem();
    }

    /// <summary>
    /// Mirrors GetMostUsedBooster with the lowest count; ties keep the first entry enumerated.
    /// </summary>
    public string GetLeastUsedBooster()
    {
        int currentMin = int.MaxValue;
        string key = "";
        foreach (var item in usedBoosters)
        {
            if (item.Value < currentMin)
            {
                key = item.Key;
                currentMin = item.Value;
            }
        }
        return key;
    }

    public string GetBoosterTitle(string name)
    {
        // The translation key is the lower-cased name plus ".title", with the raw name passed as
        // the second argument.
        return Get<TranslationsManager>().GetText($"{name.ToLower()}.title", name);
    }

    public string GetBoosterDescription(string name)
    {
        return Get<TranslationsManager>().GetText($"{name.ToLower()}.description", name);
    }
    /// <summary>
    /// Active boosters only, in inspector order.
    /// </summary>
    public List<string> GetBoosterNames()
    {
        List<string> names = new List<string>();
        foreach (var booster in listOfBoosters)
        {
            names.Add(booster.name);
        }
        return names;
    }
}
