/*
 * Gizmo debug view for RectRandomizer. Start places twenty 3 by 3 rectangles (min and max size are
 * equal) inside a 64 by 64 container and keeps the container plus the placed ones in rects, which
 * OnDrawGizmos redraws with Debug.DrawLine. DrawThis replaces the list with any caller's
 * rectangles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RectPresenter : MonoBehaviour
{
	private void Start()
	{
		List<IndexedRect> indexedRects = RectRandomizer.RandomizeRectPositions(new Rect(0f, 0f, 64f, 64f), RectRandomizer.GenerateRandomRects(20, 3f, 3f));
		DebugRandomPlacing(indexedRects);
	}

	private IEnumerator Wait(List<IndexedRect> indexedRects)
	{
		yield return new WaitForSeconds(2f);
		DebugRandomPlacing(indexedRects);
	}

	private void DebugRandomPlacing(List<IndexedRect> indexedRects)
	{
		rects.Clear();
		rects.Add(new Rect(0f, 0f, 64f, 64f));
		foreach (IndexedRect indexedRect in indexedRects)
		{
			// Rectangles that found no free space are left out.
			if (!indexedRect.toRemove)
			{
				rects.Add(indexedRect.rect);
			}
		}
	}

	private void DebugBreaking()
	{
		Rect toBreak = new Rect(-10f, -4f, 46f, 41f);
		Rect breaker = new Rect(12f, -10f, 5f, 20f);
		rects.Add(toBreak);
		rects.Add(breaker);
		rects.AddRange(RectRandomizer.BreakRect(toBreak, breaker));
	}

	public void DrawThis(List<Rect> rectToDraw)
	{
		rects.Clear();
		rects.AddRange(rectToDraw);
	}

	private void OnDrawGizmos()
	{
		if (rects.Count < 1)
		{
			return;
		}
		// The first rectangle is red, the second cyan and the rest white.
		DrawDebugRect(rects[0], Color.red, Time.deltaTime);
		for (int i = 1; i < rects.Count; i++)
		{
			Color color = i > 1 ? Color.white : Color.cyan;
			DrawDebugRect(rects[i], color, Time.deltaTime);
		}
	}

	/// <summary>
	/// Draws with y as the top edge and the rectangle extending toward negative y, the same
	/// convention RectRandomizer uses to place and split.
	/// </summary>
	public void DrawDebugRect(Rect rectangle, Color color, float duration)
	{
		Debug.DrawLine(new Vector3(rectangle.x, rectangle.y), new Vector3(rectangle.x + rectangle.width, rectangle.y), color, duration);
		Debug.DrawLine(new Vector3(rectangle.x + rectangle.width, rectangle.y), new Vector3(rectangle.x + rectangle.width, rectangle.y - rectangle.height), color, duration);
		Debug.DrawLine(new Vector3(rectangle.x + rectangle.width, rectangle.y - rectangle.height), new Vector3(rectangle.x, rectangle.y - rectangle.height), color, duration);
		Debug.DrawLine(new Vector3(rectangle.x, rectangle.y - rectangle.height), new Vector3(rectangle.x, rectangle.y), color, duration);
	}

	public List<Rect> rects = new List<Rect>();
}
