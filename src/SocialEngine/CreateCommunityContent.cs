/*
 * Form for creating a community, where the player enters a name and a description and picks one
 * emblem. Init wires the buttons, the two input fields and one SocialEmblem per sprite in
 * social.emblemsSprites. Each edit or emblem pick re-runs CheckIfButtonEnabled to swap the active
 * and inactive button visuals. Clicking create repeats the validation, shows a translated overlay
 * for the first failing rule, and otherwise sends the trimmed name, the description and the emblem
 * index to social.CreateCommunity, which reports to the parameter's callbacks.
 */
namespace SocialEngine
{
    using System;
    using Common.Managers;
    using Common.Utils;
    using UnityEngine;
    using UnityEngine.UI;

    public class CreateCommunityContent : SocialContent<CreateCommunityParameter>
    {
        public SocialEmblem emblemPrefab;

        public Transform emblemsContent;

        public Button createCommunityButton;

        public Button randomButton;

        public InputField communityNameText;

        public InputField communityDescriptionText;

        /// <summary>
        /// Only one of these two objects is shown at a time; swapping them changes the look, while
        /// the click listener on createCommunityButton stays attached either way.
        /// </summary>
        public GameObject activeButton;
        public GameObject inactiveButton;
        
        private SocialEmblem[] emblems;
        /// <summary>
        /// Position of the picked emblem in emblems, which is also its sprite index;
        /// CreateCommunity sends it as the avatar id.
        /// </summary>
        private int emblemIndex;
        private bool emblemWasSelected;
        private string[] communities;
        /// <summary>
        /// Stays 0 until the asynchronous count request in Init answers.
        /// </summary>
        private int communitiesCount;

        

        public override void Init(GameSocialManager social, TranslationsManager translationsManager, SocialContentParameter socialParameter)
        {
            base.Init(social, translationsManager, socialParameter);
            // The count arrives later through the callback, so a random name generated before the
            // reply ends in 0.
            social.GetCommunitiesCount(() => { }, (i) => { communitiesCount = i; }, (s) => { Debug.LogError(s); });
            communities = social.GetCommunityNames();
            createCommunityButton.AddClickListener(OnClickCreateCommunityButton);
            randomButton.AddClickListener(OnRandomButtonClicked);
            CreateEmblems();
            communityNameText.onValueChanged.AddListener(OnTextChanged);
            communityDescriptionText.onValueChanged.AddListener(OnTextChanged);
            CheckIfButtonEnabled();
        }

        /// <summary>
        /// Builds one emblem per sprite and passes its loop index i, so the selection callback
        /// receives that emblem's array position.
        /// </summary>
        private void CreateEmblems()
        {
            this.emblems = new SocialEmblem[social.emblemsSprites.Length];
            for (int i = 0; i < social.emblemsSprites.Length; i++)
            {
                this.emblems[i] = Instantiate(emblemPrefab, emblemsContent);
                this.emblems[i].Init(false, i, social.emblemsSprites[i], OnSelectedEmblem);
            }
        }
        private void OnTextChanged(string value)
        {
            CheckIfButtonEnabled();
        }

        /// <summary>
        /// The name test here is only non-empty, so a name of spaces still shows the active button;
        /// the click handler then rejects it with the trimmed check.
        /// </summary>
        private void CheckIfButtonEnabled()
        {
            if (communityNameText.text.IsNOTNullOrEmpty() && communityDescriptionText.text.IsNOTNullOrEmpty() && emblemWasSelected)
            {
                         activeButton.SetActive(true);
                         inactiveButton.SetActive(false);
            }
            else
            {
                activeButton.SetActive(false);
                inactiveButton.SetActive(true);
            }
        }
        
        private void OnRandomButtonClicked()
        {
             // Appends the community count to a name Misc.Random takes from the comma-split list,
             // e.g. a picked "Wolves" with a count of 42 gives "Wolves42".
             communityNameText.text = Misc.Random(communities)  + communitiesCount;
        }

        private void OnClickCreateCommunityButton()
        {
            // The checks run in order and the first failing one shows its message and stops the
            // click, so at most one overlay is shown per click.
            if (ShowTextOnAssertion(communityNameText.text.IsNullOrEmpty() || communityNameText.text.IsNullOrEmptyAfterTrimmed(),
            "social.no.community.name", "Name can't be empty"))
            {
                return;
            }
            
            // The limit counts the untrimmed text, so trailing spaces count toward the 24 even
            // though the trimmed name is what gets sent.
            if (ShowTextOnAssertion(communityNameText.text.Length > 24,
                "social.long.community.name", "Name cannot be longer than 24 characters"))
            {
                return;
            }

            // Only an empty description is rejected; whitespace passes and is sent untrimmed.
            if (ShowTextOnAssertion(communityDescriptionText.text.IsNullOrEmpty(),
                              "social.no.community.description", "Description can't be empty"))
            {
                return;
            }
            
            if (ShowTextOnAssertion(communityDescriptionText.text.Length > 256,
                "social.long.community.description", "Description cannot be longer than 256 characters"))
            {
                return;
            }

            if (ShowTextOnAssertion(!emblemWasSelected, "social.select.emblem",
                "Select emblem"))
            {
                return;
            }

            // Stops without a request when commonMethods reports no connection.
            if (commonMethods.isInternetUnreachable()) return;
            
            // commonMethods.block is passed as onWait, so the view is blocked right before the
            // post, and the result goes straight to the parameter's callbacks.
            social.CreateCommunity(communityNameText.text.Trim(), communityDescriptionText.text, emblemIndex, commonMethods.block, parameter.onCommunityCreated,
                parameter.onErrorCommunityCreated);
        }
        
        /// <summary>
        /// Returns the condition unchanged so each caller can write its check and early return as
        /// one if; the overlay text falls back to defaultText when the key has no translation.
        /// </summary>
        private bool ShowTextOnAssertion(bool condition, string key, string defaultText)
        {
            if (condition)
            {
                var text = translationsManager.GetText(key, defaultText);
                Manager.Get<OverlayManager>().ShowTextOverlayContent(text, () => { });
            }

            return condition;
        }

        private void OnSelectedEmblem(int index)
        {
            this.emblemWasSelected = true;
            emblemIndex = index;
            // Clears every emblem first so that exactly the newly picked one ends up selected.
            foreach (var emblem in emblems)
            {
                emblem.Select(false);
            }
            
            emblems[emblemIndex].Select(true);
            CheckIfButtonEnabled();
        }
    }
}
