/*
 * A state bound to DevSettingsConnector that adds nothing to the base start; the connector sets
 * itself up in its own Start.
 */
using Common.Managers;
using SocialEngine;
using UniRx;

namespace States
{
    public class DevSettings : HomeDesignState<DevSettingsConnector>
    {
        public override void StartState(Common.Managers.States.StartParameter startParameter)
        {
            base.StartState(startParameter);
        }
    }
}
