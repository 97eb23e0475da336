/*
 * Moves this object each frame toward a point above and behind (or in front of) the target, and
 * turns it to face the target.
 */
using UnityEngine;

public class SmoothFollow : MonoBehaviour {
	
	public Transform target;
	public float distance = 3.0f;
	public float height = 3.0f;
	public float damping = 5.0f;
	public bool smoothRotation = true;
	public bool followBehind = true;
	public float rotationDamping = 10.0f;

	void Update () {
		Vector3 wantedPosition;
		if(followBehind) {
			// TransformPoint puts the offset in target space, so it turns with the target.
			wantedPosition = target.TransformPoint(0,height,-distance);
		} else {
			wantedPosition = target.TransformPoint(0, height, distance);
		}

		// With damping 5 at 60 fps, t is about 0.083, closing roughly 8% of the gap each frame.
		transform.position = Vector3.Lerp (transform.position, wantedPosition, Time.deltaTime * damping);

		if (smoothRotation) {
			Quaternion wantedRotation = Quaternion.LookRotation (target.position - transform.position, target.up);
			transform.rotation = Quaternion.Slerp (transform.rotation, wantedRotation, Time.deltaTime * rotationDamping);
		}else {
			transform.LookAt (target, target.up);
		}
	}
}
