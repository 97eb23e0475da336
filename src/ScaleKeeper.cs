using UnityEngine;

public class ScaleKeeper : MonoBehaviour {
	Vector3 lossyScale;

	void Start() {
		lossyScale = transform.lossyScale;
	}

	void LateUpdate() {
		// Runs after other updates and recomputes local scale from the current lossy scale.
		transform.localScale = transform.localScale.DiffEveryAxis(transform.lossyScale);
	}
}
