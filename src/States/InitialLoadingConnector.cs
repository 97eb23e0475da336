/*
 * The loading screen's connector: Init does nothing, and its private helpers either clear the
 * other canvas children or spawn a prefab that fills this object.
 */
using Common;
using Common.Managers;
using Common.Managers.States.UI;

using UnityEngine;
namespace States
{
	public class InitialLoadingConnector : UIConnector
	{
		public GameObject prefabToSpawn;

		public void Init()
		{
		}

		/// <summary>
		/// Destroys every direct child of the managed canvas except this connector's own object.
		/// </summary>
		private void DestroyLoading()
		{
			foreach (Transform child in Manager.Get<CanvasManager>().canvas.transform)
			{
				if (gameObject != child.gameObject)
				{
					Destroy(child.gameObject);
				}
			}
		}

		private void SpawnPrefab()
		{
			GameObject spawned = GameObject.Instantiate(prefabToSpawn);
			spawned.transform.SetParent(transform);
			spawned.transform.localScale = Vector3.one;
			spawned.transform.localPosition = Vector3.zero;
			// Zeroing both offsets makes the spawned RectTransform fill its anchors inside this
			// object.
			spawned.GetComponent<RectTransform>().offsetMin = spawned.GetComponent<RectTransform>().offsetMax = Vector2.zero;
		}
	}
}
