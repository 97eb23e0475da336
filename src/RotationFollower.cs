/*
 * Eases this object's rotation toward the followed object's rotation on the allowed axes only,
 * keeping its own angle on the others.
 */
using UnityEngine;

public class RotationFollower : MonoBehaviour {
	public bool allowX;
	public bool allowY;
	public bool allowZ;
	public GameObject followedObject;

	private float damping = 5;
	private Quaternion lastRot;

	void Awake() {
		lastRot = transform.rotation;
	}

	void LateUpdate() {
		// The Lerp uses t = deltaTime * 5; at 60 fps that is about 0.083, so each frame covers
		// roughly 8% of the remaining angle.
		transform.rotation = Quaternion.Lerp(lastRot, Quaternion.Euler(GetCurrentRot()), Time.deltaTime * damping);
		lastRot = transform.rotation;
	}

	/// <summary>
	/// Setting lastRot to the same value as the followed object means allowed axes skip the easing
	/// on the next frame.
	/// </summary>
	public void OverrideFollowedRotation(Vector3 rot) {
		lastRot = Quaternion.Euler(rot);

		followedObject.transform.eulerAngles = rot;
	}

	Vector3 GetCurrentRot() {
		return new Vector3(
			allowX ? followedObject.transform.eulerAngles.x : transform.eulerAngles.x,
			allowY ? followedObject.transform.eulerAngles.y : transform.eulerAngles.y,
			allowZ ? followedObject.transform.eulerAngles.z : transform.eulerAngles.z
			);
	}
}
