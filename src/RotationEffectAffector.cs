/*
 * Drives this object's rotation each frame from a rotation-effects controller that has one shake
 * modifier, and exposes the component through a static instance set in Awake.
 */
using Common.Behaviours.RotationEffects;
using UnityEngine;

public class RotationEffectAffector : MonoBehaviour {
	private static RotationEffectAffector _instance;
	public static RotationEffectAffector instance {
		get {
			return _instance;
		}
	}

	public RotationEffectsController controller;

	public ShakeRotationModifier shakeModifier;

	void Awake() {
		// The static instance points at the most recently awakened affector.
		_instance = GetComponent<RotationEffectAffector>();

		shakeModifier = new ShakeRotationModifier();

		controller = new RotationEffectsController(false);
		controller.AddModifier(ModifierPriority.PRIORITY_1, shakeModifier);
	}

	void Update() {
		// Overwrites the rotation every frame, so other scripts setting rotation here are
		// replaced.
		transform.rotation = controller.CalculateCurrentRotation();
	}

	/// <summary>
	/// Shake restarts the shared modifier with new intensity and duration.
	/// </summary>
	public void Shake(float intensity, float duration) {
		shakeModifier.intensity = intensity;
		shakeModifier.shakeDuration = duration;
		shakeModifier.StartShake();
	}
}
