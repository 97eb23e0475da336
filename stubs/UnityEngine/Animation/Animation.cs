// Stand-in for Unity's legacy UnityEngine.Animation component (engine not available): there are no clips, so a
// played animation is over at once.
namespace UnityEngine
{
	public class Animation : Behaviour
	{
		public bool Play(string animation)
		{
			return true;
		}
	}
}
