// Stand-in for Unity's UnityEngine.Space (engine not available): the coordinate space of Transform.Rotate/Translate.
namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}
}
