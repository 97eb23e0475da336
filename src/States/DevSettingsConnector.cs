/*
 * A test panel over the social manager. Start fills the name and community labels from cached
 * player data. It wires buttons to refresh the player info, set the player name, join or create
 * the community typed into the input, and post a chat message. It then polls the chat once a
 * second, rebuilding the message list each time a reply arrives.
 */
using Common.Managers.States.UI;
using SocialEngine;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace States
{
    public class DevSettingsConnector : UIConnector
    {
        public TextComponentProvider userName;
        public TextComponentProvider communityName;
        public Button closeButton;
        public InputField nameInput;
        public Button setPlayerName;
        public InputField communityInput;
        public Button joinCommunity;
        public Button createCommunity;
        public Button updateButton;

        public InputField message;
        public Button postMessage;

        public Transform messageParent;
        public GameObject messagePrefab;

        void Start()
        {
            var social = Common.Managers.Manager.Get<GameSocialManager>();

            closeButton.AddClickListener(() =>
            {
                Common.Managers.Manager.Get<Common.Managers.StateMachineManager>().PopState();
            }, true);

            // These labels show the cached playerData until the update button fetches fresh info.
            userName.SetText(social.playerData.name);
            communityName.SetText(social.playerData.community);


            updateButton.AddClickListener(() =>
            {
                // Only the callback that receives data does anything: it refreshes both labels.
                // The other two callbacks are empty.
                social.GetMyInfo(() => { }, (data) => {
                    userName.SetText(data.name);
                    communityName.SetText(data.community);
                }, (s) => { });
            }, true);

            setPlayerName.AddClickListener(() =>
            {
                // Every callback is empty, so the result of the call is not shown in this panel.
                social.SetPlayer(nameInput.text, 1, () => { }, () => { }, (s) => { });
            }, true);

            joinCommunity.AddClickListener(() =>
            {
                // The community is sent with the typed name and fixed avatar and player count
                // values.
                social.JoinCommunity(new Community()
                {
                    name = communityInput.text,
                    avatar = 1,
                    playerCount = 1
                }, () => { }, (c) => { }, (s) => { });
            }, true);

            createCommunity.AddClickListener(() =>
            {
                social.CreateCommunity(communityInput.text, "Lorem ipsum", -1, () => { }, (c) => { }, (s) => { });
            }, true);

            postMessage.AddClickListener(() =>
            {
                social.PostToChat("", message.text, "", 0, () => { });
            }, true);

            UpdateChat(social);
        }

        void UpdateChat(GameSocialManager social)
        {
            // This flag lets a new request start only after the previous reply has come back, so
            // polls never overlap.
            bool updateFinished = true;
            // AddTo ends the interval when this GameObject is destroyed.
            UniRx.Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe((l) => {
                if (!updateFinished)
                {
                    return;
                }
                updateFinished = false;

                social.UpdateChat("", "Tester2", (messages) =>
                {
                    updateFinished = true;
                    // The list is cleared and rebuilt from each reply, so it shows exactly the
                    // messages returned, in their order.
                    messageParent.DestroyAllChildren();
                    Array.ForEach(messages, (m) =>
                    {
                        var messageObject = Instantiate(messagePrefab, messageParent);
                        messageObject.transform.SetParent(messageObject.transform);
                        messageObject.GetComponent<ChatMessage>().Init(m.p, m.m);
                    });
                });
            }).AddTo(gameObject);
        }
    }
}
