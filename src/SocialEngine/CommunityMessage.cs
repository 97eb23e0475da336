/*
 * Fills a community chat entry with an avatar sprite, a display name and the message body taken
 * from the chat message's m field.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SocialEngine
{
    public class CommunityMessage : MonoBehaviour
    {
        public Image avatar;
        public TextMeshProUGUI nameText;
        public TextMeshProUGUI messageText;

        public void Init(Sprite avatar, GameSocialManager.ChatMessage chatMessage, string name)
        {
            this.avatar.sprite = avatar;
            this.nameText.text = name;
            this.messageText.text = chatMessage.m;
        }
    }
}
