/*
 * Checks that the translations manager starts in the device's language with the server's texts,
 * falls back to the given default for unknown keys, switches to Polish when a language entry is
 * activated, and still has Polish after a reset that keeps prefs, even offline.
 */
using Common.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TranslationsTests
{
	[Fact]
	public void TextsFollowTheChosenLanguageAndTheChoiceSurvivesARestart()
	{
		CommonScene.Reset();
		var server = GameServer.Server.Start();
		try
		{
			CommonScene.Managers(server.BaseUrl, typeof(TranslationsManager));
			var translations = Manager.Get<TranslationsManager>();
			Assert.Equal(SystemLanguage.English, translations.currentLanguage); // the device's
			// Texts arrive from the server after startup, so this waits until the lookup stops
			// returning the null default.
			Assert.True(CommonScene.RunUntil(() => translations.GetText("settings.header", null) != null));
			Assert.Equal("Settings", translations.GetText("settings.header", "SETTINGS"));
			Assert.Equal("SUPPORT", translations.GetText("no.such.key", "SUPPORT"));

			// A tap in the language list switches at once; the server has no Polish texts.
			var entry = new GameObject("Polish");
			entry.AddComponent<Button>();
			var polish = entry.AddComponent<LanguageRepresentation>();
			Placeholder.Fill(polish);
			polish.Init(SystemLanguage.Polish, null, null);
			polish.SetActive(true);
			Assert.Equal(SystemLanguage.Polish, translations.currentLanguage);
			// The server has no Polish texts, so the lookup returns the given default.
			Assert.Equal("SETTINGS", translations.GetText("settings.header", "SETTINGS"));
		}
		finally
		{
			server.Stop();
		}

		// Only prefs survive this reset, so Polish here must come from the saved choice, not from
		// the stopped server.
		CommonScene.Reset(keepPrefs: true);
		CommonScene.Managers(CommonScene.Offline, typeof(TranslationsManager));
		Assert.Equal(SystemLanguage.Polish, Manager.Get<TranslationsManager>().currentLanguage);
	}
}
