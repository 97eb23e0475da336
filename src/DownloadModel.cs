/*
 * Keeps room download configuration as a JSON array under one settings key and, after settings
 * arrive, asks the rooms downloader for the files of the levels the level manager reports as
 * unlocked.
 */
using System.Collections.Generic;
using Common.Managers;
using Common.Model;
using Newtonsoft.Json;

public class DownloadModel : ModelModule {
	public const string ROOMS_CONFIGS_KEY = "download.rooms.configs";

	public override void FillModelDescription(ModelDescription descriptions) {}

	/// <summary>
	/// Deserializes on every call; the "[]" default yields an empty list.
	/// </summary>
	public List<RoomsDownloaderManager.RoomsDownloaderConfig> GetDownloadConfigs() {
		return JsonConvert.DeserializeObject<List<RoomsDownloaderManager.RoomsDownloaderConfig>>(settings.GetString(ROOMS_CONFIGS_KEY, "[]"));
	}

	public override void OnModelDownloaded() {
		Manager.Get<RoomsDownloaderManager>().DownloadRequierdFiles(Manager.Get<LevelManager>().GetUnlockedLevels());
	}
}
