/*
 * Fetches either the model or the translations text from the server through SimpleRequestMaker and
 * hands the response body to a callback.
 */
using Common.Managers;
using Common.Model;
using Common.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SimpleModelDownloader {
	/// <summary>
	/// A mode other than MODEL or TRANSLATIONS sends no request.
	/// </summary>
	public static void Download(Action<string> onDownloaded, SafeModel.Mode mode) {
		if(mode == SafeModel.Mode.MODEL) {
			DownloadModel(onDownloaded);
		} else if(mode == SafeModel.Mode.TRANSLATIONS) {
			DownloadTranslations(onDownloaded);
		}
	}

	public static void DownloadModel(Action<string> onDownloaded) {
		var mngr = Manager.Get<ConnectionInfoManager>();
		var url = Manager.Get<ConnectionInfoManager>().GetUrl("model");
		// Every request identifies the game, the player and the platform.
		var map = new Dictionary<string, object>() { { "gamename", mngr.gameName }, { "playerId", PlayerId.GetId() }, { "platform", FormFactory.GetPlatform() } };

		// On failure only an error is logged; onDownloaded is not called.
		SimpleRequestMaker.MakeRequest(url, "settings/GetModel", map, (www) => {
			Debug.Log("Model Downloaded");
			onDownloaded(www.text);
		}, (str) => {
			Debug.LogErrorFormat("Error when model: {0} {1}", str, url);
		});
	}

	public static void DownloadTranslations(Action<string> onDownloaded) {
		var mngr = Manager.Get<ConnectionInfoManager>();
		// Translations use the same "model" URL as the model request and differ in endpoint path
		// and an extra language field taken from TranslationsManager.
		var url = Manager.Get<ConnectionInfoManager>().GetUrl("model");
		var map = new Dictionary<string, object>() { 
			{ "gamename", mngr.gameName }, { "playerId", PlayerId.GetId() }, { "platform", FormFactory.GetPlatform() }, { "language", Manager.Get<TranslationsManager>().currentLanguage } 
		};

		SimpleRequestMaker.MakeRequest(url, "settings/GetTranslations", map, (www) => {
			Debug.Log("Translations Downloaded");
			onDownloaded(www.text);
		}, (str) => {
			Debug.LogErrorFormat("Error when translations: {0} {1}", str, url);
		});
	}
}
