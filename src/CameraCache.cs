using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class CameraCache { private static Dictionary<string, Camera> tagCameras = new Dictionary<string, Camera>();

	private static Camera _camera;
	public static Camera mainCamera
	{
		get
		{
			// Unity's overloaded == also treats a destroyed camera as null, so it is looked up
			// again.
			if (_camera == null) {
				_camera = Camera.main;
			}
			return _camera;
		}
	}

	public static Camera GetTaggedCamera(string tag)
	{
		if (!tagCameras.ContainsKey(tag) || tagCameras[tag] == null)
		{
			var go=GameObject.FindGameObjectWithTag(tag);
			// Misses are not cached, so a tag that is not found is searched again on every call.
			if (go==null) return null;
			var cam = go.GetComponent<Camera>();
			if (cam==null) return null;
			// A destroyed cached camera compares equal to null, so the tag is looked up again.
			tagCameras[tag] = cam;
		}
		return tagCameras[tag];
	}
}
