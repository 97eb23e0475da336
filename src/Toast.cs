/*
 * Prepares a top notification as usual, then moves it to its parent's origin.
 */
using UnityEngine;

public class Toast : TopNotification {
	public override void PrepareToShow(bool setAtTop) {
		base.PrepareToShow(setAtTop);

		transform.localPosition = Vector3.zero;
	}
}
