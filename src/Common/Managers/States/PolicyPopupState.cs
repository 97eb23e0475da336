using UnityEngine;

namespace Common.Managers.States
{
    /// <summary>
    /// Shows the queued policy pages one after another: the left button opens the page's full
    /// policy, the right one accepts it (once the checkbox is ticked, when the page has one).
    /// After the last page the state pops and onFinish runs.
    /// </summary>
    public class PolicyPopupState : UIConnectedState<PolicyPopupStateConnector>
    {
        private PolicyPopupStateStartParameter parameter;
        private PolicyPopupData current;

        public override void StartState(StartParameter startParameter)
        {
            base.StartState(startParameter);
            parameter = startParameter as PolicyPopupStateStartParameter;

            connector.rightButtonText.SetKey("policy.popup.accept", "ACCEPT");
            connector.leftButtonText.SetKey("policy.popup.read", "READ MORE");
            connector.checkboxText.SetKey("policy.popup.checkbox", "I have read and accept the terms");
            connector.rightButton.AddClickListener(Accept, true);
            connector.leftButton.AddClickListener(() => Application.OpenURL(current.url), true);

            ShowNext();
        }

        private void ShowNext()
        {
            if (parameter == null || parameter.popupDataQueue == null || parameter.popupDataQueue.Count == 0)
            {
                Manager.Get<StateMachineManager>().PopState();
                if (parameter != null && parameter.onFinish != null)
                {
                    parameter.onFinish();
                }
                return;
            }

            current = parameter.popupDataQueue.Dequeue();
            connector.message.SetKey(current.messageKey, current.defaultText);
            connector.checkboxGroup.SetActive(current.showCheckbox);
            connector.checkbox.isOn = false;
            connector.messageScrollRect.verticalNormalizedPosition = 1f;
        }

        private void Accept()
        {
            if (current.showCheckbox && !connector.checkbox.isOn)
            {
                return;
            }
            ShowNext();
        }
    }
}
