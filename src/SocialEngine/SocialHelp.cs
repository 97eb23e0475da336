/*
 * Social help tutorial state. A click triggers "skip" to advance the animation, and once the
 * animator is in the SocialHelpTutorialEndLoop state, a click pops this state off the state
 * machine.
 */
using Common.Managers;
using Common.Managers.States;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

namespace SocialEngine
{
	public class SocialHelp : HomeDesignState<SocialHelpConnector>
	{
        private bool shown; 

        public override void StartState(StartParameter startParameter)
        {
            // Reset on every start and set to true when the animator enters the end loop.
            shown = false;
            base.StartState(startParameter);
            connector.gameObject.AddStateMachineObserableEnter(state => AnimatorBehavior(state.StateInfo));
            connector.button.AddClickListener(OnClick);
        }
		
        private void OnClick()
        {
            // Compares the short name hash of layer 0's current state with the hash of the
            // end-loop name; any other state receives the skip trigger instead.
            if (connector.animator.GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash("SocialHelpTutorialEndLoop"))
            {
                Manager.Get<Common.Managers.StateMachineManager>().PopState();
            }
			else
            {
                connector.animator.SetTrigger("skip");
            }
        }

        private void AnimatorBehavior(AnimatorStateInfo info)
        {
            if (info.IsName("SocialHelpTutorialEndLoop"))
            {
                shown = true;
            }
        }
	}
}
