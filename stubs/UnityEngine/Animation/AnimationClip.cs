// Stand-in for Unity's UnityEngine.AnimationClip (engine not available): a blank clip asset; no clip plays.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
	}
}
