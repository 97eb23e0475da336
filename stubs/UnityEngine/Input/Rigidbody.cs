// Stand-in for Unity's UnityEngine.Rigidbody (engine not available): plain settings, no physics is simulated.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public bool freezeRotation { get; set; }
	}
}
