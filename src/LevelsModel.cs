/*
 * Provides per-level move counts, the hard-level set and the level package name from settings. On
 * download the comma-separated hard-level list is parsed into an upper-case set before the level
 * download manager is notified; until then GetMinigameType reports Normal.
 */
using System;
using System.Collections.Generic;
using Common.Managers;
using Common.Model;

public class LevelsModel : ModelModule {

    private HashSet<string> hardLevelSet;
    private string keyLevelMoves {get {return "level.moves";}}
    private string keyLevelHard {get {return "level.hard";}}
    private string keyLevelsPackageName {get { return "levels.package.name";}}

    string GetLevelMovesKey(string levelName) {
        return string.Format("{0}.{1}", keyLevelMoves, levelName);
    }

    public override void FillModelDescription(ModelDescription descriptions) {}

    public override void OnModelDownloaded() {
        ParseHardLevels();
        Manager.Get<LevelDownloadManager>().OnModelDownloaded();
    }

    /// <summary>
    /// Names are trimmed and upper-cased, so " level_3" and "LEVEL_3" match; an empty setting adds
    /// a single empty name.
    /// </summary>
    void ParseHardLevels() {
        hardLevelSet = new HashSet<string>();
        
        Array.ForEach(settings.GetString(keyLevelHard, "").Split(','), s => {
            hardLevelSet.Add(s.Trim().ToUpper());
        });
    }

	/// <summary>
	/// Reads "level.moves.&lt;name&gt;"; absent or non-numeric values give 0.
	/// </summary>
	public int GetLevelMoves (string levelName) {
        int temp = 0 ;

        if (!int.TryParse(settings.GetString(GetLevelMovesKey(levelName), ""), out temp))return 0;

        return temp;
	}

    public MinigameType GetMinigameType(string levelName) {
        if(hardLevelSet == null) return MinigameType.Normal;
        // Comparison is case-insensitive because both sides are upper-cased.
        if(!hardLevelSet.Contains(levelName.ToUpper())) {
            return MinigameType.Normal;
        }

        return MinigameType.Hard;
    }

    public string GetLevelsPackageName() {
        return settings.GetString(keyLevelsPackageName, "Levels.tar.gz");
    }
}
