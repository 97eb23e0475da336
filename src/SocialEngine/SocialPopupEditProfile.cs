/*
 * Popup for changing the player's name and avatar. Init fills in the current name, builds one
 * SocialAvatar per account sprite and marks the saved one. The first edit of any kind (typing,
 * picking an avatar or rolling a random name) changes the confirm label once. On save, the popup
 * closes at once if nothing was edited or the device is offline. Otherwise an empty name shows an
 * overlay, a first-time edit is saved for free, a paid edit goes through only if the player has
 * enough hard currency, and otherwise the shop opens. The popup hides in every one of these
 * branches.
 */
using System;
using Common.Managers;
using Common.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SocialEngine
{
	public class SocialPopupEditProfile : SocialPopup<EditProfileParameter>
	{
		public SocialAvatar avatarPrefab;
		public Transform avatarsContent;
		public InputField nameInput;
		public Button confirmButton;
		public Button randomButton;
		public TextMeshProUGUI confirmText;

		public GameObject edit;
		
		private int selectedIndex;
		
		/// <summary>
		/// Stays true until the PlayerPrefs key exists. The setter ignores the assigned value and
		/// always writes 1, so any assignment ends the first-time state.
		/// </summary>
		private bool firstTime {
			get => !PlayerPrefs.HasKey("social.edit.profile.first.time");
			set => PlayerPrefs.SetInt("social.edit.profile.first.time", 1);
		}

		private SocialAvatar[] avatars;

		private string[] names;
		
		private TranslationsManager translationsManager;
		
		private bool wasProfileEdited;
		
		private bool wasRandomUsed;

		public override void Init(EditProfileParameter socialPopupParameter)
		{
			base.Init(socialPopupParameter);

			translationsManager = Manager.Get<TranslationsManager>();
			confirmText.text = translationsManager.GetText("social.edit.ok", "OK");
			// The text is set before the listener is attached, so filling in the saved name does
			// not count as an edit.
			nameInput.text = parameter.playerData.name;
			selectedIndex = parameter.playerData.avatar;
			nameInput.onValueChanged.AddListener(v => OnProfileEdited());
			avatars = CreateAvatars();
			// Must run after CreateAvatars because it indexes the avatars array with the saved
			// avatar number.
			SelectAvatar(selectedIndex);
			confirmButton.AddClickListener(OnSaveButtonClicked);
			randomButton.AddClickListener(OnRandomButtonClicked);
			names = parameter.names;
			
			// The edit indicator is shown only while the profile has never been saved.
			edit.SetActive(firstTime);
		}

		private SocialAvatar[] CreateAvatars()
		{
			SocialAvatar[] avatars = new SocialAvatar[parameter.accountSprites.Length];
			for (int i = 0; i < parameter.accountSprites.Length; i++)
			{
				avatars[i] = Instantiate(avatarPrefab, avatarsContent);
				avatars[i].Init(i, parameter.accountSprites[i], OnSelectedAvatar);
			}

			return avatars;
		}

		private void OnRandomButtonClicked()
		{
			OnProfileEdited();
			// Setting the text also fires onValueChanged, which calls OnProfileEdited again; the
			// wasProfileEdited guard makes that second call do nothing.
			nameInput.text = Misc.Random(names);
			wasRandomUsed = true;
		}

		private void OnSaveButtonClicked()
		{
			if (!wasProfileEdited)
			{
				Hide();
				return;
			}

			// IsInternetUnreachable returns true when there is no connection, after showing an
			// overlay, so this branch closes the popup while offline.
			if (IsInternetUnreachable())
			{
				Hide();
				return;
			}

			// PlayerPrefs is read once here so the branch below and the stats call see the same
			// value.
			bool firstTime = this.firstTime;
			int price = Manager.Get<ModelManager>().social.editProfilePrice;
			// Names that are empty or only whitespace are rejected; any accepted name is trimmed
			// before saving.
			if (nameInput.text.IsNullOrEmptyAfterTrimmed())
			{
				string text = translationsManager.GetText("social.no.community.name", "Name can't be empty");

				Manager.Get<OverlayManager>().ShowTextOverlayContent(text, () => { });
			}
			else if (firstTime)
			{
				EditProfile(nameInput.text.Trim(), selectedIndex, wasRandomUsed, true, 0);
				// Because the setter always writes the key, assigning true here marks the free
				// edit as used, and later saves take the paid branch.
				this.firstTime = true;
			}
			else if (Manager.Get<CurrencyManager>().HaveEnoughHardCurrency(price))
			{
				EditProfile(nameInput.text.Trim(), selectedIndex, wasRandomUsed, false, price);
			}
			else
			{
				// With too little hard currency nothing is saved; the shop opens and the popup
				// still hides below.
				BookmarkShop.TryToOpenShop(null);
			}

			Hide();
		}
		
		private bool IsInternetUnreachable()
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				string text = Manager.Get<TranslationsManager>().GetText("connection.error.shop",
					"Something went wrong! Check your Internet connection and restart the game.");

				Manager.Get<OverlayManager>().ShowTextOverlayContent(text, () => { });
				return true;
			}
		
			return false;
		}

		private void EditProfile(string name, int avatar, bool randomUsed, bool firstTime, int price)
		{
			// The save callback runs first and the stats report second, both with the same trimmed
			// name, avatar and price.
			parameter.onSaveButtonClicked.Invoke(name, avatar, price);
			Singleton<SocialStatSender>.Get.OnProfileChange(name, avatar, randomUsed, firstTime, price);
		}

		public void OnSelectedAvatar(int index)
		{
			OnProfileEdited();
			SelectAvatar(index);
		}

		/// <summary>
		/// Runs its body once per popup. When the edit is paid the label shows the price; for
		/// example, a price of 50 gives "SAVE: 50" followed by the diamond sprite tag.
		/// </summary>
		private void OnProfileEdited()
		{
			if (!wasProfileEdited)
			{
				wasProfileEdited = true;
				confirmText.text = translationsManager.GetText("social.edit.save", "SAVE");
				if (firstTime)
				{
					confirmText.text = translationsManager.GetText("social.edit.save", "SAVE");
					return;
				}

				string text =  translationsManager.GetText("social.edit.save.pay", "SAVE: {0}<sprite=\"diamondIcon\" index=0>");
				confirmText.text = string.Format(text, Manager.Get<ModelManager>().social.editProfilePrice);
			}
		}
		
		/// <summary>
		/// Clears the highlight on every avatar and then highlights one, so exactly one avatar is
		/// highlighted at a time.
		/// </summary>
		private void SelectAvatar(int index)
		{
			selectedIndex = index;
			foreach (SocialAvatar avatar in avatars)
			{
				avatar.Select(false);
			}

			avatars[index].Select(true);
		}
	}
}
