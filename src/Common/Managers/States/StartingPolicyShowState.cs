namespace Common.Managers.States
{
    /// <summary>
    /// The state for the policy shown at first start; wasInitialPolicyShown tells whether the
    /// player has accepted it this session.
    /// </summary>
    public class StartingPolicyShowState : UIConnectedState<StartingPolicyShowStateConnector>
    {
        public static bool wasInitialPolicyShown;
    }
}
