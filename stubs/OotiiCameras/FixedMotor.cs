// Stand-in for ootii's Camera Controller com.ootii.Cameras.FixedMotor (library not available): holds the
// camera at its Anchor's position and rotation.
using UnityEngine;

namespace com.ootii.Cameras
{
	public class FixedMotor : CameraMotor
	{
		public override void UpdateMotor(CameraController rController, float rDeltaTime)
		{
			if (Anchor == null)
				return;
			rController.transform.position = Anchor.position;
			rController.transform.rotation = Anchor.rotation;
		}
	}
}
