/*
 * Weighted shuffle bag. Initialize turns weights into copy counts in baseBag, and GetItem draws
 * from a queue that is refilled with a fresh shuffle whenever it runs out. Runs of the same item
 * are capped by pushing a repeat back instead of returning it. Initialize must run before GetItem.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomBag
{
	public int bagSize;

	public int realBagSize;

	public int allowedSequence
	{
		get
		{
			return _allowedSequence;
		}
		set
		{
			_allowedSequence = Mathf.Max(1, value);
		}
	}

	public void Initialize(List<object> items, List<float> itemsWeight, int bagDesiredSize, int allowedSequence)
	{
		indexToItem = new Dictionary<int, Item>();
		indexToCount = new Dictionary<int, int>();
		bagSize = bagDesiredSize;
		this.allowedSequence = allowedSequence;
		float totalWeight = 0f;
		for (int i = 0; i < itemsWeight.Count; i++)
		{
			totalWeight += itemsWeight[i];
		}
		realBagSize = 0;
		baseBag = new List<int>();
		for (int i = 0; i < items.Count; i++)
		{
			indexToItem[i] = new Item(i, items[i]);
			// Counts round up, so the bag can exceed bagDesiredSize: weights 1 and 3 with size 10
			// give counts 3 and 8, and realBagSize 11.
			indexToCount[i] = Mathf.CeilToInt(itemsWeight[i] / totalWeight * bagDesiredSize);
			realBagSize += indexToCount[i];
			for (int j = 0; j < indexToCount[i]; j++)
			{
				baseBag.Add(i);
			}
		}
		bagQueue = new Queue<int>(realBagSize);
	}

	private void Shuffle()
	{
		int n = baseBag.Count;
		while (n > 1)
		{
			int k = random.Next(n);
			n--;
			int temp = baseBag[k];
			baseBag[k] = baseBag[n];
			baseBag[n] = temp;
		}
	}

	public object GetItem()
	{
		if (bagQueue.Count == 0)
		{
			GenerateQueue();
		}
		int index = bagQueue.Dequeue();
		if (lastItem == index)
		{
			currentSequenceCounter++;
			if (currentSequenceCounter >= _allowedSequence)
			{
				// With allowedSequence 1, a second A in a row is rejected. It goes to the back of
				// the queue, or the whole queue is reshuffled when the counter is at least the
				// remaining count, and then another draw is made.
				if (currentSequenceCounter >= bagQueue.Count)
				{
					GenerateQueue();
				}
				else
				{
					bagQueue.Enqueue(index);
				}
				return GetItem();
			}
		}
		else
		{
			lastItem = index;
			currentSequenceCounter = 0;
		}
		return indexToItem[index].item;
	}

	private void GenerateQueue()
	{
		Shuffle();
		bagQueue.Clear();
		currentSequenceCounter = 0;
		// Run tracking restarts with each new queue.
		lastItem = -1;
		for (int i = 0; i < baseBag.Count; i++)
		{
			bagQueue.Enqueue(baseBag[i]);
		}
	}

	public string PrintBag()
	{
		return baseBag.ToStringPretty();
	}

	private static System.Random random = new System.Random();

	private List<int> baseBag;

	private Dictionary<int, Item> indexToItem;

	private Dictionary<int, int> indexToCount;

	private Queue<int> bagQueue;

	private int _allowedSequence = 1;

	private int lastItem = -1;

	private int currentSequenceCounter;

	public class Item
	{
	public Item(int key, object item)
	{
		this.key = key;
		this.item = item;
	}

	public int key;

	public object item;
	}
}
