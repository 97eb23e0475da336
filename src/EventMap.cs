/*
 * Tracks progress through one event day's sequence of levels. Init must run first: it loads the
 * saved level index from PlayerPrefs under a key built from event name and day, and parses
 * levelMap JSON into level info. GetCurrentLevelAsset returns the level asset for that index, and
 * FinishLevel advances the index and saves it.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Linq;

[CreateAssetMenu(fileName = "EventMap", menuName = "Events/EventMap")]
public class EventMap : ScriptableObject
{
    private const string KEY_LEVEL = "event.map.{0}.{1}.level";

    public TextAsset levelMap;
    public TextAsset[] levels;

    private string eventName;

    private int currentLevel;
    public int day;
    public bool finished;

    private MinigameManager.LevelInfo[] levelsInfo;

    public void Init(string eventName, int day)
    {
        this.eventName = eventName;
        this.day = day;
        this.currentLevel = PlayerPrefs.GetInt(string.Format(KEY_LEVEL, eventName, day), 0);
        this.levelsInfo = JsonConvert.DeserializeObject<MinigameManager.LevelInfo[]>(levelMap.text);
    }

    public TextAsset GetCurrentLevelAsset()
    {
        var current = levelsInfo[currentLevel];
        var fileName = current.fileName;
        // Matches asset name plus ".xml" against the entry's file name; First throws when no asset
        // matches.
        return levels.First(asset => asset.name + ".xml" == fileName);
    }

    public bool FinishLevel()
    {
        var eventEnded = false;
        // With 5 levels, finishing index 4 returns true and the index stays clamped at 4, so the
        // last level is served again.
        if (currentLevel + 1 > levelsInfo.Length - 1)
        {
            eventEnded = true;
        }
        currentLevel = Mathf.Clamp(currentLevel + 1, 0, levelsInfo.Length - 1);
        PlayerPrefs.SetInt(string.Format(KEY_LEVEL, eventName, day), currentLevel);

        return eventEnded;
    }
}
