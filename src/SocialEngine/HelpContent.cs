/*
 * Help view with a community search box. Init hooks the search button and adds an instance of the
 * help prefab under this view. TranslateTexts fills the message with the unlock level from
 * ModelManager. A search asks GameSocialManager for page 0 of results while the view is blocked.
 * Both outcomes unblock it, and only success forwards the results, the returned page and the box's
 * current text to the parameter's callback.
 */
namespace SocialEngine
{
    using System;
    using Common.Managers;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    [System.Serializable]
    public class HelpParameter : SocialContentParameter
    {
        /// <summary>
        /// Receives the search results, the page number that the server returned and the pattern searched.
        /// </summary>
        public Action<Community[], int, string> onSearchedCommunities;
    }

    public class HelpContent : SocialContent<HelpParameter>
    {
        public Button searchCommunitiesButton;
        public Text searchCommunitiesText;
        public GameObject helpPrefab;
        public TextMeshProUGUI helpMessage;
        
        public override void Init(GameSocialManager social, TranslationsManager translationsManager, SocialContentParameter socialParameter)
        {
            base.Init(social, translationsManager, socialParameter);
            searchCommunitiesButton.AddClickListener(GetCommunities);
            // A new prefab instance is added on every Init call.
            Instantiate(helpPrefab, transform);
        }

        public override void TranslateTexts(TranslationsManager translationsManager)
        {
            base.TranslateTexts(translationsManager);
            var text = translationsManager.GetText("social.help.message", "SOCIAL FEATURES ARE UNLOCKED AFTER BEATING LEVEL {0}");
            helpMessage.text = String.Format(text, Manager.Get<ModelManager>().social.levelUnlocked);
        }

        private void GetCommunities()
        {
            // Always asks for the first page, 0; the text is read when the button is clicked.
            social.GetCommunities(searchCommunitiesText.text, 0, commonMethods.block, OnGetCommunities,
                OnErrorGetCommunities);
        }

        private void OnErrorGetCommunities(string error)
        {
            commonMethods.unblock();
        }

        private void OnGetCommunities(Community[] community, int page)
        {
            commonMethods.unblock();
            // The search text is read again when the reply arrives, so an edit made while waiting
            // is what the callback receives.
            parameter.onSearchedCommunities(community, page, searchCommunitiesText.text);
        }
    }
}
