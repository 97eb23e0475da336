/*
 * Reads and writes text through whichever text component sits on this object: Text, then
 * TextMeshProUGUI, then MultipleText. Each lookup is cached after the first successful
 * GetComponent.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextComponentProvider : MonoBehaviour {
	Text foundTextComponent;
	Text textComponent {
		get {
			// If the component is absent the cache stays null, so GetComponent runs again on each
			// access.
			if(foundTextComponent == null) {
				foundTextComponent = GetComponent<Text>();
			}

			return foundTextComponent;
		}
	}

	TextMeshProUGUI foundTextComponentTM;
	TextMeshProUGUI textComponentTM {
		get {
			if(foundTextComponentTM == null) {
				foundTextComponentTM = GetComponent<TextMeshProUGUI>();
			}

			return foundTextComponentTM;
		}
	}

	MultipleText foundTextComponentM;
	MultipleText textComponentM {
		get {
			if(foundTextComponentM == null) {
				foundTextComponentM = GetComponent<MultipleText>();
			}

			return foundTextComponentM;
		}
	}

	public string text {
		get {
			return GetText();
		}
		set {
			SetText(value);
		}
	}

	public string GetText() {
		// The first component found wins; later ones are ignored.
		if(textComponent != null) {
			return textComponent.text;
		} else if(textComponentTM != null) {
			return textComponentTM.text;
		} else if(textComponentM != null) {
			return textComponentM.text;
		}

		// With no text component, reading returns an empty string.
		return "";
	}

	/// <summary>
	/// Setting text with no text component does nothing.
	/// </summary>
	public void SetText(string text) {
		if(textComponent != null) {
			textComponent.text = text;
		} else if(textComponentTM != null) {
			textComponentTM.SetText(text);
		} else if(textComponentM != null) {
			textComponentM.text = text;
		}
	}
}
