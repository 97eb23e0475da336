// Stand-in for Unity's UnityEngine.Physics (engine not available): raycasts against the world axis-aligned
// bounds of the enabled colliders on active GameObjects.
using System;

namespace UnityEngine
{
	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) =>
			Cast(new Ray(origin, direction), maxDistance, DefaultRaycastLayers, out _);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) =>
			Cast(ray, float.PositiveInfinity, DefaultRaycastLayers, out hitInfo);

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) =>
			Cast(new Ray(start, end - start), (end - start).magnitude, DefaultRaycastLayers, out hitInfo);

		/// <summary>The nearest collider whose bounds the ray enters within maxDistance; the ray's origin must lie outside a box for it to count, as in Unity.</summary>
		static bool Cast(Ray ray, float maxDistance, int layerMask, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			if (ray.direction.sqrMagnitude == 0f) return false;
			float best = float.PositiveInfinity;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Bounds b = c.bounds;
				if (b.Contains(ray.origin)) continue;
				if (!b.IntersectRay(ray, out float d) || d > maxDistance || d >= best) continue;
				best = d;
				Vector3 p = ray.GetPoint(d);
				hitInfo = new RaycastHit { collider = c, point = p, normal = FaceNormal(b, p), distance = d };
			}
			return hitInfo.collider != null;
		}

		/// <summary>The outward normal of the box face that the point lies on.</summary>
		static Vector3 FaceNormal(Bounds b, Vector3 p)
		{
			Vector3 local = p - b.center, e = b.extents;
			int axis = 0;
			float bestRatio = -1f;
			for (int i = 0; i < 3; i++)
			{
				float ratio = e[i] > 0f ? Math.Abs(local[i]) / e[i] : 1f;
				if (ratio > bestRatio) { bestRatio = ratio; axis = i; }
			}
			Vector3 n = Vector3.zero;
			n[axis] = local[axis] >= 0f ? 1f : -1f;
			return n;
		}
	}
}
