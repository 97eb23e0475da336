/*
 * Drives the social panel header: community and inbox tab buttons, unread markers for inbox and
 * chat, and the player's name and avatar with an edit-profile popup. Init wires the buttons and
 * requests the inbox and chat once, then every 30 seconds. The timer is tied to the GameObject
 * with AddTo, so it stops when the panel is destroyed. A profile edit goes to the server first;
 * the name, avatar and price change only on success. SetContent must be called before the edit
 * button is used, because the popup is parented to that content.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace SocialEngine
{
    public class SocialPanel : MonoBehaviour
    {
        public TextMeshProUGUI avatarName;
        public TextMeshProUGUI unreadMessagesText;
        public GameObject unreadMessagesImage;
        public GameObject unreadChatImage;
        public Image avatar;

        public Button logoButton;
        public Button communityButton;
        public Button inboxButton;
        public Button editProfileButton;

        public GameObject communityButtonEnabled;
        public GameObject communityButtonDisabled;
        public GameObject inboxButtonEnabled;
        public GameObject inboxButtonDisabled;

        public SocialPopupEditProfile editProfile;

        private GameSocialManager social;
        private CommonMethods commonMethods;
        private SocialPopupEditProfile editProfileInstance;
        private Content content;
        /// <summary>
        /// Name (Key) and avatar index (Value) held between the save request and OnSetPlayer, which
        /// takes no arguments.
        /// </summary>
        private KeyValuePair<string, int> newData;
        private int newPrice;

        private Action onCommunityButtonClicked;
        private Action onInboxButtonClicked;
        private Action closePopup;

        private bool wasRandomUsed;
        public bool hasPushedPopup => (editProfileInstance != null);

        public void Init(GameSocialManager social, CommonMethods commonMethods, Action onCommunityButtonClicked, Action onInboxButtonClicked, Action closePopup)
        {
            this.social = social;
            this.commonMethods = commonMethods;
            this.onCommunityButtonClicked = onCommunityButtonClicked;
            this.onInboxButtonClicked = onInboxButtonClicked;
            this.closePopup = closePopup;

            logoButton.AddClickListener(OnCommunityButtonClicked);
            communityButton.AddClickListener(OnCommunityButtonClicked);
            inboxButton.AddClickListener(OnInboxButtonClicked);
            editProfileButton.AddClickListener(CreateEditProfilePopup);
            // The panel starts with the community tab shown as active and the chat marker hidden.
            EnableCommunityButton(true);
            EnableInboxButton(false);
            unreadChatImage.SetActive(false);

            // Inbox errors are ignored; only a successful reply updates the unread marker.
            social.GetInbox(() => { }, OnGetInbox, (string e) => { });
            social.UpdateChat(social.playerData.name, social.playerData.community, OnGetCommunityMessages);
            Observable.Interval(TimeSpan.FromSeconds(30)).Subscribe(l =>
            {
                social.UpdateChat(social.playerData.name, social.playerData.community, OnGetCommunityMessages);
                social.GetInbox(() => { }, OnGetInbox, (string e) => { });
            }).AddTo(gameObject);
        }

        /// <summary>
        /// The chat marker turns on when any message id is missing from seenCommunityMessages; the
        /// scan stops at the first unseen message.
        /// </summary>
        private void OnGetCommunityMessages(GameSocialManager.ChatMessage[] messages)
        {
            var seenMessages = social.seenCommunityMessages;
            var hasMessage = false;
            foreach (var message in messages)
            {
                if (!seenMessages.Any(m => m.id == message.id))
                {
                    hasMessage = true;
                    break;
                }
            }
            unreadChatImage.SetActive(hasMessage);
        }

        /// <summary>
        /// Destroys the editor at once, with no hide animation; Unity then treats the instance as
        /// null, so hasPushedPopup becomes false.
        /// </summary>
        public void ClosePopup()
        {
            if (editProfileInstance != null)
            {
                Destroy(editProfileInstance.gameObject);
            }
        }
        /// <summary>
        /// Counts inbox messages whose ids are not in seenInboxMessages and clamps the count to 10.
        /// For example, 14 unseen messages show "10". With 0, the image is hidden, though its text
        /// is set to "0".
        /// </summary>
        private void OnGetInbox(List<Message> messages)
        {
            var count = 0;
            var seen = social.seenInboxMessages;
            foreach (var message in messages)
            {
                if (!seen.Any(m => m.id == message.id))
                {
                    count++;
                }
            }
            count = Mathf.Clamp(count, 0, 10);
            var hasMessages = count > 0;
            unreadMessagesImage.SetActive(hasMessages);
            unreadMessagesText.text = count.ToString();
        }

        private void EnableCommunityButton(bool enabled)
        {
            communityButtonEnabled.SetActive(enabled);
            communityButtonDisabled.SetActive(!enabled);
        }
        private void EnableInboxButton(bool enabled)
        {
            inboxButtonEnabled.SetActive(enabled);
            inboxButtonDisabled.SetActive(!enabled);
        }
        private void OnCommunityButtonClicked()
        {
            // A click is ignored when isInternetUnreachable returns true; the handler runs only when
            // it returns false.
            if (commonMethods.isInternetUnreachable())
                return;

            // Opening the community tab also clears the chat marker; opening the inbox tab leaves
            // the inbox count until the next refresh.
            EnableCommunityButton(true);
            EnableInboxButton(false);
            unreadChatImage.SetActive(false);
            onCommunityButtonClicked();
        }

        private void OnInboxButtonClicked()
        {
            if (commonMethods.isInternetUnreachable())
                return;

            EnableCommunityButton(false);
            EnableInboxButton(true);
            onInboxButtonClicked();
        }

        public void SetContent(Content content)
        {
            this.content = content;
        }

        private void CreateEditProfilePopup()
        {
            // Closes the current content's popup first; clicking again while the editor is open
            // does nothing more.
            closePopup();
            if (editProfileInstance == null)
            {
                editProfileInstance = Instantiate(editProfile, content.transform);
                editProfileInstance.Init(new EditProfileParameter
                {
                    playerData = social.playerData,
                    accountSprites = social.accountSprites,
                    onSaveButtonClicked = OnSaveButtonClicked,
                    names = social.GetNames()
                });
            }
        }

        /// <summary>
        /// The price is stored for OnSetPlayer; the screen stays blocked until OnSetPlayer or
        /// OnErrorSetPlayer unblocks it.
        /// </summary>
        private void OnSaveButtonClicked(string playerName, int avatar, int price)
        {
            newPrice = price;
            social.SetPlayer(playerName, avatar, commonMethods.block, OnSetPlayer, OnErrorSetPlayer);
            newData = new KeyValuePair<string, int>(playerName, avatar);
        }

        private void OnSetPlayer()
        {
            // Local player data changes and the price is paid only after the server accepts, so a
            // failed save leaves the old name and avatar and costs nothing.
            social.playerData.avatar = newData.Value;
            social.playerData.name = newData.Key;
            Common.Managers.Manager.Get<CurrencyManager>().hardCurrency.Value -= newPrice;
            SetPlayer(newData.Key, newData.Value);
            commonMethods.unblock();
        }

        /// <summary>
        /// On failure, the error is logged, the screen is unblocked and the editor is destroyed,
        /// leaving the player data and currency unchanged.
        /// </summary>
        private void OnErrorSetPlayer(string error)
        {
            Debug.LogError(error);
            commonMethods.unblock();
            Destroy(editProfileInstance.gameObject);
        }

        public void SetPlayer(string name, int avatarIndex)
        {
            avatarName.text = name;
            // avatarIndex indexes the accountSprites of the GameSocialManager fetched through
            // Manager, not of the social field stored by Init.
            avatar.sprite = Common.Managers.Manager.Get<GameSocialManager>().accountSprites[avatarIndex];
        }
    }
}
