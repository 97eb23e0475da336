/*
 * Shows a pop-up for getting more lives. Cancel pops it, and Request opens the social state when a
 * network is reachable. Each update shows either an infinite-energy countdown or the current
 * energy count.
 */
using Common.Managers;
using Common.Managers.States;
using SocialEngine;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GetMoreLivesState : HomeDesignState<GetMoreLivesConnector>
{
    private StateMachineManager stateMachine;
    private EnergyManager energy;
    public override void StartState(StartParameter startParameter)
    {
        base.StartState(startParameter);
        stateMachine = Manager.Get<StateMachineManager>();
        energy = Manager.Get<EnergyManager>();
        
        connector.cancelButton.AddClickListener(stateMachine.PopState);
        connector.requestButton.AddClickListener(OnRequestButton);

        // Also set here, not only in UpdateState, so the right panel is visible before the first
        // update.
        var showInfinity = energy.IsEnergyInfinite();
        connector.inifnity.SetActive(showInfinity);
        connector.count.SetActive(!showInfinity);
    }

    void OnRequestButton () {
        // With no network, the method shows an error overlay and closes the pop-up instead of
        // opening the social state.
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            var textErr = Manager.Get<TranslationsManager>().GetText("connection.error.shop", "Something went wrong! Check your Internet connection and restart the game.");
            Manager.Get<OverlayManager>().ShowTextOverlayContent (textErr, () => {});
            stateMachine.PopState();
            return;
        }
        // The social state is entered through SetState, and its onClose is
        // StateMachineManager.PopState.
        stateMachine.SetState<SocialState>(
            new SocialStateParameter() {
                onClose = stateMachine.PopState
            }
        );
    }
    
    public override void UpdateState()
    {
        base.UpdateState();
        var showInfinity = energy.IsEnergyInfinite();
        connector.inifnity.SetActive(showInfinity);
        connector.count.SetActive(!showInfinity);
        if (showInfinity) {
            var timeToEnd = energy.GetTimeToInfinityEnd();
            // Hours come from TotalHours, so the days fold in: 1 day, 2 hours, 3 minutes and 4
            // seconds shows "26:03:04".
            connector.infinityTimer.text = string.Format("{0:00}:{1:00}:{2:00}", (int)timeToEnd.TotalHours, timeToEnd.Minutes, timeToEnd.Seconds);
        } else
            connector.countText.text = energy.currentEnergy.Value.ToString();
    }
}
