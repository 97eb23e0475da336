/*
 * Popup that reports the community the player left, inserting its name into the translated "You
 * left {0}" text; the OK button hides it.
 */
using Common.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SocialEngine
{
	public class LeftCommunityParameter : SocialPopupParameter
	{
		public string communityName;
	}
	
	public class SocialPopupLeftCommunity : SocialPopup<LeftCommunityParameter>
	{
		public TextMeshProUGUI leftCommunityText;
		public Button okButton;

		public override void Init(LeftCommunityParameter socialPopupParameter)
		{
			base.Init(socialPopupParameter);
			string text = Manager.Get<TranslationsManager>().GetText("social.left.community", "You left {0}");
			leftCommunityText.text = string.Format(text, parameter.communityName);
			
			okButton.AddClickListener(Hide);
		}
	}
}
