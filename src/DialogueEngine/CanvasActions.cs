/*
 * Dialogue steps that change the canvas: the skip button, a transition, and the background.
 */
using UnityEngine;

namespace DialogueEngine{ 
	public class SkipEnable: Action{
		public Movement enable;

		/// <summary>
		/// The skip button is shown only when enable is Movement.Show; any other value hides it.
		/// </summary>
		public override void Perform (System.Action<int> onFinish){
			dialog.GetCanv().skipButton.gameObject.SetActive (enable == Movement.Show);
			base.Perform (onFinish);
		}
	}


	public class Transition : Action {
		public Movement action;
		public string transition;
		public float duration;

		/// <summary>
		/// Finishes with 0 only after the canvas reports the transition done, so the dialogue waits
		/// for it.
		/// </summary>
		public override void Perform (System.Action<int> onFinish){			
			dialog.GetCanv().UseTransition ( transition, action, ()=> { 
				onFinish(0);
			}, 1);
		}

	}

	public class ChangeBackground : Action {
		public string background;

		/// <summary>
		/// Finishes at once, without waiting for the background change.
		/// </summary>
		public override void Perform (System.Action<int> onFinish){
			dialog.GetCanv ().BackgroundAction (background, null);
			base.Perform (onFinish);
		}
	}
}
