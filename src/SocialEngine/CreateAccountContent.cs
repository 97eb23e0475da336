/*
 * Runs the account-creation screen: one selectable tile per account sprite, a name field prefilled
 * from the social manager's name list, and a create button. On submit, the name is cleaned and its
 * length checked, SetPlayer is called on the server, and on success the new player data goes to
 * onCreateAccount. The flag passed with it tells whether the random-name button was ever pressed.
 */
using System;
using Common.Managers;
using Common.Utils;
using TMPro;
using UnityEngine.UI;
using UnityEngine;

namespace SocialEngine
{
    public class CreateAccountParameter : SocialContentParameter
    {
        /// <summary>
        /// Receives the created player and whether the random-name button was used.
        /// </summary>
        public Action<PlayerData, bool> onCreateAccount;
    }

    public class CreateAccountContent : SocialContent<CreateAccountParameter>
    {
        [Header("Prefabs")]
        public SocialAvatar avatarPrefab;

        [Header("Transforms")]
        public Transform accountsLayout;

        [Header("Buttons")]
        public Button createProfileButton;
        public Button randomButton;

        [Header("Texts")]
        public TextMeshProUGUI createAccountText;
        public TextMeshProUGUI nameText;
        public TextMeshProUGUI createProfileText;

        public InputField nameInputText;

        int selectedAvatar;
        SocialAvatar[] avatars;
        string[] names;

        bool wasRandomUsed;

        public override void TranslateTexts(TranslationsManager translationsManager)
        {
            base.TranslateTexts(translationsManager);

            const string createAccountHeaderKey = "social.create.account.header";
            const string createAccountHeaderText = "Create Account";
            createAccountText.text = translationsManager.GetText(createAccountHeaderKey, createAccountHeaderText);

            const string nameKey = "social.create.account.name";
            const string nameText = "Name:";
            this.nameText.text = translationsManager.GetText(nameKey, nameText);
        }

        public override void Init(GameSocialManager social, TranslationsManager translationsManager, SocialContentParameter socialParameter)
        {
            base.Init(social, translationsManager, socialParameter);

            // Creates one avatar tile per account sprite; each tile's index is the avatar id sent
            // to the server.
            avatars = new SocialAvatar[social.accountSprites.Length];

            for (var i = 0; i < social.accountSprites.Length; i++)
            {
                avatars[i] = Instantiate(avatarPrefab, accountsLayout);
                avatars[i].Init(i, social.accountSprites[i], OnSelectedAvatar);
            }

            // Starts with a random avatar selected, so a tile is always highlighted even if the
            // player never taps one.
            selectedAvatar = UnityEngine.Random.Range(0, avatars.Length);
            OnSelectedAvatar(selectedAvatar);

            createProfileButton.AddClickListener(OnCreateAccountCLicked);

            randomButton.AddClickListener(OnRandomButtonClicked);

            names = social.GetNames();

            // The initial random name does not set wasRandomUsed; only pressing the button does.
            nameInputText.text = Misc.Random(names);
        }

        void OnRandomButtonClicked()
        {
            nameInputText.text = Misc.Random(names);
            wasRandomUsed = true;
        }

        /// <summary>
        /// Deselects every tile and then selects the chosen one, so only one stays highlighted.
        /// </summary>
        void OnSelectedAvatar(int index)
        {
            selectedAvatar = index;

            foreach (var avatar in avatars)
            {
                avatar.Select(false);
            }

            avatars[index].Select(true);
        }

        /// <summary>
        /// Shows the translated message in an overlay when the condition holds, and returns the
        /// condition so callers can stop early.
        /// </summary>
        bool ShowTextOnAssertion(bool condition, string key, string defaultText)
        {
            if (condition)
            {
                var text = translationsManager.GetText(key, defaultText);

                Manager.Get<OverlayManager>().ShowTextOverlayContent(text, () => { });
            }

            return condition;
        }

        void OnCreateAccountCLicked()
        {
            // Empty or whitespace-only input becomes "Player"; otherwise the name is trimmed. For
            // example, "  Bob  " becomes "Bob".
            var name = nameInputText.text.IsNOTNullOrEmpty() && !nameInputText.text.IsNullOrEmptyAfterTrimmed()
                ? nameInputText.text.Trim()
                : "Player";

            // A trimmed name over 14 characters shows the overlay and is not sent; exactly 14 is
            // accepted.
            if (ShowTextOnAssertion(name.Length > 14, "social.long.player.name", "Name cannot be longer than 14 characters"))
            {
                return;
            }
            
            social.SetPlayer(
                name,
                selectedAvatar,
                commonMethods.block,
                () =>
                {
                    commonMethods.unblock();
                    // The new player starts with no community.
                    parameter.onCreateAccount(new PlayerData { name = name, avatar = selectedAvatar, community = null }, wasRandomUsed);
                },
                error => { commonMethods.unblock(); Debug.LogError(error); });
        }
    }
}
