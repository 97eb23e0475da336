/*
 * Displays one community member as an avatar with a status icon and optional settings or leader
 * badges, and reports clicks back to the caller. Init stores the member data and both callbacks,
 * sets the sprites and wires the two buttons. Each click reads the avatar's world-space rectangle
 * so the caller can place a popup beside it. The avatar button passes only the first corner. The
 * settings button passes all four corners, the status sprite and the badge sprite chosen at Init.
 */
using Common.Managers;
using Common.Waterfall;
using UnityEngine;
using UnityEngine.UI;

namespace SocialEngine
{
    public class CommunityMemberIcon : MonoBehaviour
    {
        public Image avatar;
        public Image statusIcon;
        public Button settingsButton;
        public Button avatarButton;
        public GameObject settingsButtonObject;
        public GameObject leaderButtonObject;
        public Image leaderImage;
        public Image settingsImage;

        CommunityPlayerData data;
        System.Action<Vector3, CommunityPlayerData> onMemberSelected;
        System.Action<CommunityPlayerData, Vector3[], Sprite, Sprite> onSettingsClicked;

        public void Init(bool showLeader, bool showSettings, CommunityPlayerData data, System.Action<Vector3, CommunityPlayerData> onMemberSelected, System.Action<CommunityPlayerData, Vector3[], Sprite, Sprite> onSettingsClicked, Sprite accountSprite, Sprite statusSprite)
        {
            avatar.sprite = accountSprite;
            statusIcon.sprite = statusSprite;
            this.data = data;
            this.onMemberSelected = onMemberSelected;
            this.onSettingsClicked = onSettingsClicked;
            avatarButton.AddClickListener(OnClickAvatar);
            // Settings wins over leader: showSettings gives the settings sprite, showLeader alone
            // gives the leader sprite, and neither gives null.
            var sprite = showSettings ? settingsImage.sprite : showLeader ? leaderImage.sprite : null;
            settingsButton.AddClickListener(() =>
            {
                onSettingsClicked.Invoke(data, GetCorners(), statusSprite, sprite);
            });
            settingsButtonObject.gameObject.SetActive(showSettings);
            leaderButtonObject.gameObject.SetActive(showLeader);
        }

        /// <summary>
        /// Fills a new four-element array with the avatar's world-space corners in Unity's order:
        /// bottom-left, top-left, top-right, bottom-right.
        /// </summary>
        private Vector3[] GetCorners()
        {
            var corners = new Vector3[4];
            avatar.GetComponent<RectTransform>().GetWorldCorners(corners);
            return corners;
        }

        void OnClickAvatar()
        {
            onMemberSelected(GetCorners()[0], data);
        }
    }
}
