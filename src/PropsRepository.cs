/*
 * Copies a prefab from the inspector list, matching its name without regard to case.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PropsRepository : MonoBehaviour {
	public List<GameObject> objectToSpawn;

	public GameObject GetObject(string objectName) {
		// With no match FindIndex gives -1, and indexing throws.
		var index = objectToSpawn.FindIndex(a => a.name.Equals(objectName, StringComparison.OrdinalIgnoreCase));
		var spawnedObject = Instantiate(objectToSpawn[index]);
		spawnedObject.name = objectName;
		return spawnedObject;
	}
}
