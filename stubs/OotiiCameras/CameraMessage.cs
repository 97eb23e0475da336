// Stand-in for ootii's Camera Controller com.ootii.Cameras.CameraMessage (library not available): the
// message the controller sends through MessageDispatcher about one of its motors.
using com.ootii.Messages;

namespace com.ootii.Cameras
{
	public class CameraMessage : IMessage
	{
		/// <summary>Type of the message sent when a motor has run to its end (a SplineMotor at the end of its path).</summary>
		public const string MotorEnded = "CameraMotorEnded";

		public string Type { get; set; }

		public CameraMotor Motor;
	}
}
