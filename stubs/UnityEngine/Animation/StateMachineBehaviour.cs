// Stand-in for Unity's UnityEngine.StateMachineBehaviour (engine not available): a script that an Animator tells
// of the states it leaves and enters (see Animator).
namespace UnityEngine
{
	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
}
