/*
 * Abstract MonoBehaviour base for states. Subclasses must implement the start, update, freeze,
 * unfreeze and finish steps, while PrepareState is an optional no-op hook.
 */
using UnityEngine;


namespace Common.Managers.States
{
	public abstract class State : MonoBehaviour
	{
		public abstract void StartState( StartParameter startParameter );
		public abstract void UpdateState();
		public abstract void FreezeState();
		public abstract void UnfreezeState();
		public abstract void FinishState();

		public virtual void PrepareState()
		{
		}
	}
}
