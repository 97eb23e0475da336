/*
 * Dialogue steps that show choices, either on a circle holder or on the telephone, and a step that
 * hides the telephone. A choice step does not finish in Perform. It stores the callback and waits
 * until a choice is clicked, then passes that choice's index to the callback.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;


namespace DialogueEngine{ 

	public class TelephoneHide: Action {

		public override void Perform (System.Action<int> onFinish){			
			dialog.GetCanv().telephone.animator.SetTrigger("hide");
			base.Perform (onFinish);
		}

	}
		


	public class BigChoiceTelephone : BigChoiceAction  {

		/// <summary>
		/// Works like BigChoiceAction.Perform, but the choices go to the telephone instead of a
		/// circle holder.
		/// </summary>
		public override void Perform (System.Action<int> onFinish){
			List<BigChoiceChoice> choices = GetChoices();
			dialog.GetCanv().telephone.Init(choices);
			this.onFinish = onFinish;
			clicked = false;
		}

	}


	public class BigChoiceAction : Action{
		public SplitStr imageNames;
		public SplitStr keys;
		public SplitStr prices;
		public SplitStr rewards;

		protected System.Action<int> onFinish;
		protected bool clicked = false;

		public override void Perform (System.Action<int> onFinish) {

			List<BigChoiceChoice> choices = GetChoices();

			// The holder is picked by the number of choices minus two, never below 0. For example,
			// 3 choices use holder 1, and 1 or 2 choices use holder 0.
			int holderIndex = System.Math.Max(choices.Count - 2, 0);
			dialog.GetCanv().circleHolder[holderIndex].Init(choices);
			// onFinish is not called here; it runs later from OnChoiceClicked.
			this.onFinish = onFinish;
			clicked = false;
		}
		   
		/// <summary>
		/// Only the first click of each Perform counts. Finishing waits one frame rather than
		/// running inside the click.
		/// </summary>
		public void OnChoiceClicked(int choice){
			if (clicked)
				return;
			clicked = true;
			Observable.TimerFrame (1).Subscribe (l => {
				onFinish( choice );
			});
		}

		protected virtual List<BigChoiceChoice> GetChoices(){
			List<BigChoiceChoice> choices = new List<BigChoiceChoice>();
			// The count comes from imageNames, so keys, prices and rewards need at least as many
			// entries.
			for (int i = 0; i < imageNames.count; i++) {
				// Each callback needs its own copy of the index. If they all shared i, every one
				// would see the final value, for example 3 when there are 3 choices.
				int a = i;
				BigChoiceChoice new_choice = new BigChoiceChoice(i, imageNames[i], keys[i], prices[i], rewards[i], dialog.initiator,  () => { OnChoiceClicked(a); } );
				choices.Add (new_choice);
			}
			return choices;
		}

	}
}
