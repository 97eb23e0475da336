using System;
using Common.Utils;
using UnityEngine;

/// <summary>
/// A tween of one float: each frame it passes the eased value between from and to to the update
/// callback, and at the end it passes to, calls end and destroys itself. The returned GameObject
/// is the tween's handle: it compares equal to null once the tween is over, and destroying it
/// cancels the tween (end is then not called).
/// </summary>
public class FloatAnimator : MonoBehaviour
{
    private Action<float> update;
    private Action end;
    private float from;
    private float to;
    private float duration;
    private bool unscaledTime;
    private EaseType ease;
    private float elapsed;

    /// <summary>
    /// unscaledTime runs the tween on real time, so it moves also while Time.timeScale is 0.
    /// </summary>
    public static GameObject CreateNewAnimation(Action<float> update, float from = 0f, float to = 1f, float duration = 1f,
        Action end = null, bool unscaledTime = false, EaseType ease = EaseType.Lerp)
    {
        GameObject handle = new GameObject("FloatAnimator");
        FloatAnimator animator = handle.AddComponent<FloatAnimator>();
        animator.update = update;
        animator.end = end;
        animator.from = from;
        animator.to = to;
        animator.duration = duration;
        animator.unscaledTime = unscaledTime;
        animator.ease = ease;
        return handle;
    }

    private void Update()
    {
        elapsed += unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        if (elapsed < duration)
        {
            update?.Invoke(Easing.Ease(ease, from, to, elapsed / duration));
            return;
        }

        // Destroyed first, so an exception in the callbacks cannot make the tween run again.
        Destroy(gameObject);
        update?.Invoke(to);
        end?.Invoke();
    }
}
