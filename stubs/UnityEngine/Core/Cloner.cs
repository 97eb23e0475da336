// Stand-in for Unity's Object.Instantiate copying (engine not available): copies a GameObject tree and its
// components' serialized fields, re-pointing references inside the copied tree to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				map[original] = copy;
				CopyFields(original, copy, typeof(Object), map);
				copy.name = original.name + "(Clone)";
				return copy;
			}

			bool savedSuppress = EngineHost.suppressMessages, savedAsset = EngineHost.creatingAsset;
			EngineHost.suppressMessages = true;
			EngineHost.creatingAsset = false;
			GameObject root;
			try
			{
				var pairs = new List<KeyValuePair<Component, Component>>();
				root = CopyTree(source, map, pairs);
				foreach (var p in pairs) CopyFields(p.Key, p.Value, typeof(MonoBehaviour), map);
			}
			finally { EngineHost.suppressMessages = savedSuppress; EngineHost.creatingAsset = savedAsset; }

			root.name = source.name + "(Clone)";
			bool active = root.activeSelfFlag;
			root.activeSelfFlag = false; // no messages while it is placed
			Transform t = root.transform;
			if (parent != null) t.SetParent(parent, worldSpace && !position.HasValue);
			else if (!position.HasValue) { t.position = source.transform.position; t.rotation = source.transform.rotation; }
			if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
			root.activeSelfFlag = active;
			if (root.activeInHierarchy) EngineHost.Activate(root);
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var dst = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.activeSelfFlag = src.activeSelfFlag;
			dst.isPlaceholder = src.isPlaceholder;
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.transform.CopyLocal(src.transform);
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.go = dst;
				if (c is Behaviour b) ((Behaviour)copy).enabledFlag = b.enabledFlag;
				dst.components.Add(copy);
				EngineHost.ComponentAdded(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.transform.children)
			{
				if (child.destroyed) continue;
				GameObject cc = CopyTree(child.gameObject, map, pairs);
				cc.transform.parentTransform = dst.transform;
				dst.transform.children.Add(cc.transform);
			}
			return dst;
		}

		/// <summary>Copies the fields declared below `stop`: serialized ones (all, for the engine's stand-in types)
		/// deep, as Unity's serializer does; the others keep the new instance's own initial value.</summary>
		static void CopyFields(object src, object dst, Type stop, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != stop && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsLiteral) continue;
					if (src is Object && !engineType && !Placeholder.IsSerialized(f)) continue;
					f.SetValue(dst, Copy(f.GetValue(src), map));
				}
			}
		}

		static object Copy(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (map.TryGetValue(v, out object mapped)) return mapped;
			if (v is Object) return v;
			// A delegate becomes null in the copy. Unity does not serialize delegates, so a Unity
			// clone leaves that field at its own initial value.
			if (v is Delegate) return null;
			Type type = v.GetType();
			if (v is Array arr)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(Copy(arr.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)v)
					if (!(item is Delegate)) list.Add(Copy(item, map));
				return list;
			}
			if (type.Assembly == typeof(object).Assembly)
			{
				// a dictionary or set gets its own copy of the entries; other runtime objects are shared
				if (!type.IsGenericType) return v;
				Type def = type.GetGenericTypeDefinition();
				if (def != typeof(Dictionary<,>) && def != typeof(HashSet<>)) return v;
				// A serialized Dictionary or HashSet field gets a copy of its entries here.
				// Unity's serializer does not save these types, so a Unity clone keeps the field's
				// own initial value instead.
				return Activator.CreateInstance(type, v, type.GetProperty("Comparer").GetValue(v));
			}
			if ((type.Attributes & TypeAttributes.Serializable) != 0)
			{
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				map[v] = copy;
				CopyFields(v, copy, typeof(object), map);
				return copy;
			}
			return v;
		}
	}
}
