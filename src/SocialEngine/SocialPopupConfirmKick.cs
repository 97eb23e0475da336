/*
 * Asks for confirmation before kicking a player. It shows the player's avatar and a translated
 * prompt formatted with the player's name as argument {0}. Confirm starts the hide animation and
 * then runs onConfirm; abort only hides.
 */
using Common.Managers;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SocialEngine
{
    public class ConfirmKickParameter : SocialPopupParameter
    {
        public Action onConfirm;
        public Sprite playerAvatar;
        public string playerName;
    }

    public class SocialPopupConfirmKick : SocialPopup<ConfirmKickParameter>
    {
        public Button confirmButton;
        public Button abortButton;
        public Image avatar;
        public TextMeshProUGUI areYouSureText;

        public override void Init(ConfirmKickParameter socialPopupParameter)
        {
            base.Init(socialPopupParameter);

            avatar.sprite = parameter.playerAvatar;
            confirmButton.AddClickListener(OnConfirm);
            abortButton.AddClickListener(Hide);

            var text = Manager.Get<TranslationsManager>().GetText("social.community.kick", "Kick");
            // The fallback text "Kick" has no {0} placeholder, so the name appears only if the
            // translation contains one.
            areYouSureText.text = string.Format(text, parameter.playerName);
        }

        public void OnConfirm()
        {
            Hide();
            parameter.onConfirm();
        }
    }
}
