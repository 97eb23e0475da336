/*
 * Applies a stored position, rotation and scale to this object, using only local position when a
 * RectTransform exists and full world transform otherwise.
 */
using UnityEngine;

public class SavedTransform : MonoBehaviour {
	public Vector3 position;
	public Vector3 rotation;
	public Vector3 scale;
	RectTransform rectTransform;

	void Awake() {
		rectTransform = GetComponent<RectTransform>();
	}

	public void SetOnRect() {
		if(rectTransform) {
			rectTransform.localPosition = position;
		}
	}

	public void SetOnThis() {
		if(rectTransform) {
			rectTransform.localPosition = position;
		} else {
			transform.position = position;
			transform.eulerAngles = rotation;
			transform.localScale = scale;
		}
	}
}
