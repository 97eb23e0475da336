/*
 * Popup that shows a community's name, description, emblem and a member count such as "12/30"
 * against the configured maximum. Join passes the community and its list index back through onJoin
 * and then hides the popup; exit only hides it.
 */
using Common.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SocialEngine
{
	public class JoinCommunityParameter : SocialPopupParameter
	{
		public int index;
		public Community community;
		public int playerCount;
		public string description;
		public Sprite emblem;
		public System.Action<Community, int> onJoin;
	}
	
	public class SocialPopupJoinCommunity : SocialPopup<JoinCommunityParameter>
	{
		public TextMeshProUGUI nameText;
		public TextMeshProUGUI playerCount;
		public TMP_InputField descriptionText;
		public Image emblem;

		public Button exitButton;
		public Button joinButton;

		public override void Init(JoinCommunityParameter socialPopupParameter)
		{
			base.Init(socialPopupParameter);

			nameText.text = parameter.community.name;
			descriptionText.text = parameter.description;
			emblem.sprite = parameter.emblem;
			
			joinButton.AddClickListener(OnJoinButtonCLicked);
			exitButton.AddClickListener(Hide);

			int communityMaxMembers = Manager.Get<ModelManager>().social.communityMaxMembers;

			playerCount.text = $"{parameter.playerCount}/{communityMaxMembers}";
		}

		private void OnJoinButtonCLicked()
		{
			// The index is handed back unchanged, so the caller can tell which entry of its list
			// was picked.
			parameter.onJoin(parameter.community, parameter.index);
			
			Hide();
		}
	}
}
