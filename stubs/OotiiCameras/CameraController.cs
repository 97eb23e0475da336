// Stand-in for ootii's Camera Controller com.ootii.Cameras.CameraController (library not available): keeps
// named motors and, each LateUpdate, lets the active one move the camera this component sits on.
using System.Collections.Generic;
using UnityEngine;

namespace com.ootii.Cameras
{
	public class CameraController : MonoBehaviour
	{
		public List<CameraMotor> Motors = new List<CameraMotor>();

		public CameraMotor ActiveMotor { get; private set; }

		public void ActivateMotor(int rIndex)
		{
			ActivateMotor(Motors[rIndex]);
		}

		public void ActivateMotor(CameraMotor rMotor)
		{
			ActiveMotor = rMotor;
			if (rMotor != null)
				rMotor.Activate(this);
		}

		public CameraMotor GetMotor(string rName)
		{
			return Motors.Find(m => m.Name == rName);
		}

		private void LateUpdate()
		{
			if (ActiveMotor != null)
				ActiveMotor.UpdateMotor(this, Time.deltaTime);
		}
	}
}
