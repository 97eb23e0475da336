// Stand-in for UniRx's ObservableStateMachineTrigger (library not available): a StateMachineBehaviour
// that reports each state its Animator enters.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
	/// <summary>
	/// Only state entry is reported here; UniRx's trigger also offers exit, update and IK
	/// observables.
	/// </summary>
	public class ObservableStateMachineTrigger : StateMachineBehaviour
	{
		public class OnStateInfo
		{
			public Animator Animator { get; private set; }
			public AnimatorStateInfo StateInfo { get; private set; }
			public int LayerIndex { get; private set; }

			public OnStateInfo(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
			{
				Animator = animator;
				StateInfo = stateInfo;
				LayerIndex = layerIndex;
			}
		}

		Subject<OnStateInfo> onStateEnter;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			onStateEnter?.OnNext(new OnStateInfo(animator, stateInfo, layerIndex));
		}

		public IObservable<OnStateInfo> OnStateEnterAsObservable()
		{
			return onStateEnter ?? (onStateEnter = new Subject<OnStateInfo>());
		}
	}
}
