/*
 * A HomeDesignState paired with EmptyConnector that adds nothing to the base start.
 */
namespace States {

public class Empty : HomeDesignState<EmptyConnector> {

    public override void StartState(Common.Managers.States.StartParameter startParameter)
    {
        base.StartState(startParameter);
    }
    
}
}
