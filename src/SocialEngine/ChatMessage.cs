/*
 * Sets a chat row's player-name and message labels from the two given strings.
 */
using TMPro;
using UnityEngine;

namespace SocialEngine
{
	public class ChatMessage : MonoBehaviour
	{
		public TextMeshProUGUI pName;
		public TextMeshProUGUI message;

		public void Init(string playerName, string pMessage)
		{
			pName.SetText(playerName);
			message.SetText(pMessage);
		}
	}
}
