// Stand-in for the match-3 engine library's IEffect (library not available): a visual effect. Effects
// are not drawn: one lives for a short while after Play and then goes; a flying one moves to its
// target, calls onReach there and goes.
using System;
using System.Collections;
using UnityEngine;
using Yurowm.GameCore;

public class IEffect : ILiveContent
{
    /// <summary>Effects played and not yet gone; the rule lets them land before gravity.</summary>
    internal static int playing;

    public float duration = 0.2f;

    [NonSerialized] public Action onReach;
    [NonSerialized] protected Transform targetTransform;
    [NonSerialized] protected Vector3? targetPosition;

    bool started;
    bool landed;

    public void Play()
    {
        if (started) return;
        started = true;
        playing++;
        StartCoroutine(Playing());
    }

    IEnumerator Playing()
    {
        Vector3 from = transform.position;
        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            Vector3? to = targetTransform != null ? targetTransform.position : targetPosition;
            if (to.HasValue) transform.position = Vector3.Lerp(from, to.Value, t / duration);
            yield return null;
        }
        if (targetTransform != null) transform.position = targetTransform.position;
        else if (targetPosition.HasValue) transform.position = targetPosition.Value;
        try
        {
            if (onReach != null) onReach();
        }
        finally
        {
            Land();
            Kill();
        }
    }

    void Land()
    {
        if (!started || landed) return;
        landed = true;
        playing--;
    }

    void OnDestroy()
    {
        Land();
    }
}
