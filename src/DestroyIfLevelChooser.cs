/*
 * While the state machine is in LevelChooser, keeps this object last among its siblings and
 * destroys it after one second; timerSet starts that timer once.
 */
using System;
using Common.Managers;
using States;
using UniRx;
using UnityEngine;

public class DestroyIfLevelChooser : MonoBehaviour
{
	public bool timerSet;

	void Update ()
	{
		if (Manager.Get<StateMachineManager>().IsCurrentStateA<LevelChooser>())
		{
			transform.SetAsLastSibling();
			if (!timerSet)
			{
				Observable.Timer(TimeSpan.FromMilliseconds(1000)).Subscribe(l => { DestroyUtil.DestroyIfNotNull(this.gameObject); }).AddTo(this);
				timerSet = true;
			}
		}
	}
}
