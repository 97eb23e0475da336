// Stand-in for ootii's Camera Controller com.ootii.Cameras.SplineMotor (library not available): flies the
// camera along the BezierSolution spline on PathOwner at Speed units a second, looking at Anchor, and
// sends a CameraMessage (Type CameraMessage.MotorEnded) through MessageDispatcher when it reaches the end.
using com.ootii.Messages;
using UnityEngine;

namespace com.ootii.Cameras
{
	public class SplineMotor : CameraMotor
	{
		public Transform PathOwner;

		public float Speed = 10f;

		private float distance;
		private bool ended;

		public override void Activate(CameraController rController)
		{
			distance = 0f;
			ended = false;
		}

		public override void UpdateMotor(CameraController rController, float rDeltaTime)
		{
			BezierSolution.BezierSpline path = PathOwner != null ? PathOwner.GetComponent<BezierSolution.BezierSpline>() : null;
			if (path == null || ended)
				return;

			distance += Speed * rDeltaTime;
			float length = Length(path);
			float t = length > 0f ? Mathf.Clamp01(distance / length) : 1f;

			rController.transform.position = path.GetPoint(t);
			if (Anchor != null)
				rController.transform.LookAt(Anchor.position);

			if (t >= 1f)
			{
				ended = true;
				MessageDispatcher.SendMessage(new CameraMessage { Type = CameraMessage.MotorEnded, Motor = this });
			}
		}

		// Polyline length through samples of the spline.
		private static float Length(BezierSolution.BezierSpline path)
		{
			const int samples = 50;
			float length = 0f;
			Vector3 previous = path.GetPoint(0f);
			for (int i = 1; i <= samples; i++)
			{
				Vector3 point = path.GetPoint(i / (float)samples);
				length += Vector3.Distance(previous, point);
				previous = point;
			}
			return length;
		}
	}
}
