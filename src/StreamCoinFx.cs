using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A stream of coins (or diamonds, or a given sprite) flying to a counter: after the delay the
/// stream flies for flightTime seconds, then onReach runs (the counter counts up). With a start
/// and target the object flies between them, with the sprite on its Image when there is one.
/// </summary>
public class StreamCoinFx : MonoBehaviour
{
    private const float flightTime = 0.8f;

    public void Init(Action onReach, float delay = 0f)
    {
        StartCoroutine(Flying(onReach, delay, false, Vector3.zero, Vector3.zero));
    }

    public void Init(Action onReach, float delay, Sprite sprite, Vector3 start, Vector3 target)
    {
        Image image = GetComponent<Image>();
        if (image != null)
        {
            image.sprite = sprite;
        }
        StartCoroutine(Flying(onReach, delay, true, start, target));
    }

    private IEnumerator Flying(Action onReach, float delay, bool move, Vector3 start, Vector3 target)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        for (float elapsed = 0f; elapsed < flightTime; elapsed += Time.deltaTime)
        {
            if (move)
            {
                transform.position = Vector3.Lerp(start, target, elapsed / flightTime);
            }
            yield return null;
        }
        if (move)
        {
            transform.position = target;
        }
        onReach?.Invoke();
    }
}
