// Stand-in for the BezierSolution asset's BezierSolution.BezierSpline (library not available): a cubic
// bezier spline through the BezierPoint children of its GameObject, in child order. t in [0,1] covers the
// whole spline, each segment an equal share, as BezierSolution does.
using System.Collections.Generic;
using UnityEngine;

namespace BezierSolution
{
	public class BezierSpline : MonoBehaviour
	{
		[SerializeField] private bool loop = false;

		// A spline added with no points gets the two default points, as the editor gives a new one.
		private void Awake()
		{
			if (Points().Count > 0)
				return;
			for (int i = 0; i < 2; i++)
			{
				GameObject p = new GameObject("Point" + i);
				p.transform.SetParent(transform, false);
				p.transform.localPosition = new Vector3(i == 0 ? -1f : 1f, 0f, 0f);
				p.AddComponent<BezierPoint>();
			}
		}

		public int Count
		{
			get { return Points().Count; }
		}

		public BezierPoint this[int index]
		{
			get { return Points()[index]; }
		}

		public Vector3 GetPoint(float normalizedT)
		{
			BezierPoint start, end;
			float t = Locate(normalizedT, out start, out end);
			if (end == null)
				return start.position;
			float u = 1f - t;
			return u * u * u * start.position
				+ 3f * u * u * t * start.followingControlPointPosition
				+ 3f * u * t * t * end.precedingControlPointPosition
				+ t * t * t * end.position;
		}

		public Vector3 GetTangent(float normalizedT)
		{
			BezierPoint start, end;
			float t = Locate(normalizedT, out start, out end);
			if (end == null)
			{
				// At an end of an open spline: the tangent of the end segment there.
				List<BezierPoint> points = Points();
				int last = points.Count - 1;
				if (last < 1)
					return Vector3.zero;
				bool atStart = start == points[0];
				start = atStart ? points[0] : points[last - 1];
				end = atStart ? points[1] : points[last];
				t = atStart ? 0f : 1f;
			}
			float u = 1f - t;
			return 3f * u * u * (start.followingControlPointPosition - start.position)
				+ 6f * u * t * (end.precedingControlPointPosition - start.followingControlPointPosition)
				+ 3f * t * t * (end.position - end.precedingControlPointPosition);
		}

		// The segment holding normalizedT and the local t in it; end is null at an end of an open spline.
		private float Locate(float normalizedT, out BezierPoint start, out BezierPoint end)
		{
			List<BezierPoint> points = Points();
			int count = points.Count;
			end = null;
			if (count == 1)
			{
				start = points[0];
				return 0f;
			}
			if (!loop)
			{
				if (normalizedT <= 0f)
				{
					start = points[0];
					return 0f;
				}
				if (normalizedT >= 1f)
				{
					start = points[count - 1];
					return 1f;
				}
			}
			else
			{
				normalizedT -= Mathf.Floor(normalizedT);
			}
			int segments = loop ? count : count - 1;
			float scaled = normalizedT * segments;
			int index = Mathf.Min((int)scaled, segments - 1);
			start = points[index];
			end = points[(index + 1) % count];
			return scaled - index;
		}

		// Read from the children each time, so a copy made by Instantiate uses its own points.
		private List<BezierPoint> Points()
		{
			List<BezierPoint> points = new List<BezierPoint>();
			foreach (Transform child in transform)
			{
				BezierPoint point = child.GetComponent<BezierPoint>();
				if (point != null)
					points.Add(point);
			}
			return points;
		}
	}
}
