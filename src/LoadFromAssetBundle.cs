/*
 * On Start, loads prefabName from the assetBundleName bundle in a coroutine, instantiates it under
 * this transform, then sets ControlAssistant.main's controlCamera to GameCamera.camera.
 */
using UnityEngine;

public class LoadFromAssetBundle : MonoBehaviour
{
	
	private void Start()
	{
		StartCoroutine(AssetBundleUtil.LoadAsset<GameObject>(assetBundleName, prefabName, obj => Spawn(obj)));
	}

	public void Spawn(GameObject obj)
	{
		Instantiate<GameObject>(obj, transform);
		ControlAssistant.main.controlCamera = GameCamera.camera;
	}

	public string assetBundleName;

	public string prefabName;
}
