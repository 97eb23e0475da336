/*
 * Loads a GameObject asynchronously from Resources by path, optionally on Awake, then logs its
 * name and instantiates one copy once loading finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResourcesLoader : MonoBehaviour {
	public string pathToResource;
	public bool atStart;

	private void Awake() {
		if(!atStart) {
			return;
		}

		StartCoroutine(Load());
	}

	public IEnumerator Load() {
		ResourceRequest request = Resources.LoadAsync<GameObject>(pathToResource);

		yield return request;

		Debug.Log($"ready: {request.asset.name}");

		Instantiate(request.asset);
	}
}
