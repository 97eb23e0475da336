// Stand-in for Unity's UnityEngine.GameObject (engine not available): components, active flags, tags and
// the lookup by tag, over objects kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform transformComponent;
		internal bool activeSelfFlag = true;
		internal bool isAsset;        // a prefab/template (not in the scene: no messages, not found)
		internal bool isPlaceholder;  // a blank placeholder prefab: GetComponent<T>() adds T
		internal bool dontDestroy;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool rect = components.Any(t => t == typeof(RectTransform));
			transformComponent = rect ? new RectTransform() : new Transform();
			transformComponent.go = this;
			this.components.Add(transformComponent);
			if (EngineHost.creatingAsset) isAsset = true;
			else EngineHost.sceneObjects.Add(this);
			foreach (Type t in components)
				if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
		}

		public Transform transform { get { return transformComponent; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transformComponent; t != null; t = t.parentTransform)
					if (!t.go.activeSelfFlag) return false;
				return true;
			}
		}
		public bool CompareTag(string tag) { return this.tag == tag; }

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			bool wasActive = activeInHierarchy;
			activeSelfFlag = value;
			if (isAsset || wasActive == activeInHierarchy) return;
			if (value) EngineHost.Activate(this);
			else EngineHost.Deactivate(this);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform))
			{
				if (transformComponent is RectTransform) return transformComponent;
				var rt = new RectTransform();
				rt.go = this;
				rt.CopyFrom(transformComponent);
				transformComponent = rt;
				components[0] = rt;
				return rt;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (r != null && GetComponent(r) == null && !r.IsAbstract) AddComponent(r);
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (!isAsset) EngineHost.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return GetComponent(type, 3); }
		internal Component GetComponent(Type type, int fillDepth)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			// A blank placeholder answers with a new component that it keeps; Unity's GetComponent
			// never adds one and gives null when none is found.
			if (!isPlaceholder || destroyed || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
			// a blank placeholder answers with a new component that it keeps (Awake after it is filled)
			bool saved = EngineHost.suppressMessages;
			EngineHost.suppressMessages = true;
			Component added;
			try { added = AddComponent(type); Placeholder.Fill(added, fillDepth); }
			finally { EngineHost.suppressMessages = saved; }
			if (!saved && !isAsset && activeInHierarchy) EngineHost.Activate(this);
			return added;
		}

		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			foreach (GameObject go in transformComponent.SelfAndDescendants(includeInactive))
				foreach (Component c in go.components)
					if (!c.destroyed && c is T found) return found;
			return isPlaceholder ? (T)(object)GetComponent(typeof(T)) : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			foreach (GameObject go in transformComponent.SelfAndDescendants(includeInactive))
				foreach (Component c in go.components)
					if (!c.destroyed && c is T found) list.Add(found);
			return list.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transformComponent; t != null; t = t.parentTransform)
				if (t.go.activeInHierarchy)
					foreach (Component c in t.go.components)
						if (!c.destroyed && c is T found) return found;
			return default(T);
		}

		// ---- static lookups ----
		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined gives null in this stub, unlike Unity, which throws for a
			// tag missing from the tag list.
			return EngineHost.sceneObjects.FirstOrDefault(g => !g.destroyed && g.tag == tag && g.activeInHierarchy);
		}

		internal override void OnDestroyedByEngine()
		{
			base.OnDestroyedByEngine();
			EngineHost.sceneObjects.Remove(this);
		}
	}
}
