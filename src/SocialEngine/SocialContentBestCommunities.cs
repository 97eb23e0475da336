/*
 * Shows the best-communities list as CommunitySearch rows built from the parameter, with join,
 * description, search and create-community buttons. A search here does not list results itself. It
 * passes the found communities, the page and the search text to onSearchedCommunities. Joins block
 * the screen, report success with the tag "best" and the row index, and show a community-full
 * overlay on a 428 reply.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SocialEngine
{
    public class BestCommunitiesParameter : SocialContentParameter
    {
        public Community[] communities;
        public Action<Community, string, int> onCommunityJoined;
        /// <summary>
        /// Receives the results, the page and the search text, the same three pieces that
        /// SearchCommunitiesParameter holds as communities, page and searchPattern.
        /// </summary>
        public Action<Community[], int, string> onSearchedCommunities;
        public Action onCreateCommunityClicked;
    }
    public class SocialContentBestCommunities : SocialContent<BestCommunitiesParameter>
    {
        public SocialPopupJoinCommunity joinPrefab;
        private SocialPopupJoinCommunity joinInstance;

        public CommunitySearch communitySearchPrefab;
        public Transform content;
        public Button searchCommunitiesButton;
        public Button createCommunityButton;
        public Text searchCommunitiesText;

        /// <summary>
        /// Index given to each row in list order, starting at 0.
        /// </summary>
        private int count;
        public override void Init(GameSocialManager social, Common.Managers.TranslationsManager translationsManager, SocialContentParameter socialParameter)
        {
            base.Init(social, translationsManager, socialParameter);

            searchCommunitiesButton.AddClickListener(GetCommunities);

            foreach (var community in parameter.communities)
            {
                Instantiate(communitySearchPrefab, content)
                    .Init(community, count, OnJoin, OnDescriptionClicked);

                count++;
            }
            // The create button calls the parent's callback directly, with no check of its own.
            createCommunityButton.AddClickListener(parameter.onCreateCommunityClicked);
        }

        public override bool hasPushedPopup => (joinInstance != null);
		public override void ClosePopup()
        {
            joinInstance.Hide();
        }
        /// <summary>
        /// Opens the join popup over this content; joining from it goes through the same OnJoin as
        /// the rows.
        /// </summary>
        private void OnDescriptionClicked(Community community, int index)
        {
            joinInstance = Instantiate(joinPrefab, transform);
            joinInstance.Init(new JoinCommunityParameter
            {
                community = community,
                description = community.description,
                emblem = social.emblemsSprites[community.avatar],
                playerCount = community.playerCount,
                onJoin = OnJoin
            });
        }
        #region Events
        /// <summary>
        /// Page 0 with the block callback, so the screen stays blocked until one of the two replies
        /// unblocks it.
        /// </summary>
        private void GetCommunities()
        {
            social.GetCommunities(searchCommunitiesText.text, 0, commonMethods.block, OnGetCommunities, OnErrorGetCommunities);
        }

        private void OnErrorGetCommunities(string error)
        {
            commonMethods.unblock.Invoke();
        }

        private void OnGetCommunities(Community[] community, int page)
        {
            commonMethods.unblock.Invoke();
            parameter.onSearchedCommunities(community, page, searchCommunitiesText.text);
        }
        private void OnJoin(Community community, int index)
        {
            // The row index is captured in the lambda because the success callback passes only the
            // community.
            social.JoinCommunity(community, commonMethods.block, c => OnCommunityJoined(c, index), OnErrorCommunityJoined);
        }
        private void OnCommunityJoined(Community community, int index)
        {
            commonMethods.unblock.Invoke();
            parameter.onCommunityJoined(community, "best", index);
        }
        private void OnErrorCommunityJoined(UnityEngine.Networking.UnityWebRequest error)
        {
			commonMethods.unblock.Invoke();
            // Only a 428 reply gets a message; other failures just unblock the screen.
            if (error.responseCode == 428)
            {
                var text = translationsManager.GetText("social.community.full", "This community is full");
                Common.Managers.Manager.Get<OverlayManager>().ShowTextOverlayContent(text, () => { });
            }
        }
        #endregion
       
    }
}
