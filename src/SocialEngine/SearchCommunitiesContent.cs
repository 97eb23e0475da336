/*
 * Lists community search results as CommunitySearch rows and lets the player search again or join
 * one. Rows come from three places: the parameter at Init, a new search that replaces them, and
 * follow-up page requests chained through OnDownloadedMore. Those requests continue while a
 * nonzero page comes back and fewer than 30 rows exist. The count field gives each row its index
 * and enforces that 30-row cap. Joining blocks the screen through commonMethods, and both join
 * outcomes unblock it; a 428 reply shows a community-full overlay.
 */
using Common.Managers;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace SocialEngine
{
    public class SearchCommunitiesParameter : SocialContentParameter
    {
        public int page;
        public string searchPattern;
        public Community[] communities;
        /// <summary>
        /// Receives the joined community, the source tag "search" and the index of the row it was
        /// joined from.
        /// </summary>
        public Action<Community, string, int> onCommunityJoined;
    }

    public class SearchCommunitiesContent : SocialContent<SearchCommunitiesParameter>
    {
        public SocialPopupJoinCommunity joinPrefab;
        private SocialPopupJoinCommunity joinInstance;

        public CommunitySearch communitySearchPrefab;
        public Button searchCommunitiesButton;
        public Text searchCommunitiesText;
        public Transform content;
        public Scrollbar scrollbar;

        private bool isDownloadingMore;
        /// <summary>
        /// Number of rows built since the last reset; it is the next row's index and is compared
        /// against the 30-row cap.
        /// </summary>
        private int count;
        public override void Init(GameSocialManager social, TranslationsManager translationsManager, SocialContentParameter socialParameter)
        {
            base.Init(social, translationsManager, socialParameter);

            searchCommunitiesButton.AddClickListener(GetCommunities);
            searchCommunitiesText.text = parameter.searchPattern;

            foreach (var community in parameter.communities)
            {
                Instantiate(communitySearchPrefab, content)
                    .Init(community, count, OnJoin, OnDescriptionClicked);
                count++;
            }
            // A nonzero page is requested in the background with a no-op block callback. For
            // example, with 20 rows and page 2, page 2 is fetched; if it adds 10 rows, count
            // reaches 30 and the chain stops even if another page is returned.
            if (parameter.page != 0 && count < 30)
            {
                social.GetCommunities(searchCommunitiesText.text, parameter.page, () => { }, OnDownloadedMore, OnErrorGetCommunities);
            }
            scrollbar.onValueChanged.AddListener(OnValueChanged);
        }

        /// <summary>
        /// True while the join popup exists; Unity's overloaded != treats a destroyed popup as
        /// null.
        /// </summary>
        public override bool hasPushedPopup => joinInstance != null;
        public override void ClosePopup()
        {
            joinInstance?.Hide();
        }

        /// <summary>
        /// The row index goes into the popup so that a join from the popup reports the same index
        /// as a join from the row.
        /// </summary>
        private void OnDescriptionClicked(Community community, int index)
        {
            joinInstance = Instantiate(joinPrefab, transform);
            joinInstance.Init(new JoinCommunityParameter
            {
                index = index,
                community = community,
                description = community.description,
                emblem = social.emblemsSprites[community.avatar],
                playerCount = community.playerCount,
                onJoin = OnJoin
            });
        }

        #region Events
        private void OnValueChanged(float value)
        {
        }
        /// <summary>
        /// Appends rows whose indexes continue from count, then requests the next page under the
        /// same 30-row cap.
        /// </summary>
        private void OnDownloadedMore(Community[] communities, int page)
        {
            isDownloadingMore = false;
            foreach (var community in communities)
            {
                Instantiate(communitySearchPrefab, content)
                    .Init(community, count, OnJoin, OnDescriptionClicked);
                count++;
            }
            if (page != 0 && count < 30)
            {
                social.GetCommunities(searchCommunitiesText.text, page, () => { }, OnDownloadedMore, OnErrorGetCommunities);
            }
        }

        private void OnErrorDownloadedMore(string error)
        {
            isDownloadingMore = false;
            Debug.LogError(error);
        }

        private void GetCommunities()
        {
            // Page 0 asks for the first page and blocks the screen until OnGetCommunities or
            // OnErrorGetCommunities unblocks it.
            social.GetCommunities(searchCommunitiesText.text, 0, commonMethods.block, OnGetCommunities, OnErrorGetCommunities);
        }

        private void OnErrorGetCommunities(string error)
        {
            commonMethods.unblock.Invoke();
        }

        /// <summary>
        /// A new search resets count and destroys the old rows, so indexes restart at 0; page
        /// chaining then follows the same rule as in Init.
        /// </summary>
        private void OnGetCommunities(Community[] communities, int page)
        {
            count = 0;
            commonMethods.unblock.Invoke();
            content.DestroyAllChildren();
            foreach (var community in communities)
            {
                Instantiate(communitySearchPrefab, content)
                    .Init(community, count, OnJoin, OnDescriptionClicked);
                count++;
            }

            if (page != 0 && count < 30)
            {
                social.GetCommunities(searchCommunitiesText.text, page, () => { }, OnDownloadedMore, OnErrorGetCommunities);
            }
        }

        private void OnJoin(Community community, int index)
        {
            // The index is captured in the lambda because JoinCommunity's success callback passes
            // only the community.
            social.JoinCommunity(community, commonMethods.block, c => OnCommunityJoined(c, index), OnErrorCommunityJoined);
        }
        private void OnCommunityJoined(Community community, int index)
        {
            commonMethods.unblock.Invoke();
            parameter.onCommunityJoined(community, "search", index);
        }
        private void OnErrorCommunityJoined(UnityWebRequest error)
        {
			commonMethods.unblock.Invoke();
            // Only a 428 reply gets a message; any other failure just unblocks the screen.
            if (error.responseCode == 428)
            {
                var text = translationsManager.GetText("social.community.full", "This community is full");
                Manager.Get<OverlayManager>().ShowTextOverlayContent(text, () => { });
            }
		}
        #endregion
       
    }
}
