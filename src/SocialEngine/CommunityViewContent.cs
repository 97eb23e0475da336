/*
 * Runs the community screen: the member strip, the chat list, the ask-lives button with its
 * cooldown, and popups for description, member info, kick and leave. Init builds the member list
 * first, then asks the social manager for the chat and polls again every 30 seconds. Each chat
 * reply rebuilds every message row, using playersData for names and avatars. Server actions follow
 * one shape: commonMethods.block is passed as the start callback, and each success or error
 * handler calls commonMethods.unblock. Life requests answered and the ask-lives cooldown end are
 * stored in PlayerPrefs, so both last after the screen closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common.Managers;
using Common.Utils;
using Facebook.Unity;
using Newtonsoft.Json;
using TMPro;
using UniRx;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine;

namespace SocialEngine
{
    public class CommunityViewParameter : SocialContentParameter
    {
        public PlayerData player;
        public string communityName;
        public CommunityData data;
        public Action onLeaveCommunity;
    }

    public class CommunityViewContent : SocialContent<CommunityViewParameter>
    {
        public CommunityMemberIcon memberPrefab;
        public CommunityMessage messagePrefab;
        public CommunityMessage messageJoinPrefab;
        public CommunityMessageLife messageLifePrefab;
        public GiftLifeAnimation giftLifePrefab;
        public SocialPopupCommunityDescription communityDescriptionPrefab;
        public SocialPopupMemberInfo memberInfoPrefab;
        public SocialPopupShowButton showButtonPrefab;
        public SocialPopupConfirmLeave confirmLeavePrefab;
        public SocialPopupConfirmKick confirmKickPrefab;

        SocialPopupCommunityDescription communityDescriptionInstance;
        SocialPopupMemberInfo memberInfoInstance;
        SocialPopupShowButton showButtonInstance;
        SocialPopupConfirmLeave confirmLeaveInstance;
        SocialPopupConfirmKick confirmKickInstance;

        [Header("Transforms")]
        public Transform membersContent;
        public Transform messagesContent;
        public RectTransform messagesLayout;

        [Header("Buttons")]
        public Button askLivesButton;
        public Button sendMessageButton;
        public Button descriptionButton;
        public Button membersButton;

        [Header("Images")]
        public Image emblem;
        public Image askLivesImage;

        [Header("Inputs fields")]
        public InputField messageText;

        [Header("TextMeshPro")]
        public TextMeshProUGUI communityNameText;
        public TextMeshProUGUI askLivesText;

        [Header("Sprites")]
        public Sprite activeSprite;
        public Sprite inactiveSprite;
        public Sprite offlineSprite;

        [Header("GameObjects")]
        public GameObject activeAskLives;
        public GameObject inactiveAskLives;
        public GameObject[] arrows;

        [Header("Rects")]
        public ScrollRect messagesRect;
        public ScrollRect membersRect;

        [Header("Layout Elements")]
        public LayoutElement membersLayout;

        /// <summary>
        /// Holds the latest array received from UpdateChat, replaced on each refresh.
        /// </summary>
        GameSocialManager.ChatMessage[] chatMessages;
        bool isLeader;
        /// <summary>
        /// Stores the members panel's full height from the layout, so ShowMembers can expand back
        /// to it after Init collapses the panel to 0.
        /// </summary>
        float membersLayoutPreferedHeight;
        /// <summary>
        /// Maps player id to name (First) and avatar index (Second). CreateMembers fills it, and
        /// chat rows and the description popup's player count read it.
        /// </summary>
        Dictionary<string, PlayerData> playersData;

        /// <summary>
        /// Each read parses the stored JSON and keeps only entries under one day old. For example,
        /// an entry from 25 hours ago is dropped. Because callers read, add and write back, every
        /// write also removes the expired entries.
        /// </summary>
        List<EnergyResponse> energyResponses
        {
            get
            {
                var now = DateTime.Now;
                const string key = "energy.responses";
                return JsonConvert.DeserializeObject<List<EnergyResponse>>(PlayerPrefs.GetString(key, "[]"))
                    .Where(response => (now - response.time).TotalDays < 1)
                    .ToList();
            }
            set
            {
                const string key = "energy.responses";
                PlayerPrefs.SetString(key, JsonConvert.SerializeObject(value));
            }
        }

        /// <summary>
        /// Holds the persisted time when asking for lives becomes allowed again. With no stored
        /// key, the value comes from DateTime.Now.SubtractADay().
        /// </summary>
        DateTime askLivesCooldownEnd
        {
            get
            {
                return PlayerPrefs.HasKey("ask.lives.cooldown")
                    ? JsonConvert.DeserializeObject<DateTime>(PlayerPrefs.GetString("ask.lives.cooldown"))
                    : DateTime.Now.SubtractADay();
            }
            set
            {
                PlayerPrefs.SetString("ask.lives.cooldown", JsonConvert.SerializeObject(value));
            }
        }

        /// <summary>
        /// Holds one chat message id the player has answered or posted, with the time it was
        /// recorded.
        /// </summary>
        struct EnergyResponse
        {
            public DateTime time;
            public int id;
        }

        class PlayerData : Pair<string, int>
        {
            public PlayerData(string first, int second) : base(first, second) { }
        }

        public override void Init(GameSocialManager social, TranslationsManager translationsManager, SocialContentParameter socialParameter)
        {
            base.Init(social, translationsManager, socialParameter);

            // Members must be built before the chat arrives, because OnGetChatMessages looks up
            // each sender in playersData.
            CreateMembers();

            sendMessageButton.AddClickListener(OnSendMessageClicked);

            social.UpdateChat(
                parameter.player.name,
                parameter.communityName,
                OnGetChatMessages);

            communityNameText.text = parameter.communityName;
            emblem.sprite = social.emblemsSprites[parameter.data.avatar];

            descriptionButton.AddClickListener(OnClickDescriptionButton);

            askLivesButton.AddClickListener(OnAskLivesClicked);

            membersButton.AddClickListener(OnMembersButton);

            var cooldownEnd = askLivesCooldownEnd;

            if (DateTime.Now <= cooldownEnd)
            {
                EnableAskLivesTimer(cooldownEnd);
            }

            // Polls the chat every 30 seconds. AddTo(this) ends the subscription when this
            // component is destroyed.
            Observable
                .Interval(TimeSpan.FromSeconds(30))
                .Subscribe(l =>
                {
                    social.UpdateChat(parameter.player.name, parameter.communityName, OnGetChatMessages);

                }).AddTo(this);

            // Saves the panel's designed height, then collapses the members panel so it starts
            // hidden.
            membersLayoutPreferedHeight = membersLayout.preferredHeight;
            membersLayout.preferredHeight = 0f;

            // This is compared against a fresh DateTime.Now. During an active cooldown it repeats
            // the disable that EnableAskLivesTimer already applied.
            EnableAskLives(cooldownEnd < DateTime.Now);
        }

        void OnMembersButton()
        {
            // Asks for the opposite of the current state, so each press toggles the panel.
            StartCoroutine(ShowMembers(!areMembersShown));
        }

        bool isShowing;
        bool areMembersShown;

        /// <summary>
        /// Animates the members panel height over 0.25 seconds. A press made while the animation
        /// runs is ignored.
        /// </summary>
        IEnumerator ShowMembers(bool show)
        {
            if (isShowing)
                yield break;

            isShowing = true;

            const float duration = 0.25f;
            var end = DateTime.Now.AddSeconds(duration);

            // The flag flips when the animation starts, not when it ends, so the next press
            // already requests the opposite state.
            areMembersShown = !areMembersShown;

            var currentHeight = membersLayout.preferredHeight;
            var targetHeight = show ? membersLayoutPreferedHeight : 0f;

            // Mathf.Lerp clamps its factor to 0..1, so once the 0.25 seconds pass, the height
            // equals the target exactly and the loop ends. Halfway through, for example, a height
            // of 0 animating to 200 reads 100.
            while (!Mathf.Approximately(targetHeight, membersLayout.preferredHeight))
            {
                var time = (float)(end - DateTime.Now).TotalSeconds;
                var height = Mathf.Lerp(currentHeight, targetHeight, (duration - time) / duration);
                membersLayout.preferredHeight = height;

                yield return null;
            }

            isShowing = false;
        }

        /// <summary>
        /// Treats a popup as open while its instance reference is non-null. A destroyed Unity
        /// object compares equal to null, so a popup counts as closed once it has been destroyed.
        /// </summary>
        public override bool hasPushedPopup => communityDescriptionInstance != null
                                      || memberInfoInstance != null
                                      || showButtonInstance != null
                                      || confirmLeaveInstance != null
                                      || confirmKickInstance != null;

        public override void ClosePopup()
        {
            if (memberInfoInstance != null)
                memberInfoInstance.Hide();

            if (communityDescriptionInstance != null)
                communityDescriptionInstance.Hide();

            if (showButtonInstance != null)
                showButtonInstance.Hide();

            if (confirmLeaveInstance != null)
                confirmLeaveInstance.Hide();

            if (confirmKickInstance != null)
                confirmKickInstance.Hide();
        }

        /// <summary>
        /// Spawns the gift animation as a child of this screen at the given world position and
        /// passes it the reward amount.
        /// </summary>
        void SpawnGiftLifeAnimation(Vector3 position, int reward)
        {
            Instantiate(
                giftLifePrefab,
                position,
                Quaternion.identity,
                transform)
                .Init("play", reward);
        }

        /// <summary>
        /// Chooses an activity icon from the minutes since the player's last activity. With
        /// activeTime 5 and inactiveTime 60, for example, 3 minutes gives active, 30 gives inactive
        /// and 90 gives offline.
        /// </summary>
        Sprite GetActivitySprite(DateTime now, DateTime activity)
        {
            var minutesDelta = (now - activity).TotalMinutes;
            var socialModel = Manager.Get<ModelManager>().social;

            if (minutesDelta < socialModel.activeTime)
                return activeSprite;

            if (minutesDelta < socialModel.inactiveTime)
                return inactiveSprite;

            return offlineSprite;
        }

        /// <summary>
        /// Rebuilds the member strip and playersData from parameter.data. The leader is shown
        /// first; otherwise the current player comes first, followed by the leader, and then the
        /// other players.
        /// </summary>
        void CreateMembers()
        {
            membersContent.DestroyAllChildren();

            playersData = new Dictionary<string, PlayerData>();
            isLeader = parameter.data.player.id == parameter.data.leader.id;

            // Activity is measured against the server-supplied timestamp in the community data,
            // not the device clock.
            var now = parameter.data.activityTimestamp;

            if (isLeader)
            {
                playersData.Add(parameter.data.leader.id, new PlayerData(parameter.data.leader.name, parameter.data.leader.avatar));

                Instantiate(memberPrefab, membersContent)
                    .Init(true, false, parameter.data.leader, OnMemberSelected, OnPlayerClickedPlayer,
                        social.accountSprites[parameter.data.leader.avatar],
                        GetActivitySprite(now, parameter.data.leader.lastActivity));
            }
            else
            {
                playersData.Add(parameter.data.player.id, new PlayerData(parameter.data.player.name, parameter.data.player.avatar));

                Instantiate(memberPrefab, membersContent)
                    .Init(false, false, parameter.data.player, OnMemberSelected, OnPlayerClickedPlayer,
                        social.accountSprites[parameter.data.player.avatar],
                        GetActivitySprite(now, parameter.data.player.lastActivity));

                playersData.Add(parameter.data.leader.id, new PlayerData(parameter.data.leader.name, parameter.data.leader.avatar));

                // When the viewer is not the leader, tapping the leader's tile does nothing.
                Instantiate(memberPrefab, membersContent)
                    .Init(true, false, parameter.data.leader, OnMemberSelected,
                        delegate { },
                        social.accountSprites[parameter.data.leader.avatar],
                        GetActivitySprite(now, parameter.data.leader.lastActivity));
            }

            foreach (var player in parameter.data.players)
            {
                Action<CommunityPlayerData, Vector3[], Sprite, Sprite> callback;

                if (isLeader)
                    callback = OnLeaderClickedPlayer;
                else
                    callback = OnPlayerClickedOtherPlayer;


                // Players with an empty id or name get no tile and no playersData entry.
                if (player.id.IsNullOrEmpty() || player.name.IsNullOrEmpty())
                    continue;

                // Dictionary.Add throws on a repeated id, so the data must not list the same
                // player twice, for example also as leader or as the current player.
                playersData.Add(player.id, new PlayerData(player.name, player.avatar));



                Instantiate(memberPrefab, membersContent)
                    .Init(false, isLeader, player, OnMemberSelected, callback,
                    social.accountSprites[player.avatar],
                    GetActivitySprite(now, player.lastActivity));
            }

            // With fewer than 9 tiles, horizontal scrolling is turned off and the scroll arrows
            // are hidden.
            if (membersContent.childCount < 9)
            {
                membersRect.horizontal = false;

                foreach (var arrow in arrows)
                {
                    arrow.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Disables the ask-lives button and shows the remaining time, refreshed every frame. When
        /// the cooldown ends, the button is enabled and its normal label restored.
        /// </summary>
        void EnableAskLivesTimer(DateTime cooldownEnd)
        {
            EnableAskLives(false);

            const string textKey = "social.ask.lives.format";
            const string defaultText = "{0}h:{1}min";

            var format = translationsManager.GetText(textKey, defaultText);
            var time = cooldownEnd - DateTime.Now;
            // TimeSpan.Hours and Minutes are parts of the duration, not totals. For example,
            // 1:30:20 remaining shows as "1h:30min".
            askLivesText.text = string.Format(format, time.Hours, time.Minutes);

            var timer = Observable
                .EveryUpdate()
                .Subscribe(l =>
                {
                    var remaining = cooldownEnd - DateTime.Now;
                    askLivesText.text = string.Format(format, remaining.Hours, remaining.Minutes);
                })
                .AddTo(gameObject);

            // When the cooldown ends, the per-frame text update is disposed and the button is
            // enabled again; both end with the screen if it goes first.
            Observable
                .Timer(cooldownEnd - DateTime.Now)
                .Subscribe(l =>
                {
                    timer.Dispose();
                    EnableAskLives(true);

                    const string key = "social.ask.lives";
                    const string def = "Ask lives";
                    askLivesText.text = translationsManager.GetText(key, def);
                })
                .AddTo(gameObject);
        }

        void EnableAskLives(bool enabled)
        {
            askLivesButton.interactable = enabled;
            activeAskLives.SetActive(enabled);
            inactiveAskLives.SetActive(!enabled);
        }

        /// <summary>
        /// Opens a popup with the member's name and last activity at the tapped position. The
        /// instance is kept so hasPushedPopup and ClosePopup can find it.
        /// </summary>
        void OnMemberSelected(Vector3 position, CommunityPlayerData player)
        {
            memberInfoInstance = Instantiate(memberInfoPrefab, transform);
            memberInfoInstance.Init(new MemberInfoParameter
            {
                playerName = player.name,
                position = position,
                time = player.lastActivity
            });
        }

        void OnPlayerClickedPlayer(CommunityPlayerData data, Vector3[] corners, Sprite activity, Sprite settings)
        {
        }

        // Calls when leader click on other members avatar
        void OnLeaderClickedPlayer(CommunityPlayerData data, Vector3[] corners, Sprite activity, Sprite settings)
        {
            const string kickTextKey = "social.community.kick";
            const string kickDefaultText = "Kick";
            // The translated text is formatted with the member's name, so a translation with {0}
            // can include it; the default "Kick" has no placeholder.
            var kickText = translationsManager.GetText(kickTextKey, kickDefaultText);

            showButtonInstance = Instantiate(showButtonPrefab, transform);
            // Shows a small popup at the tile's corners whose button opens the kick confirmation
            // for this member.
            showButtonInstance.Init(new ShowButtonParameter
            {
                corners = corners,
                onButton = () => { OnKickMember(data); },
                buttonText = string.Format(kickText, data.name),
                icon = social.accountSprites[data.avatar],
                activity = activity,
                settings = settings
            });
        }

        void OnPlayerClickedOtherPlayer(CommunityPlayerData data, Vector3[] corners, Sprite activity, Sprite setting)
        {
        }

        /// <summary>
        /// When offline it returns without opening the confirmation.
        /// </summary>
        void OnKickMember(CommunityPlayerData data)
        {
            if (commonMethods.isInternetUnreachable())
                return;

            confirmKickInstance = Instantiate(confirmKickPrefab, transform);
            confirmKickInstance.Init(new ConfirmKickParameter
            {
                playerName = data.name,
                playerAvatar = social.accountSprites[data.avatar],
                onConfirm = () => { OnConfirmKickClicked(data.id); }
            });
        }

        /// <summary>
        /// Asks the server to remove the member. On success, OnConfirmKicked updates the local
        /// list; on error, the popup is unblocked and the error logged.
        /// </summary>
        void OnConfirmKickClicked(string id)
        {
            social.KickFromCommunity(
                id,
                parameter.communityName,
                commonMethods.block,
                OnConfirmKicked,
                OnErrorConfirmKicked);
        }

        void OnConfirmKicked(string id)
        {
            commonMethods.unblock();

            // The member is dropped from the local list, and the strip and playersData are then
            // rebuilt so the member count stays correct.
            parameter.data.players = parameter.data.players
                .Where(p => p.id != id).ToArray();

            CreateMembers();
        }

        void OnErrorConfirmKicked(string error)
        {
            commonMethods.unblock();
            Debug.LogError(error);
        }

        /// <summary>
        /// Reached from the description popup's leave action. On confirmation, the player is
        /// removed on the server and the owner's onLeaveCommunity is called.
        /// </summary>
        void OnCommunityLeave()
        {
            if (commonMethods.isInternetUnreachable())
                return;

            confirmLeaveInstance = Instantiate(confirmLeavePrefab, transform);
            confirmLeaveInstance.Init(new ConfirmLeaveParameter
            {
                communityName = parameter.communityName,
                communityEmblem = emblem.sprite,
                onConfirm = OnConfirmLeaveClicked
            });
        }

        void OnConfirmLeaveClicked()
        {
            social.RemoveFromCommunity(
                parameter.communityName,
                commonMethods.block,
                OnConfirmLeave,
                OnErrorConfirmLeave);
        }

        void OnConfirmLeave()
        {
            commonMethods.unblock();
            parameter.onLeaveCommunity();
        }

        void OnErrorConfirmLeave(string error)
        {
            commonMethods.unblock();
            Debug.LogError(error);
        }

        /// <summary>
        /// The description and emblem come from social.communityData, not parameter.data. The
        /// player count is the number of members in playersData, including the leader and the
        /// current player.
        /// </summary>
        void OnClickDescriptionButton()
        {
            communityDescriptionInstance = Instantiate(communityDescriptionPrefab, transform);
            communityDescriptionInstance.Init(new CommunityDescriptionParameter
            {
                communityName = parameter.communityName,
                description = social.communityData.description,
                isLeader = isLeader,
                onChangeDescription = OnChangeDescription,
                emblem = social.emblemsSprites[social.communityData.avatar],
                playerCount = playersData.Count,
                onLeaveCommunity = OnCommunityLeave
            });
        }

        /// <summary>
        /// On success, the new description is stored in social.communityData, so the next time the
        /// popup opens it shows the new text.
        /// </summary>
        void OnChangeDescription(string description)
        {
            social.SetDescription(
                parameter.communityName,
                description,
                commonMethods.block,
                OnSuccessChangeDescription,
                OnErrorChangeDescription);
        }

        void OnSuccessChangeDescription(string description)
        {
            commonMethods.unblock();
            social.communityData.description = description;
        }

        void OnErrorChangeDescription(string error)
        {
            commonMethods.unblock();
            Debug.LogError(error);
        }

        /// <summary>
        /// Clears and recreates every message row on each refresh. The received array is walked in
        /// reverse, then the list scrolls to the bottom.
        /// </summary>
        void OnGetChatMessages(GameSocialManager.ChatMessage[] chatMessages)
        {
            messagesContent.DestroyAllChildren();

            this.chatMessages = chatMessages;

            const string textKey = "social.unnamed.player";
            const string defaultText = "Unnamed";
            var unnamed = translationsManager.GetText(textKey, defaultText);

            foreach (var chatMessage in chatMessages.Reverse())
            {
                // Senders missing from playersData are shown as the translated "Unnamed" with
                // avatar sprite 0.
                var playerData = playersData.ContainsKey(chatMessage.p) ? playersData[chatMessage.p] : new PlayerData(unnamed, 0);

                if (chatMessage.t.IsNOTNullOrEmpty())
                {
                    switch (chatMessage.t)
                    {
                        // For a life request, the gift button is active only if this message id is
                        // not among responses recorded in the last day. The button is shown only
                        // when someone other than the current player sent the request.
                        case "eReq":
                            Instantiate(messageLifePrefab, messagesContent).Init(
                                !energyResponses.Any(res => res.id == chatMessage.id),
                                chatMessage.p != parameter.data.player.id,
                                social.accountSprites[playerData.Second],
                                chatMessage,
                                playerData.First,
                                OnGiftLifeClicked);
                            break;
                        case "join":
                            Instantiate(messageJoinPrefab, messagesContent).Init(
                                social.accountSprites[playerData.Second],
                                chatMessage,
                                playerData.First);
                            break;
                    }

                    // Typed messages never fall through to the plain row, and any type other than
                    // "eReq" or "join" produces no row at all.
                    continue;
                }

                Instantiate(messagePrefab, messagesContent).Init(
                    social.accountSprites[playerData.Second],
                    chatMessage,
                    playerData.First
                );
            }

            // Rebuilding the layout at once lets the scroll position apply to the new content
            // height in this frame; 0 is the bottom.
            LayoutRebuilder.ForceRebuildLayoutImmediate(messagesLayout);
            messagesRect.verticalNormalizedPosition = 0f;

            // Records these messages as seen and unblocks, which covers flows such as asking for
            // lives that blocked before refreshing the chat.
            social.seenCommunityMessages = chatMessages;
            commonMethods.unblock();
        }

        /// <summary>
        /// The response is recorded and the animation played at the moment of the click, before the
        /// server replies. The entry therefore stays inactive on later refreshes even if the
        /// request fails.
        /// </summary>
        void OnGiftLifeClicked(int msgId, Vector3 position)
        {
            social.RespondEnergy(
                msgId,
                parameter.player.name,
                parameter.communityName,
                () => { },
                OnGiftLife,
                OnErrorGiftLife);

            var responses = energyResponses;
            responses.Add(new EnergyResponse { id = msgId, time = DateTime.Now });
            energyResponses = responses;

            var reward = Manager.Get<ModelManager>().social.energyHcReward;

            SpawnGiftLifeAnimation(position, reward);
        }

        /// <summary>
        /// On server success, reports the stat and adds the configured reward to hard currency.
        /// </summary>
        void OnGiftLife()
        {
            var reward = Manager.Get<ModelManager>().social.energyHcReward;
            Singleton<SocialStatSender>.Get.OnEnergySend(parameter.communityName, parameter.data.avatar, reward);

            commonMethods.unblock();

            AddHC(reward);
        }

        void AddHC(int reward)
        {
            Manager.Get<CurrencyManager>().hardCurrency.Value += reward;
        }

        void OnErrorGiftLife(string error)
        {
            commonMethods.unblock();
            Debug.LogError(error);
        }

        /// <summary>
        /// Offline or empty input does nothing. Otherwise the field is cleared at once, and the
        /// chat refreshes after the post succeeds.
        /// </summary>
        void OnSendMessageClicked()
        {
            if (commonMethods.isInternetUnreachable())
                return;

            var text = messageText.text;

            if (text.IsNOTNullOrEmpty())
            {
                social.PostToChat(
                    parameter.communityName,
                    text,
                    "",
                    social.communityData.avatar,
                    OnMessagePosted);

                messageText.text = "";
            }
        }

        void OnAskLivesClicked()
        {
            if (parameter.commonMethods.isInternetUnreachable())
                return;

            var socialModel = Manager.Get<ModelManager>().social;
            // Picks a random message variant. Random.Range with ints excludes the upper bound, so
            // for a count of 3 the keys run from 0 to 2.
            var index = UnityEngine.Random.Range(0, socialModel.askLivesTextCount);

            this.social.RequestEnergy(
                translationsManager.GetText($"social.ask.lives.text.{index}", "I need your help! <3"),
                parameter.communityName,
                commonMethods.block,
                OnAskLives,
                OnErrorAskLives);

            // The cooldown starts and is saved as soon as the request is sent, whatever the
            // outcome. For example, askLivesCooldown 3600 locks the button for one hour, even
            // after the screen is reopened.
            var cooldownEnd = askLivesCooldownEnd = DateTime.Now.AddSeconds(socialModel.askLivesCooldown);
            EnableAskLivesTimer(cooldownEnd);
        }

        /// <summary>
        /// Stores the new request's id among the responses, so the player's own request shows no
        /// active gift button, then refreshes the chat. That refresh also unblocks.
        /// </summary>
        void OnAskLives(int msgId)
        {
            Singleton<SocialStatSender>.Get.OnEnergyRequest(parameter.communityName, parameter.data.avatar);

            var responses = energyResponses;
            responses.Add(new EnergyResponse { id = msgId, time = DateTime.Now });
            energyResponses = responses;

            OnMessagePosted();
            commonMethods.unblock();
        }

        /// <summary>
        /// On failure it only unblocks; the cooldown set on click remains in effect.
        /// </summary>
        void OnErrorAskLives(string error)
        {
            commonMethods.unblock();
        }

        void OnMessagePosted()
        {
            social.UpdateChat(parameter.player.name, parameter.communityName, OnGetChatMessages);
        }
    }
}
