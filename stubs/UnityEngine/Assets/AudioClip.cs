// Stand-in for Unity's UnityEngine.AudioClip (engine not available): a blank sound asset (no sound is played),
// made by Resources.Load named after its path.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}
}
