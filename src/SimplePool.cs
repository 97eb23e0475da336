/*
 * Keeps a stack of inactive instances of one prefab under this object. GetItem pops and activates
 * one, creating a new instance when the stack is empty or its top was destroyed; ReturnItem resets
 * and deactivates the instance and pushes it back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class SimplePool : MonoBehaviour {
	public Action<GameObject> onGet;

	Stack<GameObject> createdObjects;

	/// <summary>
	/// Holds items currently handed out.
	/// </summary>
	HashSet<GameObject> releasedObjects = new HashSet<GameObject>();

	GameObject prefab;
	string itemName;

	public void Init(GameObject prefab, int size) {
		this.prefab = prefab;

		createdObjects = new Stack<GameObject>(size);
		itemName = prefab.name;

		for(int i = 0; i < size; i++) {
			CreateItem();
		}
	}

	public GameObject GetItem() {
		GameObject item = null;
		// A destroyed top item compares equal to null; a new item is pushed over it and returned
		// instead.
		if(createdObjects.Count == 0 || createdObjects.Peek() == null) {
			CreateItem();
			item = Pop();
		} else {
			item = Pop();
			// onGet runs only for reused items, never for freshly created ones.
			onGet(item);
		}
		releasedObjects.Add(item);
		return item;
	}

	GameObject Pop() {
		var item = createdObjects.Pop();
		item.gameObject.SetActive(true);

		return item;
	}

	public void ReturnItem(GameObject obj) {
		releasedObjects.Remove(obj);

		OnReturn(obj);
		// Nothing stops the same object being pushed twice.
		createdObjects.Push(obj);
	}

	void OnReturn(GameObject obj) {
		obj.transform.SetParent(transform);
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		obj.SetActive(false);
	}

	void CreateItem() {
		var go = Instantiate(prefab, transform);
		go.name = itemName;

		createdObjects.Push(go);
		go.gameObject.SetActive(false);
	}

	public static SimplePool CreatePool(GameObject item, int size, Action<GameObject> onGet) {
		var poolGO = new GameObject($"{item.name}.root");
		var pool = poolGO.AddComponent<SimplePool>();
		pool.Init(item, size);
		// onGet is set after Init, which only creates items and never calls it.
		pool.onGet = onGet;
		return pool;
	}
}
