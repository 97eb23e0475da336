// Stand-in for the BezierSolution asset's BezierSolution.BezierPoint (library not available): one point of a
// BezierSpline, a child GameObject of the spline, with its two control points kept relative to it.
using UnityEngine;

namespace BezierSolution
{
	public class BezierPoint : MonoBehaviour
	{
		// Control points in the point's local space, so moving the point carries them along.
		[SerializeField] private Vector3 m_precedingControlPointLocalPosition = Vector3.zero;
		[SerializeField] private Vector3 m_followingControlPointLocalPosition = Vector3.zero;

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		internal Vector3 precedingControlPointPosition
		{
			get { return transform.TransformPoint(m_precedingControlPointLocalPosition); }
		}

		internal Vector3 followingControlPointPosition
		{
			get { return transform.TransformPoint(m_followingControlPointLocalPosition); }
		}
	}
}
