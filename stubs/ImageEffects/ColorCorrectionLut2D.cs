// Stand-in for the image effect UnityStandardAssets.ImageEffects.ColorCorrectionLut2D (library not
// available; nothing is rendered): keeps the camera's colour-grading LUT and how strongly it applies, and
// brings the effect in over time.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class ColorCorrectionLut2D : MonoBehaviour
	{
		/// <summary>How strongly the LUT applies, 0 (not at all) to 1 (fully).</summary>
		public float effectiveness = 1f;

		[SerializeField] private Texture2D lut;
		[SerializeField] private float defaultChangeTime = 1f;

		private float fromEffectiveness;
		private float changeTime;
		private float elapsed;
		private bool changing;

		/// <summary>
		/// Switches to newLut and brings effectiveness from fromEffectiveness to 1, over time
		/// seconds. A negative fromEffectiveness starts from the current effectiveness; a negative time
		/// takes the default change time.
		/// </summary>
		public void ChangeOverTime(float fromEffectiveness, float time, Texture2D newLut)
		{
			lut = newLut;
			this.fromEffectiveness = fromEffectiveness < 0f ? effectiveness : fromEffectiveness;
			changeTime = time < 0f ? defaultChangeTime : time;
			elapsed = 0f;
			changing = true;
			Step(0f);
		}

		private void Update()
		{
			if (changing)
				Step(Time.deltaTime);
		}

		private void Step(float deltaTime)
		{
			elapsed += deltaTime;
			float t = changeTime > 0f ? Mathf.Clamp01(elapsed / changeTime) : 1f;
			effectiveness = Mathf.Lerp(fromEffectiveness, 1f, t);
			if (t >= 1f)
				changing = false;
		}
	}
}
