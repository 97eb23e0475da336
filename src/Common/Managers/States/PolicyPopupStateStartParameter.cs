/*
 * Start argument for the policy popup state, carrying a queue of popup data and a completion
 * callback. DefaultStartState is a named factory that only calls the constructor.
 */
using System;
using System.Collections.Generic;

namespace Common.Managers.States
{
    public class PolicyPopupStateStartParameter : StartParameter
    {
        public Queue<PolicyPopupData> popupDataQueue;
        public Action onFinish;

        public static PolicyPopupStateStartParameter DefaultStartState( Queue<PolicyPopupData> setup, Action onFinish )
        {
            return new PolicyPopupStateStartParameter( setup, onFinish );
        }

        public PolicyPopupStateStartParameter( Queue<PolicyPopupData> popupDataQueue, Action onFinish )
        {
            // The queue reference is stored as given, so the caller and the state share one queue
            // object.
            this.popupDataQueue = popupDataQueue;
            this.onFinish = onFinish;
        }
    }
}
