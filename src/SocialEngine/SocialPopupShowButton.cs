/*
 * Popup that places an icon over a target and puts an action button beside it. It uses the
 * target's world corners, which Unity's GetWorldCorners orders bottom-left, top-left, top-right,
 * bottom-right. Pressing the button runs onButton and then hides the popup.
 */
using System;
using Common.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SocialEngine
{
	public class ShowButtonParameter : SocialPopupParameter
	{
		public Action onButton;
		public string buttonText;
		public Vector3[] corners;
		public Sprite icon;
		public Sprite activity;
		public Sprite settings;
	}
	
	public class SocialPopupShowButton : SocialPopup<ShowButtonParameter>
	{
		public Image icon;
		public Image activity;
		public Image settings;
		public Button button;
		public TextMeshProUGUI buttonText;

		public override void Init(ShowButtonParameter socialPopupParameter)
		{
			base.Init(socialPopupParameter);

			icon.sprite = parameter.icon;
			icon.transform.position = parameter.corners[1];
			icon.transform.localPosition = icon.transform.localPosition.SetPositionZ(0f);
			activity.sprite = parameter.activity;
			settings.sprite = parameter.settings != null ? parameter.settings : null;
			Vector3[] buttonCorners = GetObjectCorners(button);
			// The button's width is the x distance between its top-right and top-left corners.
			Vector3 buttonWidth = Vector3.right * (buttonCorners[2].x - buttonCorners[1].x);
			Vector3[] thisCorners = GetObjectCorners(this);
			// If the target's right edge plus the button width still lies left of this popup's
			// right edge, the button goes to the target's top-right corner; otherwise it goes one
			// button width left of the target's top-left corner. For example, with a right edge at
			// 800, a width of 200 and a popup edge at 1080, 1000 < 1080, so the button goes on the
			// right.
			if ((parameter.corners[3] + buttonWidth).x < thisCorners[3].x)
			{
				button.transform.position = parameter.corners[2];
			}
			else
			{
				button.transform.position = parameter.corners[1] - buttonWidth;
			}

			button.AddClickListener(() =>
			{
				parameter.onButton();
				Hide();
			});
			buttonText.text = parameter.buttonText;
		}
		
		private Vector3[] GetObjectCorners(MonoBehaviour monoObject)
		{
			var corners = new Vector3[4];
			monoObject.GetComponent<RectTransform>().GetWorldCorners(corners);

			return corners;
		}
	}
}
