/*
 * Tracks minigame progress and resolves level numbers to level designs. Progress, meaning the
 * current level and two streak counters, is stored as JSON in PlayerPrefs. A level map maps
 * numbers to file names; it comes from a downloaded file, or from Resources when that file is
 * absent. Designs are loaded from those files on demand and cached. The map is reloaded on any
 * frame where levelMapDirty is set, and LevelDownloadManager sets that flag after unpacking new
 * levels.
 */
using System.Collections.Generic;
using Common.Managers;
using Newtonsoft.Json;
using UnityEngine;
using UniRx;
using System;
using System.IO;
using System.Text;
using UnityEngine.Networking;
using Yurowm.Extensions;
using Yurowm.GameCore;

public class MinigameManager : Manager 
{
	public string nameOfEvent = "";

	public bool loadLevelsAtStart;
	public bool bagRandomization;

	bool levelMapLoaded;

	/// <summary>
	/// Design cache, filled lazily by LoadByIndex and emptied whenever the level map reloads.
	/// </summary>
	public Dictionary<int, LevelDesign> indexToDesign = new Dictionary<int, LevelDesign>();
	public Dictionary<int, string> indexToFile = new Dictionary<int, string>();

	string path;

	public TargetCounter targetCounter;

    public PassiveBoosterCounter passiveTargetCounter;

    public TargetCounterColor colorTargetCounter;

	public const string MINIGAME_SAVE_KEY = "minigame_save_key";

	public int currentLevel { get { return currentData.currentLevel; } }

	public MinigameData currentData;

	public static int MaxLevelNumber
	{
		get
		{
			return Manager.Get<ModelManager>().minigame.maxMinigameLevel;
		}
	}

	public override void Init()
	{
		path = Path.Combine(Application.persistentDataPath, "Levels/levelMap.json");
		currentData = Load();
		LoadLevelMap();

		// Polling each frame moves the reload onto the main thread, even though the flag is set
		// from the extraction thread.
		Observable.EveryUpdate().Subscribe(l => CheckIfLevelMapDirty()).AddTo(this);
	}

	private void CheckIfLevelMapDirty()
	{
		if(levelMapDirty)
		{
			levelMapDirty = false;
			LoadLevelMap();
		}
	}

	public bool waitingForNoMoreMoves { get; set; }

	[HideInInspector]
	public bool levelMapDirty = false;

	public void LoadLevelMap()
	{
		// Both caches are replaced, so designs from an older map are never returned after a
		// reload.
		indexToDesign = new Dictionary<int, LevelDesign>();
		indexToFile = new Dictionary<int, string>();

		string content;
		// The downloaded map in persistent data takes priority over the bundled one.
		if(new FileInfo(path).Exists)
		{
			content = File.ReadAllText(path);
			Debug.LogError("LevelMap loaded from INTERNET");
		}
		else
		{
			content = Resources.Load<TextAsset>("levelMap").text;
			Debug.LogError("LevelMap loaded from RESOURCES");
		}

		List<LevelInfo> infos = JsonConvert.DeserializeObject<List<LevelInfo>>(content);
		foreach (LevelInfo info in infos) {
			// Assignment through the indexer means a repeated level number keeps the file name of
			// the last entry.
			indexToFile[info.levelNumber] = info.fileName;
		}

		levelMapLoaded = true;
	}

	MinigameData Load() 
	{
		string s = PlayerPrefs.GetString(MINIGAME_SAVE_KEY, "");
		if(string.IsNullOrEmpty(s))
			return new MinigameData(1);
		return JsonConvert.DeserializeObject<MinigameData>(s);
	}

	public void Save()
	{
		string s = JsonConvert.SerializeObject(currentData);
		PlayerPrefs.SetString(MINIGAME_SAVE_KEY, s);
	}

	public void OnFail()
	{
		// On failure, winStreak counts down. realWinStreak is reset to zero if it is positive and
		// then goes negative, counting losses in a row. Example: 3 becomes -1, and a second
		// failure gives -2.
		currentData.winStreak--;
		if (currentData.realWinStreak > 0)
			currentData.realWinStreak = 0;
		currentData.realWinStreak--;

		Get<OneSignalManager>().AddTag("player.win.streak", currentData.realWinStreak.ToString());

		Save();
	}

	public void OnSuccess()
	{
		currentData.currentLevel++;
		currentData.winStreak++;
		// Mirror of OnFail: -2 becomes 1, and 1 becomes 2.
		if (currentData.realWinStreak < 0)
			currentData.realWinStreak = 0;
		currentData.realWinStreak++;

		Get<OneSignalManager>().AddTag("player.win.streak", currentData.realWinStreak.ToString());

		Save();
    }

