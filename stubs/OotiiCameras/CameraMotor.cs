// Stand-in for ootii's Camera Controller com.ootii.Cameras.CameraMotor (library not available): one way
// of driving the camera, kept by name in CameraController.Motors. This base motor leaves the camera where
// it is.
using UnityEngine;

namespace com.ootii.Cameras
{
	public class CameraMotor
	{
		public string Name;

		public Transform Anchor;

		/// <summary>Called by the controller when the motor becomes active.</summary>
		public virtual void Activate(CameraController rController)
		{
		}

		/// <summary>Moves the controller's camera for one frame.</summary>
		public virtual void UpdateMotor(CameraController rController, float rDeltaTime)
		{
		}
	}
}
