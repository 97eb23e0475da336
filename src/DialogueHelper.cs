using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Yurowm.GameCore;

/// <summary>
/// The tutorial hand over the board. Show moves it over the listed slots, one slot after another
/// (a single slot is pointed at, two or more trace the swipe); Hide takes it away. The hand is the
/// object's children, so the object stays active and can run its coroutines while hidden.
/// </summary>
public class DialogueHelper : ILiveContent
{
    /// <summary>
    /// Loop repeats the path until the helper is hidden; Once goes over it one time. Saved as its
    /// number in the dialogue file.
    /// </summary>
    public enum LoopingMode
    {
        Loop = 0,
        Once = 1
    }

    public LoopingMode loopingMode = LoopingMode.Loop;

    /// <summary>
    /// With Once, hides the hand when its path is done.
    /// </summary>
    public bool autohide = true;

    /// <summary>
    /// Seconds from one slot to the next, and the pause at each end of the path.
    /// </summary>
    private const float stepTime = 0.5f;

    private int showId;

    public IEnumerator Show(List<Int2> slots)
    {
        int id = ++showId;
        List<Vector3> points = new List<Vector3>();
        foreach (Int2 coordinate in slots)
        {
            if (Slot.all.ContainsKey(coordinate))
            {
                points.Add(Slot.all[coordinate].transform.position);
            }
        }
        if (points.Count == 0)
        {
            yield break;
        }

        SetVisible(true);
        do
        {
            transform.position = points[0];
            yield return new WaitForSeconds(stepTime);
            for (int i = 1; i < points.Count; i++)
            {
                for (float t = 0f; t < 1f; t += Time.deltaTime / stepTime)
                {
                    if (id != showId)
                    {
                        yield break;
                    }
                    transform.position = Vector3.Lerp(points[i - 1], points[i], t);
                    yield return null;
                }
                transform.position = points[i];
            }
            yield return new WaitForSeconds(stepTime);
            // A later Show or a Hide takes over.
            if (id != showId)
            {
                yield break;
            }
        } while (loopingMode == LoopingMode.Loop);

        if (autohide)
        {
            yield return StartCoroutine(Hide());
        }
    }

    public IEnumerator Hide()
    {
        // Stops a running Show.
        showId++;
        SetVisible(false);
        yield return null;
    }

    private void SetVisible(bool visible)
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(visible);
        }
    }
}
