using UnityEngine;

/// <summary>
/// Shakes its object (the match-3 camera) around its resting local position: ActivateShake moves
/// it by a smooth noise of up to magnitude units, at speed wobbles a second, fading out over
/// duration seconds, after delay seconds.
/// </summary>
public class PerlinShake : MonoBehaviourSingleton<PerlinShake>
{
    private Vector3 restPosition;
    private float startTime;
    private float duration;
    private float speed;
    private float magnitude;
    private bool shaking;

    public void ActivateShake(float duration, float speed, float magnitude, float delay)
    {
        if (!shaking)
        {
            restPosition = transform.localPosition;
        }
        this.duration = duration;
        this.speed = speed;
        this.magnitude = magnitude;
        startTime = Time.time + delay;
        shaking = true;
    }

    private void LateUpdate()
    {
        if (!shaking || Time.time < startTime)
        {
            return;
        }
        float elapsed = Time.time - startTime;
        if (elapsed >= duration)
        {
            shaking = false;
            transform.localPosition = restPosition;
            return;
        }
        float strength = magnitude * (1f - elapsed / duration);
        float t = elapsed * speed;
        transform.localPosition = restPosition + new Vector3(Noise(t, 0f), Noise(t, 31.7f), 0f) * strength;
    }

    /// <summary>
    /// Smooth noise in -1..1: random values at whole numbers, eased in between.
    /// </summary>
    private static float Noise(float t, float seed)
    {
        int whole = Mathf.FloorToInt(t);
        float part = t - whole;
        float eased = part * part * (3f - 2f * part);
        return Mathf.Lerp(Hash(whole, seed), Hash(whole + 1, seed), eased);
    }

    private static float Hash(int n, float seed)
    {
        float value = Mathf.Sin(n * 12.9898f + seed * 78.233f) * 43758.5453f;
        return (value - Mathf.Floor(value)) * 2f - 1f;
    }
}
