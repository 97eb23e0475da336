/*
 * Opens the full shop from an optional ShopStartParam and builds its contents through the
 * connector. If IAP is not valid, it shows the no-internet dialog and pops itself once that dialog
 * is dismissed.
 */
using Common.Managers;
using Common.Managers.States;
using UnityEngine;
using UnityEngine.UI;

namespace States
{
    public class Shop : HomeDesignState<ShopConnector>
    {
        private ShopStartParam _actionsParam;
        public override void StartState(StartParameter startParameter)
        {
            _actionsParam = startParameter as ShopStartParam;
            base.StartState(startParameter);
            
            connector.Init(_actionsParam);
            
            
            if (!UtilScript.AreIAPValid())
            {
                Manager.Get<ContentManager>().ShowNoInternetConnection((b) => Manager.Get<StateMachineManager>().PopState());
            }
        }

        public override void FinishState()
        {
            // OnClose runs here only if the close button has not set closedByClose. A missing
            // parameter, or one of another type, skips it.
            if(_actionsParam != null && !connector.closedByClose)
                _actionsParam.OnClose();
            
            base.FinishState();
        }
        
    }
}
