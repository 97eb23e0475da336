/*
 * Tabulates 2 to the power of evenly spaced exponents and answers each query with the entry whose
 * exponent is nearest.
 */
using System.Collections.Generic;
using UnityEngine;

public class MathFunctionApproximator
{
	public void CalculateValues(int number, float start, float step)
	{
		float current = start;
		for (int i = 0; i < number; i++)
		{
			values.Add(current, Mathf.Pow(2f, current));
			current += step;
		}
	}

	/// <summary>
	/// A linear scan over all keys: with start 0 and step 0.5, GetClosest(1.3) picks key 1.5 over
	/// 1.0 and returns 2^1.5, about 2.83. With no entries, the lookup of key 0 throws.
	/// </summary>
	public float GetClosest(float val)
	{
		float closestKey = 0f;
		float closestDistance = float.MaxValue;
		foreach (KeyValuePair<float, float> pair in values)
		{
			float distance = Mathf.Abs(pair.Key - val);
			if (distance < closestDistance)
			{
				closestKey = pair.Key;
				closestDistance = distance;
			}
		}
		return values[closestKey];
	}

	private Dictionary<float, float> values = new Dictionary<float, float>();
}
