/*
 * Loads level assets from a resource list and keeps the player's per-level progress in a
 * dictionary saved as JSON under LEVELS_SAVE_KEY in PlayerPrefs. Levels load lazily through
 * GetLevel or, after Init, one per frame. The first load of each level subscribes to its progress
 * dirtyData, so changes published there are written back by SaveLevels. LoadPlayerLevels can
 * replace the progress from a JSON string, and Reset wipes it and runs Init again.
 */
using System.Collections;
using System.Collections.Generic;
using Common.Managers;
using Newtonsoft.Json;
using UniRx;
using UnityEngine;

public class LevelManager : Manager
{
    public const string LEVELS_SAVE_KEY = "levels_save_key";
    public LevelThingsContainer levelThings;
    public LevelRepBase activeLevel;
    public string lastLevelPath;
    public ResourcesList levelsToLoad;
    public Dictionary<int, LevelData> levels;
    private Dictionary<int, LevelRuntimeData> _playerLevels;
    public Dictionary<int, LevelRuntimeData> playerLevels
    {
        get
        {
            // Loaded from PlayerPrefs on first use, falling back to an empty dictionary when
            // loading yields null.
            if (_playerLevels == null)
                _playerLevels = LoadLevels();

            if (_playerLevels == null)
                _playerLevels = new Dictionary<int, LevelRuntimeData>();

            return _playerLevels;
        }
    }

    public override void Init()
    {
        // lastLevelPath is appended when missing, so it takes the last index.
        if (!levelsToLoad.resources.Contains(lastLevelPath))
            levelsToLoad.resources.Add(lastLevelPath);

        levels = new Dictionary<int, LevelData>(levelsToLoad.resources.Count);
        _playerLevels = LoadLevels();

        StartCoroutine(PreloadAllLevels());
    }

    private IEnumerator PreloadAllLevels()
    {
        // Loading one level per frame after an initial wait spreads the cost over several frames.
        yield return new WaitForEndOfFrame();
        var counter = 0;
        foreach (var resource in levelsToLoad.resources)
        {
            LoadLevelFromResources(counter);
            counter++;
            yield return new WaitForEndOfFrame();
        }
    }

    private LevelData LoadLevelFromResources(int index)
    {
        if (!levels.ContainsKey(index))
        {
            var level = levelsToLoad.LoadAt(index) as LevelData;
            // Only the first load of an index sets available and subscribes, because the asset is
            // cached afterwards.
            level.available = Manager.Get<ModelManager>().dioramas.IsDioramaEnabled(level.name);
            level.data.dirtyData.Subscribe(OnLevelDirty);

            levels[index] = level;
        }

        if (index == 0)
        {
            // Level 0 is unlocked on each lookup; level.data above creates its entry when the
            // level is first loaded.
            playerLevels[0].unlocked = true;
        }

        return levels[index];
    }

    public LevelRuntimeData GetPlayerLevel(int index)
    {
        if (!playerLevels.ContainsKey(index))
        {
            // Unknown indices get fresh, locked progress, which is written only once something
            // marks it dirty.
            playerLevels[index] = new LevelRuntimeData();
            Debug.Log("reset of placing data");
        }

        return playerLevels[index];
    }

    private void OnLevelDirty(LevelRuntimeData levelData)
    {
        SaveLevels();
    }

    public int GetLevelCount()
    {
        return levelsToLoad.resources.Count;
    }

    public void EnableCurrentLevel(bool enable)
    {
        // A canvas room (activeLevel, set by the room chooser) stands in for the 3D one.
        (activeLevel != null ? activeLevel : levelThings.GetActiveLevel()).gameObject.SetActive(enable);
        levelThings.levelCamera.gameObject.SetActive(enable);
    }

    public int GetUnlockedLevels()
    {
        var counter = 0;
        foreach (var pair in levels)
        {
            if (playerLevels.ContainsKey(pair.Value.index) && playerLevels[pair.Value.index].unlocked)
                counter++;
        }

        return counter;
    }

    public string GetUnlockedLevelName()
    {
        // The unlocked count minus one is used as an index, so 3 unlocked levels give the name of
        // level 2.
        var index = GetUnlockedLevels() - 1;

        if (levels.ContainsKey(index))
            return levels[index].name;

        return "unknown";
    }

    public void UnlockAll()
    {
        foreach (var pair in levels)
        {
            var level = pair.Value;
            if (playerLevels.ContainsKey(level.index))
            {
                playerLevels[level.index].unlocked = true;
                playerLevels[level.index].isFinished = true;
            }
        }

        SaveLevels();
    }

    public void Reset()
    {
        foreach (var pair in levels)
        {
            var level = pair.Value;
            if (playerLevels.ContainsKey(level.index))
                playerLevels[level.index] = new LevelRuntimeData();
        }

        // Needs an entry for level 0, or the indexer throws.
        playerLevels[0].unlocked = true;

        SaveLevels();
        // Clearing the cache lets Init reload the progress just saved and rebuild the level cache.
        _playerLevels = null;
        Init();

    }

    public void UnlockNextLevel()
    {
        var index = 0;

        foreach (var pair in playerLevels)
        {
            // Finds the highest finished index, or 0 if none; for example, finished levels 0 and 2
            // give 2, so level 3 is unlocked. levels must already hold that next level.
            if (pair.Value.isFinished && index < pair.Key)
                index = pair.Key;
        }

        if (playerLevels.ContainsKey(index + 1))
        {
            playerLevels[index + 1].unlocked = true;
            MatchStatSender.get.OnEnterNewWorld(levels[index + 1].name);
        }
    }

    public string GetLevelName(int index)
    {
        var level = GetLevel(index);
        return level.name;
    }

    public LevelData GetLevel(int index)
    {
        return LoadLevelFromResources(index);
    }

    public GameObject GetLevelPrefab(int index)
    {
        var levelDataPrefab = GetLevel(index).GetPrefab();

        if (levelDataPrefab == null)
            return null;

        var levelRealPrefab = Instantiate(levelDataPrefab);
        // Keeps the prefab's name rather than the name with the (Clone) suffix that Unity adds.
        levelRealPrefab.name = levelDataPrefab.name;

        return levelRealPrefab;
    }

    public Dictionary<int, LevelRuntimeData> LoadLevels()
    {
        return JsonConvert.DeserializeObject<Dictionary<int, LevelRuntimeData>>(PlayerPrefs.GetString(LEVELS_SAVE_KEY));
    }

    public void LoadPlayerLevels(string levels)
    {
        // An empty string keeps the current progress; new entries are subscribed so their changes
        // are saved too.
        if (string.IsNullOrEmpty(levels))
            return;
        _playerLevels = JsonConvert.DeserializeObject<Dictionary<int, LevelRuntimeData>>(levels);
        foreach (var level in _playerLevels.Values) level.dirtyData.Subscribe(OnLevelDirty);
    }

    public void SaveLevels()
    {
        PlayerPrefs.SetString(LEVELS_SAVE_KEY, GetPlayerLevels());
    }

    public string GetPlayerLevels()
    {
        // Serializes the backing field directly, without the lazy load that playerLevels performs.
        return JsonConvert.SerializeObject(_playerLevels);
    }

    public bool IsLevelUnlocked(int index)
    {
        // The level must already be in levels, or the indexer throws.
        return levels[index].IsUnlocked();
    }
}
