// Stand-in for the Inspector values and prefabs of the Unity project (not available): blank placeholders
// named after what they stand for, so that the scripts find something where the editor had set an object.
using System;
using System.Reflection;

namespace UnityEngine
{
	public static class Placeholder
	{
		/// <summary>A blank prefab (a template, not in the scene) whose GetComponent&lt;T&gt;() adds and keeps a T.</summary>
		public static GameObject Prefab(string name)
		{
			bool saved = EngineHost.creatingAsset;
			EngineHost.creatingAsset = true;
			try { return new GameObject(name, typeof(RectTransform)) { isPlaceholder = true }; }
			finally { EngineHost.creatingAsset = saved; }
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		/// <summary>
		/// Gives each unset serialized field of c (public or [SerializeField], inherited too) a value as the
		/// editor's serializer would: an Object reference a blank placeholder named after the field (a child
		/// GameObject; for a component type that child with the component, filled in turn to depth-1; an asset
		/// a new one; not for a [HideInInspector] field), an array or list an empty one, a string "", a
		/// [Serializable] class a new instance.
		/// </summary>
		public static void Fill(Component c, int depth = 3)
		{
			if (depth <= 0 || c == null) return;
			for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f)) continue;
					object value = f.GetValue(c);
					Type ft = f.FieldType;
					if (typeof(Object).IsAssignableFrom(ft))
					{
						// a field hidden from the Inspector was never set there
						if ((Object)value != null || f.IsDefined(typeof(HideInInspector), true)) continue;
						Object made = Make(ft, f.Name, c.transform, depth);
						if (made != null) f.SetValue(c, made);
					}
					else if (value == null) f.SetValue(c, Blank(ft));
				}
		}

		static object Blank(Type ft)
		{
			try
			{
				if (ft == typeof(string)) return "";
				if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
				if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)) return Activator.CreateInstance(ft);
				if (ft.IsClass && !ft.IsAbstract && ft.Assembly != typeof(object).Assembly && (ft.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(ft)
					&& ft.GetConstructor(Type.EmptyTypes) != null)
					return Activator.CreateInstance(ft);
			}
			catch (Exception) { }
			return null;
		}

		static Object Make(Type type, string name, Transform parent, int depth)
		{
			if (type == typeof(GameObject)) return Child(name, parent);
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract || type == typeof(Component)) return null;
				GameObject child = Child(name, parent);
				return child.GetComponent(type, depth - 1);
			}
			if (type.IsAbstract || type == typeof(Object)) return null;
			try
			{
				Object o = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
				o.name = name;
				return o;
			}
			catch (Exception) { return null; }
		}

		static GameObject Child(string name, Transform parent)
		{
			bool saved = EngineHost.creatingAsset;
			EngineHost.creatingAsset = parent.gameObject.isAsset;
			try
			{
				var go = new GameObject(name, typeof(RectTransform)) { isPlaceholder = true };
				go.transform.SetParent(parent, false);
				return go;
			}
			finally { EngineHost.creatingAsset = saved; }
		}
	}
}
