// Stand-in for Unity's UnityEngine.SceneManagement (engine not available): scenes are not files; a host
// registers a build action per scene name (EngineHost.RegisterScene) that creates the scene's objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		readonly string sceneName;
		internal Scene(string name) { sceneName = name; }
		public string name { get { return sceneName; } }
	}

	public static class SceneManager
	{
		const string FirstScene = "Main";
		static readonly List<string> loadedScenes = new List<string> { FirstScene };

		public static int sceneCount { get { return loadedScenes.Count; } }
		public static Scene GetSceneAt(int index) { return new Scene(loadedScenes[index]); }

		/// <summary>Loads at the start of the next frame: runs the registered build action; the scene counts as loaded
		/// and the operation is done a frame later, since loading a scene takes longer than a frame in Unity.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			EngineHost.pendingSceneLoads.Add(() => Load(sceneName, mode, op));
			return op;
		}

		static void Load(string sceneName, LoadSceneMode mode, AsyncOperation op)
		{
			if (!EngineHost.scenes.TryGetValue(sceneName, out Action build))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in EngineHost.sceneObjects.ToArray())
					if (go.transform.parent == null && !go.dontDestroy) Object.DestroyImmediate(go);
				loadedScenes.Clear();
			}
			try { build(); }
			catch (Exception e) { Debug.LogException(e); }
			EngineHost.pendingSceneLoads.Add(() => { loadedScenes.Add(sceneName); op.Finish(); });
		}

		internal static void ResetScenes()
		{
			loadedScenes.Clear();
			loadedScenes.Add(FirstScene);
		}
	}
}
