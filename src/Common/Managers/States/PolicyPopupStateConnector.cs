/*
 * Holds the inspector-assigned references for a policy popup: two buttons with translated labels,
 * a checkbox and its group, a scrollable translated message, a background and a logo.
 */
using Common.Managers.States.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Common.Managers.States
{
	public class PolicyPopupStateConnector : UIConnector
	{
		public Button rightButton;
		public Button leftButton;
		public GameObject checkboxGroup;
		public Toggle checkbox;
		public TranslateText rightButtonText;
		public TranslateText leftButtonText;
		public TranslateText checkboxText;
		public TranslateText message;
		public ScrollRect messageScrollRect;
		public Image background;
		public Image logo;
	}
}
