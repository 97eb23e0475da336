// Stand-in for Unity's UnityEngine.Collider, BoxCollider and CharacterController (engine not available): no physics is simulated;
// a collider only answers raycasts with its world axis-aligned bounds.
namespace UnityEngine
{
	/// <summary>A collider whose shape is unknown (a placeholder, or a mesh with no data): a unit box around its transform.</summary>
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

		/// <summary>The shape in local space: centre and size before the transform is applied.</summary>
		internal virtual Bounds LocalShape => new Bounds(Vector3.zero, Vector3.one);

		/// <summary>The world axis-aligned box around the local shape's corners moved by the transform.</summary>
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalShape;
				Vector3 c = local.center, e = local.extents;
				Bounds world = new Bounds(transform.TransformPoint(c), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
					world.Encapsulate(transform.TransformPoint(c + corner));
				}
				return world;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds LocalShape => new Bounds(center, size);
	}

	/// <summary>A character's capsule collider; no movement is simulated, so it only answers raycasts as a unit box.</summary>
	public class CharacterController : Collider
	{
	}
}
