/*
 * Scatters rectangles at random inside a container, largest first. Each takes the first free
 * region strictly larger in both sizes and gets a random position there. BreakRect then splits
 * that region into four pieces, which join the free list. Rectangles that fit nowhere are flagged
 * toRemove. Rectangles treat y as the top edge and extend toward negative y. Progress is held in
 * the static indexOfRect, which each call resets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class IndexedRect
{
	public IndexedRect(int index, Rect rect)
	{
		this.index = index;
		this.rect = rect;
		toRemove = false;
	}

	public void SetRect(float x, float y)
	{
		rect = new Rect(x, y, rect.width, rect.height);
	}

	public override string ToString()
	{
		return string.Format("{0} {1}", rect.ToString(), toRemove);
	}

	public int index;

	public Rect rect;

	[NonSerialized]
	public bool toRemove;
}

public class RectRandomizer
{
	public static List<IndexedRect> RandomizeRectPositions(Rect container, List<IndexedRect> toRandomize)
	{
		// Sorts the caller's list in place by area, largest first; the int cast makes area
		// differences under 1 compare as equal.
		toRandomize.Sort((rectA, rectB) => (int)(rectB.rect.height * rectB.rect.width - rectA.rect.height * rectA.rect.width));
		indexOfRect = 0;
		FindPlaceAndDivideRect(new List<Rect> { container }, toRandomize);
		return toRandomize;
	}

	public static List<IndexedRect> RandomizeRectPositions(Rect container, List<Rect> toRandomize)
	{
		List<IndexedRect> indexedRects = new List<IndexedRect>();
		for (int i = 0; i < toRandomize.Count; i++)
		{
			indexedRects.Add(new IndexedRect(i, toRandomize[i]));
		}
		return RandomizeRectPositions(container, indexedRects);
	}

	private static void FindPlaceAndDivideRect(List<Rect> containers, List<IndexedRect> possibleRects)
	{
		if (indexOfRect >= possibleRects.Count)
		{
			return;
		}
		IndexedRect current = possibleRects[indexOfRect];
		int containerIndex = -1;
		for (int i = 0; i < containers.Count; i++)
		{
			if (containers[i].width > current.rect.width && containers[i].height > current.rect.height)
			{
				containerIndex = i;
				break;
			}
		}
		if (containerIndex != -1)
		{
			Rect container = containers[containerIndex];
			float freeWidth = container.width - current.rect.width;
			float freeHeight = container.height - current.rect.height;
			// x lies in [container.x, container.x + freeWidth], and y is lowered from the
			// container's top by up to freeHeight, which keeps the rectangle inside.
			current.SetRect(UnityEngine.Random.Range(container.x, container.x + freeWidth), container.y - UnityEngine.Random.Range(0f, freeHeight));
			List<Rect> pieces = BreakRect(container, current.rect);
			containers.RemoveAt(containerIndex);
			containers.AddRange(pieces);
		}
		else
		{
			current.toRemove = true;
		}
		indexOfRect++;
		FindPlaceAndDivideRect(containers, possibleRects);
	}

	public static List<Rect> BreakRect(Rect toBreak, Rect breaker)
	{
		List<Rect> pieces = new List<Rect>();
		// With toBreak (0, 0, 10, 10) and breaker (4, -2, 3, 3), the pieces are the left strip (0,
		// 0, 4, 10), above the breaker (4, 0, 6, 2), right of it (7, -2, 3, 8) and below it (4,
		// -5, 3, 5).
		pieces.Add(new Rect(toBreak.x, toBreak.y, breaker.x - toBreak.x, toBreak.height));
		pieces.Add(new Rect(breaker.x, toBreak.y, toBreak.width - pieces[0].width, toBreak.y - breaker.y));
		pieces.Add(new Rect(breaker.x + breaker.width, breaker.y, toBreak.width - pieces[0].width - breaker.width, toBreak.height - pieces[1].height));
		pieces.Add(new Rect(breaker.x, breaker.y - breaker.height, breaker.width, pieces[2].height - breaker.height));
		return pieces;
	}

	public static List<Rect> GenerateRandomRects(int count, float minSize, float maxSize)
	{
		List<Rect> generated = new List<Rect>();
		for (int i = 0; i < count; i++)
		{
			generated.Add(new Rect(0f, 0f, UnityEngine.Random.Range(minSize, maxSize), UnityEngine.Random.Range(minSize, maxSize)));
		}
		return generated;
	}

	private static int indexOfRect;
}
