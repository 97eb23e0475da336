using Common.Model;
using UnityEngine;

namespace Common.Managers
{
    /// <summary>
    /// The game's texts in the chosen language. Texts come from the "model" server's translations
    /// (a JSON object of key to text for one language), kept in PlayerPrefs per language; a key
    /// without a text there answers the caller's fallback. The chosen language persists; until the
    /// player chooses, it is the device's language.
    /// </summary>
    public class TranslationsManager : Manager
    {
        private const string LANGUAGE_KEY = "translations.language";

        private SafeModel translations;

        public SystemLanguage currentLanguage { get; private set; }

        public override void Init()
        {
            currentLanguage = (SystemLanguage)PlayerPrefs.GetInt(LANGUAGE_KEY, (int)Application.systemLanguage);
            LoadTranslations();
        }

        public string GetText(string key, string fallback)
        {
            string text = translations == null ? null : translations.settings.GetString(key);
            return string.IsNullOrEmpty(text) ? fallback : text;
        }

        /// <summary>
        /// Switches to language: keeps the choice, shows its cached texts at once and downloads
        /// the current ones.
        /// </summary>
        public void UpdateCurrentLanguage(SystemLanguage language)
        {
            PlayerPrefs.SetInt(LANGUAGE_KEY, (int)language);
            if (language == currentLanguage && translations != null)
            {
                return;
            }

            currentLanguage = language;
            LoadTranslations();
        }

        private void LoadTranslations()
        {
            StopAllCoroutines();
            var connection = Get<ConnectionInfoManager>();
            translations = new SafeModel(connection.gameName, connection.GetUrl("model"), null, SafeModel.Mode.TRANSLATIONS, false);
            RefreshTexts();
            translations.StartDownloadFromServer(this, RefreshTexts);
        }

        private void RefreshTexts()
        {
            foreach (var text in FindObjectsOfType<TranslateText>())
            {
                text.Refresh();
            }
        }
    }
}
