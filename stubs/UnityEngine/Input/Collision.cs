// Stand-in for Unity's UnityEngine.Collision (engine not available): the argument of OnCollisionEnter; no physics runs, so none is ever made.
namespace UnityEngine
{
	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject => collider != null ? collider.gameObject : null;
		public Transform transform => collider != null ? collider.transform : null;
	}
}
