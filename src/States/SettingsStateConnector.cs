/*
 * Holds the settings popup's buttons and labels and fills the labels with translated text, passing
 * an English default with each key. The state calls RefreshTranslations on start and again when it
 * is unfrozen, so the texts follow the current language.
 */
using Common.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace States
{
    public class SettingsStateConnector : Common.Managers.States.UI.UIConnector
    {
        public UnityEngine.UI.Button support;
        public UnityEngine.UI.Button language;
        public UnityEngine.UI.Button account;    
        public UnityEngine.UI.Button sound;    
        public UnityEngine.UI.Button music;
        public UnityEngine.UI.Button cancel;
        
        [Header("Texts")]
        public MultipleText header;
        public MultipleText supportText;
        public MultipleText languageText;
        public MultipleText privacyText;
        public MultipleText accountText;
        public TMPro.TextMeshProUGUI soundText;
        public TMPro.TextMeshProUGUI musicText;

        public void RefreshTranslations()
        {
            var translations = Manager.Get<TranslationsManager>();

            header.text = translations.GetText("settings.header", "SETTINGS");
            supportText.text = translations.GetText("settings.support.button", "SUPPORT");
            languageText.text = translations.GetText("settings.language.button", "LANGUAGE");
            privacyText.text = translations.GetText("settings.policy.button", "PRIVACY POLICY");
            accountText.text = translations.GetText("settings.account.button", "ACCOUNT");
            // Sound and music labels are optional: an unassigned or destroyed component tests
            // false in Unity and is skipped. The other labels are used without a check and must be
            // assigned.
            if (soundText)
            {
                soundText.text = translations.GetText("settings.sound", "Sound");
            }
            if (musicText)
            {
                musicText.text = translations.GetText("settings.music", "Music");
            }
        }
    }
}
