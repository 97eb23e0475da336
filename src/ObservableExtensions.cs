/*
 * Subscribes a callback to the state-enter events of every ObservableStateMachineTrigger on the
 * object's Animator, tying each subscription to the object with AddTo. A null object or a missing
 * Animator is ignored.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;


public static class ObservableExtensions
{

	public static void AddStateMachineObserableEnter(this GameObject obj, Action<ObservableStateMachineTrigger.OnStateInfo> onInfoAction)
	{
		if (obj == null)
		{
			return;
		}
		Animator animator = obj.GetComponent<Animator>();
		if (animator == null)
		{
			return;
		}
		Array.ForEach(animator.GetBehaviours<ObservableStateMachineTrigger>(), behavior =>
		{
			behavior.OnStateEnterAsObservable().Subscribe(stateInfo => onInfoAction(stateInfo)).AddTo(obj);
		});
	}
}
