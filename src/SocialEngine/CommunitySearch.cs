/*
 * Fills one row of community search results with the community's name, emblem and member count,
 * and sends clicks on its join and description buttons back to the caller. Each callback receives
 * the community and the row's index in the list.
 */
using System;
using Common.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SocialEngine
{
    public class CommunitySearch : MonoBehaviour
    {
        public Image image;
        public TextMeshProUGUI text;
        public TextMeshProUGUI playersCount;
        public Button joinButton;
        public Button descriptionButton;

        Community community;
        Action<Community, int> onDescriptionClicked;
        int index;

        public void Init(Community community, int index, Action<Community, int> onJoin, Action<Community, int> onDescriptionClicked)
        {
            this.community = community;
            this.onDescriptionClicked = onDescriptionClicked;
            this.index = index;

            text.text = community.name;
            // The community's avatar field is used as an index into the social manager's emblem
            // sprites, so it must fall inside that array.
            image.sprite = Manager.Get<GameSocialManager>().emblemsSprites[community.avatar];

            var maxMembers = Manager.Get<ModelManager>().social.communityMaxMembers;
            // Shows current members against the configured maximum, e.g. "12/30".
            playersCount.text = $"{community.playerCount}/{maxMembers}";

            // The join lambda captures the arguments directly; the description click goes through
            // the stored fields instead.
            joinButton.AddClickListener(() => { onJoin(community, index); });

            descriptionButton.AddClickListener(OnDescriptionClicked);
        }

        void OnDescriptionClicked()
        {
            onDescriptionClicked(community, index);
        }
    }
}
