/*
 * Inbox view that shows at most ten messages. Init writes the count label, clamped to 10 and
 * colored fullColor at ten or more, and saves the given list as seen in PlayerPrefs through
 * GameSocialManager. It then builds message rows and adds the help prefab only when the list is
 * empty. With ten or more messages, the first ten get rows and each later one is removed on the
 * server.
 */
namespace SocialEngine
{
    using System.Collections.Generic;
    using Common.Managers;
    using TMPro;
    using UnityEngine;

    [System.Serializable]
    public class InboxParameter : SocialContentParameter
    {
        public List<Message> messages;
    }

    public class InboxContent : SocialContent<InboxParameter>
    {
        public MessageRepresentation messagePrefab;
        public Transform inbox;
        public TextMeshProUGUI messagesCount;
        public GameObject helpPrefab;
        public Color normalColor;
        public Color fullColor;

        public override void Init(GameSocialManager social, TranslationsManager translationsManager, SocialContentParameter socialParameter)
        {
            base.Init(social, translationsManager, socialParameter);
            var text = translationsManager.GetText("social.messages.count", "{0}/10 inbox");
            messagesCount.text = string.Format(text, Mathf.Clamp(parameter.messages.Count,0,10));
            messagesCount.color = parameter.messages.Count >= 10 ? fullColor : normalColor;
            // Stores the full list, including the messages beyond ten that CreateMessages removes.
            social.seenInboxMessages = parameter.messages;
            CreateMessages(parameter.messages);
            if(parameter.messages.Count == 0)
                Instantiate(helpPrefab, transform);
        }

        private void CreateMessages(List<Message> messages)
        {
            if (messages.Count < 10)
            {
                foreach (var message in parameter.messages)
                {
                    var pf = Instantiate(messagePrefab, inbox);
                    pf.Init(message.id, message.name);
                }
            }
            else
            {
                // E.g. 13 messages: indexes 0 to 9 get rows, the label reads 10, and ids at
                // indexes 10 to 12 are sent to RemoveFromInbox.
                for(int i = 0; i < 10; i++) {
                    Instantiate(messagePrefab, inbox).Init(messages[i].id, messages[i].name);
                }
                for(int i = 10; i < messages.Count; i++) {
                    social.RemoveFromInbox(messages[i].id);
                }
            }
        }
    }
}
