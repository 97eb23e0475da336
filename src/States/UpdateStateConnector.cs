/*
 * Holds the update screen's button and its header, body and button-label texts.
 */
using UnityEngine.UI;

namespace States
{
    public class UpdateStateConnector : Common.Managers.States.UI.UIConnector
    {
        public Button button;
        public MultipleText headerText;
        public TMPro.TextMeshProUGUI updateText;
        public MultipleText updateButtonText;
    }
}
