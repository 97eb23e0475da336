/*
 * Small popup placed at a given position that shows a member's name and a rough "last seen" age.
 * Any left mouse press or tap closes it.
 */
using System;
using Common.Managers;
using TMPro;
using UnityEngine;

namespace SocialEngine
{
	public class MemberInfoParameter : SocialPopupParameter
	{
		public string playerName;
		public DateTime time;
		public Vector3 position;
	}
	
	public class SocialPopupMemberInfo : SocialPopup<MemberInfoParameter>
	{
		public TextMeshProUGUI playerNameText;
		public TextMeshProUGUI timeText;

		public Transform description;

		private TranslationsManager translations;

		public override void Init(MemberInfoParameter socialPopupParameter)
		{
			base.Init(socialPopupParameter);
			
			translations = Manager.Get<TranslationsManager>();
			
			playerNameText.text = parameter.playerName;
			timeText.text = GetDescriptionText();
			description.position = parameter.position;
			description.position.SetPositionZ(0);
		}

		/// <summary>
		/// Uses integer division on whole days measured from local DateTime.Now, checking years,
		/// then months, weeks and days. For example, 400 days gives "1 years ago", 45 gives "1
		/// months ago", 10 gives "1 weeks ago", and less than one day gives "Today".
		/// </summary>
		private string GetDescriptionText()
		{
			TimeSpan span = DateTime.Now - parameter.time;
			string textLastSeen = translations.GetText("social.last.seen", "Last seen: ");
			if (span.Days >= 365) return textLastSeen + span.Days / 365 + translations.GetText("social.years", " years ago");
			if (span.Days >= 30) return textLastSeen + span.Days / 30 + translations.GetText("social.months", " months ago");
			if (span.Days >= 7) return textLastSeen + span.Days / 7 + translations.GetText("social.weeks", " weeks ago");
			if (span.Days >= 1) return textLastSeen + span.Days + translations.GetText("social.days", " days ago");
			return textLastSeen + translations.GetText("social.today", "Today");
		}
		
		/// <summary>
		/// Closes on any left press, whether inside or outside the popup.
		/// </summary>
		private void Update()
		{
			if (Input.GetMouseButtonDown(0))
			{
				Hide();
			}
		}
	}
}
