/*
 * Shows a community's name, emblem, description and member count against the configured maximum.
 * Only a leader gets an editable description and the settings button that focuses it. OK sends a
 * changed description of at most 140 characters to onChangeDescription and then hides the popup;
 * leave calls onLeaveCommunity and hides it.
 */
using Common.Managers;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SocialEngine
{
    public class CommunityDescriptionParameter : SocialPopupParameter
    {
        public string communityName;
        public int playerCount;
        public string description;
        public bool isLeader;
        public Action<string> onChangeDescription;
        public Action onLeaveCommunity;
        public Sprite emblem;
    }

    public class SocialPopupCommunityDescription : SocialPopup<CommunityDescriptionParameter>
    {
        public TextMeshProUGUI nameText;
        public TextMeshProUGUI playerCount;
        public TMP_InputField descriptionText;
        public Image emblem;
        public Button settingsButton;
        public Button okButton;
        public Button leaveButton;
        public override void Init(CommunityDescriptionParameter socialPopupParameter)
        {
            base.Init(socialPopupParameter);

            nameText.text = parameter.communityName;
            descriptionText.text = parameter.description;
            descriptionText.interactable = parameter.isLeader;
            emblem.sprite = parameter.emblem;

            okButton.AddClickListener(OnOkButtonClicked);
            leaveButton.AddClickListener(OnLeaveButtonCLicked);
            settingsButton.AddClickListener(OnSettingsClicked);
            settingsButton.gameObject.SetActive(parameter.isLeader);
            var max = Manager.Get<ModelManager>().social.communityMaxMembers;
            // For example, 12 members with a maximum of 30 show "12/30".
            playerCount.text = string.Format("{0}/{1}", parameter.playerCount, max);
        }

        private void OnLeaveButtonCLicked()
        {
            // The callback runs before the hide animation starts.
            parameter.onLeaveCommunity();
            Hide();
        }

        private void OnSettingsClicked()
        {
            descriptionText.ActivateInputField();
        }

        private void OnOkButtonClicked()
        {
            // A length under 141 means at most 140 characters. Longer or unchanged text is dropped
            // without notice, but the popup still hides.
            if (descriptionText.text.Length < 141 && descriptionText.text != parameter.description)
            {
                parameter.onChangeDescription(descriptionText.text);
            }
            Hide();
        }
    }
}
