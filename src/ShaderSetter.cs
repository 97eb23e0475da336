/*
 * Publishes scaled game time to every shader each frame as _RealTime.
 */
using UnityEngine;

public class ShaderSetter : MonoBehaviour {
	void Update() {
		Shader.SetGlobalFloat("_RealTime", Time.time);
	}
}
