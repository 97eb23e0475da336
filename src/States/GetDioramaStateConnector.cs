/*
 * Holds the diorama screen's image, claim button and label; Init only sets the sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using Common.Managers.States.UI;
using TMPro;

namespace States
{
	public class GetDioramaStateConnector : UIConnector
	{
		public Image image;
		[Header("Buttons")]
		public Button tapButton;

		[Header("Texts")]
		public TextMeshProUGUI tap;

		public void Init(Sprite sprite)
		{
			image.sprite = sprite;
		}
	}
}
