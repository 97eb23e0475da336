// Stand-in for Unity's UnityEngine.AssetBundle (engine not available): a bundle is the server stand-in's
// download, whose art can't be rebuilt, so it answers for every asset name with a blank placeholder named
// after the asset (as Resources does for missing assets), the same object on each load.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		internal AssetBundle(string name)
		{
			this.name = name;
		}

		public bool Contains(string name)
		{
			return true;
		}

		public Object LoadAsset(string name)
		{
			return LoadAsset(name, typeof(GameObject));
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return (T)LoadAsset(name, typeof(T));
		}

		public Object LoadAsset(string name, Type type)
		{
			bool component = typeof(Component).IsAssignableFrom(type);
			Type kind = type == typeof(Object) || component ? typeof(GameObject) : type;
			string key = kind.FullName + ":" + name;
			Object asset;
			if (!loaded.TryGetValue(key, out asset) || asset == null)
				loaded[key] = asset = Placeholder(name, kind);
			return component ? ((GameObject)asset).GetComponent(type) : asset;
		}

		static Object Placeholder(string name, Type kind)
		{
			if (kind == typeof(GameObject)) return UnityEngine.Placeholder.Prefab(name);
			Object made = typeof(ScriptableObject).IsAssignableFrom(kind) ? ScriptableObject.CreateInstance(kind) : (Object)Activator.CreateInstance(kind, true);
			made.name = name;
			return made;
		}
	}
}