    void CheckLevelMap()
	{
		if(!levelMapLoaded)
			LoadLevelMap();
	}

	public LevelDesign GetDesignAt(int number)
	{
		CheckLevelMap();
		// The static ChipBag.active is set from bagRandomization on every lookup, before the
		// design is returned.
		ChipBag.active = bagRandomization;
		if (indexToDesign.ContainsKey(number))
			return indexToDesign[number];
		return LoadByIndex(number);
	}

	bool IsTooHigh(int levelNumber)
	{
		return levelNumber > MaxLevelNumber;
	}

	public LevelDesign LoadByIndex(int number)
	{
		CheckLevelMap();
		if(indexToFile.ContainsKey(number))
		{
			LevelDesign design = LevelAssistant.main.LoadDesignFromResources(indexToFile[number]);
			indexToDesign[number] = design;
			return design;
		}

		return null;
	}

	public LevelDesign GetDesign()
	{
		CheckLevelMap();
		int number = GetLevelNumberToShow();
		if(IsTooHigh(number))
		{
			UnityEngine.Debug.Log("level is too high");
			return null;
		}
		LevelDesign design = GetDesignAt(GetLevelNumberToShow());
		

		if (design == null) 
		{
			UnityEngine.Debug.Log("level is null");
			// A missing design moves the level up by one and retries. Levels are walked upward
			// until one loads or the number exceeds MaxLevelNumber. Example: at level 5 with no
			// entries for 5 and 6, currentLevel ends at 7. The advance is not saved here.
			currentData.currentLevel++;
			return GetDesign();
		}
		else
			return design;

	}

	public int GetLevelNumberToShow()
	{
		return currentData.currentLevel;
	}

    public class LevelInfo
    {
        public string levelName;
        public int levelNumber;
        public string fileName;
        public HashSet<string> goals;
        public HashSet<string> extensions;
        public HashSet<string> obstacles;


        [NonSerialized]
        public List<string> filterNames = new List<string>() { "SimpleChip", "Generator", "Dialogue", "Cake", "GeneratorExtended", "IngredientHolder" };

        public LevelInfo(string levelName, int levelNumber, string fileName)
        {
            this.levelName = levelName;
            this.levelNumber = levelNumber;
            this.fileName = fileName;
            goals = new HashSet<string>();
            obstacles = new HashSet<string>();
            extensions = new HashSet<string>();
        }

        public string ToCSV()
        {
            // Produces number,name,goals,obstacles,extensions. Each set is sorted, names in
            // filterNames are dropped, and the rest are joined with '|'. Example: goals {Jelly,
            // SimpleChip, Box} become Box|Jelly.
            StringBuilder sb = new StringBuilder();
            sb.Append(levelNumber);
            sb.Append(",");
            sb.Append(levelName);
            sb.Append(",");
            List<string> goalList = new List<string>(goals);
            goalList.Sort();
            bool noEmpty = false;
            foreach (var g in goalList)
            {
                if (filterNames.Contains(g))
                    continue;
                sb.Append(g);
                sb.Append("|");
                noEmpty = true;
            }
            // Removes the trailing '|' only when something was appended, so an empty set leaves an
            // empty field.
            if (noEmpty)
                sb.Length--;
            sb.Append(",");

            List<string> obstacleList = new List<string>(obstacles);
            obstacleList.Sort();
            noEmpty = false;
            foreach (var g in obstacleList)
            {
                if (filterNames.Contains(g))
                    continue;
                sb.Append(g);
                sb.Append("|");
                noEmpty = true;

            }

            if (noEmpty)
                sb.Length--;
            sb.Append(",");

            List<string> extList = new List<string>(extensions);
            extList.Sort();
            noEmpty = false;

            foreach (var g in extList)
            {
                if (filterNames.Contains(g))
                    continue;
                sb.Append(g);
                sb.Append("|");
                noEmpty = true;

            }

            if (noEmpty)
                sb.Length--;

            return sb.ToString();
        }
    }

	public class MinigameData
	{
		public int currentLevel;
		public int winStreak;
        public int realWinStreak;

        /// <summary>
        /// Parameterless constructor used when deserializing; the fields take their values from the
        /// saved JSON.
        /// </summary>
        public MinigameData(){}

		public MinigameData(int currentLevel)
		{
			this.currentLevel = currentLevel;
		}
	}
}
