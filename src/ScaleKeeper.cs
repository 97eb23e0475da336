using UnityEngine;

public class ScaleKeeper : MonoBehaviour {
	Vector3 lossyScale;

	void Start() {
		lossyScale = transform.lossyScale;
	}

	void LateUpdate() {
		// Runs after other updates and rescales local scale so the lossy scale returns to the one saved at Start.
		transform.localScale = Vector3.Scale(transform.localScale, lossyScale.DiffEveryAxis(transform.lossyScale));
	}
}
