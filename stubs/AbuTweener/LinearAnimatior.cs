// Stand-in for the Abu.Tweener library's Abu.Tweener.LinearAnimatior (library not available): a component
// that makes its object's scale pulse around the scale it had, without end.
using UnityEngine;

namespace Abu.Tweener
{
	public class LinearAnimatior : MonoBehaviour
	{
		private bool animating;
		private Vector3 baseScale;
		private Vector3 amplitude;
		private Vector3 frequency;
		private float time;

		/// <summary>
		/// Each axis of the scale swings by scale on that axis, frequency radians a second:
		/// baseScale + scale * sin(t * frequency).
		/// </summary>
		public void SetScaleAnimation(Vector3 scale, Vector3 frequency)
		{
			baseScale = transform.localScale;
			amplitude = scale;
			this.frequency = frequency;
			time = 0f;
			animating = true;
		}

		private void Update()
		{
			if (!animating)
				return;
			time += Time.deltaTime;
			transform.localScale = new Vector3(
				baseScale.x + amplitude.x * Mathf.Sin(time * frequency.x),
				baseScale.y + amplitude.y * Mathf.Sin(time * frequency.y),
				baseScale.z + amplitude.z * Mathf.Sin(time * frequency.z));
		}
	}
}
