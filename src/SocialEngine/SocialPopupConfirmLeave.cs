/*
 * Asks for confirmation before leaving a community. It shows the community's emblem and a
 * translated prompt formatted with the community name as argument {0}. Confirm starts the hide
 * animation and then runs onConfirm; abort only hides.
 */
using Common.Managers;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SocialEngine
{
    public class ConfirmLeaveParameter : SocialPopupParameter
    {
        public Action onConfirm;
        public Sprite communityEmblem;
        public string communityName;
    }

    public class SocialPopupConfirmLeave : SocialPopup<ConfirmLeaveParameter>
    {
        public Button confirmButton;
        public Button abortButton;
        public Image emblem;
        public TextMeshProUGUI areYouSureText;

        public override void Init(ConfirmLeaveParameter socialPopupParameter)
        {
            base.Init(socialPopupParameter);

            emblem.sprite = parameter.communityEmblem;
            confirmButton.AddClickListener(OnConfirm);
            abortButton.AddClickListener(Hide);

            var text = Manager.Get<TranslationsManager>().GetText("social.community.leave", "Leave community");
            // The fallback text "Leave community" has no {0} placeholder, so the name appears only
            // if the translation contains one.
            areYouSureText.text = string.Format(text, parameter.communityName);
        }

        private void OnConfirm()
        {
            Hide();
            parameter.onConfirm();
        }
    }
}
