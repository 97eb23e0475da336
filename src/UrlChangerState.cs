/*
 * State that opens the URL changer UI and wires its buttons once the base state has started.
 */
using Common.Managers.States;


public class UrlChangerState : HomeDesignState<UrlChangerConnector>
{
    public override void StartState(StartParameter startParameter) {
        base.StartState(startParameter);
        connector.Init();
    }
}
