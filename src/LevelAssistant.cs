/*
 * Loads level designs from XML text and indexes them by name and by number. LoadLevels reads the
 * persistent Levels folder, skipping paths containing levelMap, or the Levels resources when that
 * folder is absent. It parses across frames, then sorts, renumbers and signals readyToStart. Awake
 * starts this at launch when MinigameManager asks for it. LoadAllLevelsAtPath first swaps in fresh
 * collections.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Common.Managers;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using Yurowm.GameCore;

public class LevelAssistant : MonoBehaviourAssistant<LevelAssistant> {
    public List<LevelDesign> designs = new List<LevelDesign>();

    public Subject<bool> readyToStart = new Subject<bool>();

    public IObservable<bool> readyToStartEvent => readyToStart.AsObservable();

    public bool loadedLevels;

    public Dictionary<string, LevelDesign> nameToDesign = new Dictionary<string, LevelDesign>();

    public Dictionary<int, LevelDesign> indexToDesign = new Dictionary<int, LevelDesign>();

    public Dictionary<string, string> nameToFile = new Dictionary<string, string>();

    string pathOverride = "";

    void Awake() {
        if (Manager.Get<MinigameManager>().loadLevelsAtStart) {
            LoadAllLevels();
            // Hands over the dictionary the coroutine is still filling, so entries appear over the
            // next frames. A later LoadAllLevelsAtPath replaces the field and leaves
            // MinigameManager with the old dictionary.
            Manager.Get<MinigameManager>().indexToDesign = indexToDesign;
        }
    }

    public void LoadAllLevels() {
        // Collections are not reset here, so a repeat call overwrites entries with equal names or
        // numbers and keeps the rest.
        StartCoroutine(LoadLevels());
    }

    public void LoadAllLevelsAtPath(string path, Action onFinish = null) {
        designs = new List<LevelDesign>();
        nameToDesign = new Dictionary<string, LevelDesign>();
        indexToDesign = new Dictionary<int, LevelDesign>();
        nameToFile = new Dictionary<string, string>();
        StartCoroutine(LoadLevelsAtPath(path, onFinish));
    }

    System.Collections.IEnumerator LoadLevelsAtPath(string path, Action onFinish = null) {
        pathOverride = path.IsNOTNullOrEmpty()
            ? "Assets/Events/" + path
            : "";

        yield return StartCoroutine(LoadLevels());

        pathOverride = "";
        
        onFinish?.Invoke();
    }

    System.Collections.IEnumerator LoadLevels() {
        LevelDownloadManager levelDownloadManager = Manager.Get<LevelDownloadManager>();
        HashSet<string> downloadedLevels = new HashSet<string>();
        
        
        Dictionary<string, int> downloadedLevelsWithPriority = new Dictionary<string, int>();
        var persistentPath = Path.Combine(Application.persistentDataPath, "Levels");
        string[] levelTexts;
        // If the folder exists, even empty, the bundled resources are not read at all.
        if (new DirectoryInfo(persistentPath).Exists)
        {
            var files = new DirectoryInfo(persistentPath).GetFiles().Where(info => !info.FullName.Contains("levelMap")).ToArray();
            levelTexts = new string[files.Length];
            for (int i = 0; i < files.Length; i++)
            {
                levelTexts[i] = File.ReadAllText(files[i].FullName);
            }
        } else
        {
            levelTexts = Resources.LoadAll("Levels").Cast<TextAsset>().Select(a => a.text).ToArray();
        }
        
      

        List<LevelDesign> designs = new List<LevelDesign>();
        DelayedAccess access = new DelayedAccess( 0.05f );
        
        foreach (string levelText in levelTexts) {
            designs.Add(LevelDesign.Deserialize(XElement.Parse(levelText)));
            // A later text with the same name or number overwrites the dictionary entry, while
            // both designs stay in the list. indexToDesign keys keep the file's number, which
            // UpdateNumbers later changes only on the design.
            nameToDesign[designs.Last().name] = designs.Last();
            indexToDesign[designs.Last().number] = designs.Last();
            // Yields a frame whenever access.GetAccess() allows, spreading the parsing of many
            // levels over several frames.
            if (access.GetAccess())
                yield return 0;
        }
        
        designs.Sort((a, b) => a.number.CompareTo(b.number));
        
        this.designs = designs;
        
        // After sorting, numbers become contiguous and 1-based, e.g. 3, 7, 10 become 1, 2, 3,
        // which GetDesign relies on.
        UpdateNumbers();
        
        // Fires before loadedLevels is set, so a handler checking loadedLevels still reads false.
        readyToStart.OnNext(true);
        
        loadedLevels = true;
        
    }
    
    public LevelDesign LoadDesignFromResources(string name) {
        var persistentLevel = Path.Combine(Path.Combine(Application.persistentDataPath, "Levels"), name);
        Debug.Log(name);
        // The resource path drops the extension, e.g. "level5.xml" maps to "Levels/level5", while
        // the persistent path keeps the full name.
        string resourcePath = "Levels/" + Path.GetFileNameWithoutExtension(name);

        string data;
        if (new FileInfo(persistentLevel).Exists)
        {
            data = File.ReadAllText(persistentLevel);
        } else
        {
            data = Resources.Load<TextAsset>(resourcePath).text;
        }

        if (data.IsNullOrEmpty())
            return null;

        return LevelDesign.Deserialize(XElement.Parse(data));
    }

    public LevelDesign GetDesign(int levelNumber) {
        // Numbers are 1-based list positions, so 0, negatives and values past the count give null.
        if (levelNumber < 1 || levelNumber > designs.Count)
            return null;
        return designs[levelNumber - 1];
    }
    
    public void UpdateNumbers() {
        for (int i = 0; i < designs.Count; i++)
            designs[i].number = i + 1;
    }

    #region Test
    static UnityAction aiPlayer;

    public static void RunAI() {
        // Runs on every later level start and logs instead when no AIPlayer fits; a later call
        // replaces the listener, so one AI player plays each try.
        Project.onLevelStart.RemoveListener(aiPlayer);
        Project.onLevelStart.AddListener(aiPlayer = () => {
            AIPlayer player = AIPlayer.Create(SessionInfo.current);
            if (player is null)
                Debug.Log("AI player is not implemented for this kind of levels");
            else
                SessionInfo.current.rule.StartCoroutine(player.Work(SessionInfo.current));
        });
        PlayerPrefs.DeleteKey("TestLevelAI");
    }

    public static void TestLevel(int number) {
        LevelDesign.selected = Manager.Get<MinigameManager>().GetDesignAt(number);
        MonoBehaviourAssistant<SessionAssistant>.main.StartSession(LevelDesign.selected);
        PlayerPrefs.DeleteKey("TestLevel");
    }
    #endregion
}
