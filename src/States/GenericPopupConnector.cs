/*
 * Fills a generic popup with a header, button text, an optional cancel button and an optional
 * content object placed inside it. The parameter-object overload just unpacks its fields into the
 * full Init.
 */
namespace States {
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Common.Managers.States.UI;
using Common.Managers;
using GameCore;
using System;

public class GenericPopupConnector : UIConnector
{

	public MultipleText headerText;
	public MultipleText buttonText;
	
	public Button mainButton;
	public Button cancelButton;
	public GameObject contentParent;
	public Image ribbon;

	public void Init(GenericPopup.GenericPopupParam param)
	{
		Init(param.headerText, param.buttonText, param.content, param.action, param.onCancel);
	}

	public void Init(string headerText, string buttonText, GameObject content, System.Action action, System.Action onCancel)
	{
		this.headerText.text = headerText;
		this.buttonText.text = buttonText;
		// The cancel button is optional in the prefab, and it stays visible only when an onCancel
		// callback is given.
		if (cancelButton != null)
		{
			cancelButton.AddClickListener(onCancel, true);
			cancelButton.gameObject.SetActive(onCancel != null);
		}
		// Content must carry a RectTransform. Zeroing both offsets makes it fill its anchors
		// inside contentParent, and the z of -100 is set while x and y are kept.
		if (content != null)
		{
			content.transform.SetParent(contentParent.transform);
			content.transform.localScale = Vector3.one;
			content.GetComponent<RectTransform>().offsetMin = Vector2.zero;
			content.GetComponent<RectTransform>().offsetMax = Vector2.zero;
			content.GetComponent<RectTransform>().transform.localPosition = content.GetComponent<RectTransform>().transform.localPosition.WithZ(-100);
		}
	}
}
}
