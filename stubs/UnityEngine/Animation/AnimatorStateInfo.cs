// Stand-in for Unity's UnityEngine.AnimatorStateInfo (engine not available): the state an Animator is in, known
// by its name.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		readonly string stateName;

		internal AnimatorStateInfo(string stateName)
		{
			this.stateName = stateName;
		}

		public int shortNameHash { get { return Animator.StringToHash(stateName); } }

		/// <summary>Matches the state's name or its full path ("Base Layer.Name").</summary>
		public bool IsName(string name)
		{
			return stateName != null && (name == stateName || name == "Base Layer." + stateName);
		}
	}
}
