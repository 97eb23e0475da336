/*
 * Spins the object every frame about its axes in the chosen space.
 */
using UnityEngine;

public class RotateMe : MonoBehaviour {
	public Vector3 speed;
	public Space space = Space.Self;

	void Update() {
		transform.Rotate(new Vector3(speed.x, speed.y * Time.unscaledDeltaTime, speed.z), space);
	}
}
