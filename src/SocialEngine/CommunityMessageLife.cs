/*
 * Renders a chat entry that asks for a life: a slider shows the request's progress, and a gift
 * button lets the viewer answer it once. The caller decides whether the viewer may still respond
 * (buttonActive) and whether to show the button at all (showButton). A successful click hands the
 * message id and the spawn position to onGiftLife, then updates the entry on the spot without
 * waiting for the server.
 */
using System;
using Common.Managers;
using Newtonsoft.Json;
using TMPro;
using UnityEngine.UI;
using UnityEngine;

namespace SocialEngine
{
    public class CommunityMessageLife : CommunityMessage
    {
        public Slider slider;
        public Button giftLife;
        public GameObject active;
        public GameObject inactive;
        public Transform animationSpawnPoint;

        public void Init(bool buttonActive, bool showButton, Sprite avatar, GameSocialManager.ChatMessage chatMessage, string name, Action<int, Vector3> onGiftLife)
        {
            base.Init(avatar, chatMessage, name);
            // The button is usable only when the caller allows it and the request count c is below
            // 5. For example, c = 5 shows the inactive state even when buttonActive is true.
            var isActive = buttonActive && chatMessage.c < 5;
            active.SetActive(isActive);
            inactive.SetActive(!isActive);
            giftLife.gameObject.SetActive(showButton);
            slider.value = chatMessage.c;

            giftLife.AddClickListener(() =>
            {
                // isActive is a local captured by this closure, so once a gift is sent every later
                // click on the same entry does nothing.
                if (!isActive)
                    return;

                // When offline, the entry shows an overlay and returns without changing state, so
                // the viewer can retry once connected.
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    var translations = Manager.Get<TranslationsManager>();
                    const string notConnectedTextKey = "connection.error.shop";
                    const string notConnectedDefaultText = "Something went wrong! Check your Internet connection and restart the game.";
                    var noInternetText = translations.GetText(notConnectedTextKey, notConnectedDefaultText);

                    Manager.Get<OverlayManager>().ShowTextOverlayContent(noInternetText, () => { });
                    return;
                }

                onGiftLife(chatMessage.id, animationSpawnPoint.position);

                isActive = false;

                // The slider moves forward by one right away to match the gift just sent; it does
                // not wait for a refreshed count from the chat.
                slider.value += 1;
                active.SetActive(false);
                inactive.SetActive(true);
            });
        }
    }
}
