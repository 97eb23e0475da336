// Stand-in for Unity's player loop (engine not available): the host (a run or a test) drives frames with
// simulated time; this class sends the lifecycle messages, resumes coroutines and Invokes, and destroys
// objects at the end of the frame, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal class Invocation { public MonoBehaviour target; public string method; public float at; public float repeat; }

		internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<KeyValuePair<float, Object>> timedDestroy = new List<KeyValuePair<float, Object>>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<Action> pendingSceneLoads = new List<Action>();
		internal static bool creatingAsset;
		internal static bool suppressMessages;

		/// <summary>Every line logged through Debug, in order ("[Error] ..." etc. for non-plain logs).</summary>
		public static readonly List<string> Logs = new List<string>();
		/// <summary>Raised for every Debug line (the same text as in Logs).</summary>
		public static event Action<string> Log;
		/// <summary>Raised each frame after Start and before Update (UniRx, tweens, web requests).</summary>
		public static event Action BeforeUpdate;
		/// <summary>Raised at the end of Reset().</summary>
		public static event Action OnReset;
		/// <summary>Set by Application.Quit: the start ends its loop after that frame (Quit() sends OnApplicationQuit); a test goes on.</summary>
		public static bool QuitRequested { get; internal set; }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		internal static void AddLog(string line)
		{
			Logs.Add(line);
			Log?.Invoke(line);
			if (Environment.GetEnvironmentVariable("UNITY_LOG_CONSOLE") == "1") Console.WriteLine(line);
		}

		// ---- the frame ----
		public static void Run(float seconds, float dt = 1f / 30f)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / dt));
			for (int i = 0; i < frames; i++) Frame(dt);
		}

		/// <summary>
		/// Frame sends no FixedUpdate, though Unity's loop sends it on its fixed time step, so
		/// FixedUpdate methods in the game are not called by this frame.
		/// </summary>
		public static void Frame(float dt)
		{
			Time.Advance(dt);
			foreach (Action load in pendingSceneLoads.ToArray()) { pendingSceneLoads.Remove(load); Guard(load); }
			RunStarts();
			Guard(BeforeUpdate);
			foreach (Behaviour b in behaviours.ToArray())
				if (b.started && b.isActiveAndEnabled) Send(b, "Update");
			RunInvokes();
			ResumeCoroutines(false);
			foreach (Behaviour b in behaviours.ToArray())
				if (b.started && b.isActiveAndEnabled) Send(b, "LateUpdate");
			ResumeCoroutines(true);
			foreach (var td in timedDestroy.ToArray())
				if (td.Key <= Time.time) { timedDestroy.Remove(td); pendingDestroy.Add(td.Value); }
			while (pendingDestroy.Count > 0)
			{
				Object o = pendingDestroy[0];
				pendingDestroy.RemoveAt(0);
				DestroyNow(o);
			}
		}

		static void Guard(Action a)
		{
			if (a == null) return;
			foreach (Action d in a.GetInvocationList())
				try { d(); } catch (Exception e) { Debug.LogException(e); }
		}

		static void RunStarts()
		{
			foreach (Behaviour b in behaviours.ToArray())
				if (!b.started && b.awoken && b.isActiveAndEnabled)
				{
					b.started = true;
					Send(b, "Start");
				}
		}

		static void RunInvokes()
		{
			foreach (Invocation inv in invokes.ToArray())
			{
				if (!invokes.Contains(inv)) continue;
				if (inv.target == null) { invokes.Remove(inv); continue; }
				if (Time.time < inv.at) continue;
				if (inv.repeat < 0f) invokes.Remove(inv);
				else inv.at += Math.Max(inv.repeat, 1e-4f);
				Send(inv.target, inv.method);
			}
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.Stop(); continue; }
				if (co.Ready(endOfFrame)) co.Step();
			}
		}

		// ---- messages ----
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
			MethodInfo m = null;
			for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
					.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			methods[(type, name)] = m;
			return m;
		}

		static bool Send(object target, string name) { return SendTo(target, name, null); }

		/// <summary>Calls the message method `name` on target if it has one (an IEnumerator result runs as a coroutine).</summary>
		internal static bool SendTo(object target, string name, object arg)
		{
			MethodInfo m = FindMethod(target.GetType(), name);
			if (m == null) return false;
			try
			{
				object r = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
				// Any message that returns an IEnumerator is started as a coroutine here. Unity
				// does this only for some messages, such as Start, and does not run an Awake or
				// Update written as an iterator as a coroutine.
				if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException, target as Object); }
			catch (Exception e) { Debug.LogException(e, target as Object); }
			return true;
		}

		/// <summary>Sends a message with one argument to every live MonoBehaviour (OnApplicationFocus etc.).</summary>
		static void Broadcast(string name, object arg)
		{
			foreach (Behaviour b in behaviours.ToArray())
				if (!b.destroyed && b.awoken) SendTo(b, name, arg);
		}
		public static void SetFocus(bool focus) { Broadcast("OnApplicationFocus", focus); }
		public static void SetPause(bool pause) { Broadcast("OnApplicationPause", pause); }
		public static void Quit() { Broadcast("OnApplicationQuit", null); }

		// ---- activation ----
		internal static void ComponentAdded(Component c)
		{
			if (!(c is Behaviour b)) return;
			if (b is MonoBehaviour) behaviours.Add(b);
			if (!suppressMessages && c.gameObject.activeInHierarchy) Wake(b);
		}

		static void Wake(Behaviour b)
		{
			if (b.destroyed || b.go.isAsset) return;
			if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
			if (!b.destroyed && b.enabledFlag && !b.enabledCalled && b.go.activeInHierarchy) SendEnable(b);
		}

		internal static void SendEnable(Behaviour b)
		{
			if (b.enabledCalled) return;
			b.enabledCalled = true;
			Send(b, "OnEnable");
		}
		internal static void SendDisable(Behaviour b)
		{
			if (!b.enabledCalled) return;
			b.enabledCalled = false;
			Send(b, "OnDisable");
		}

		internal static void Activate(GameObject go)
		{
			if (go.destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
				if (c is Behaviour b && go.activeInHierarchy) Wake(b);
			foreach (Transform t in go.transformComponent.children.ToArray()) Activate(t.go);
		}

		internal static void Deactivate(GameObject go)
		{
			if (go.destroyed) return;
			foreach (Component c in go.components.ToArray())
				if (c is Behaviour b) SendDisable(b);
			foreach (Transform t in go.transformComponent.children.ToArray())
				if (t.go.activeSelfFlag) Deactivate(t.go);
			foreach (Coroutine co in coroutines.ToArray())
				if (co.owner != null && co.owner.go == go) co.Stop();
		}

		internal static void MoveToSpace(GameObject root, bool asset)
		{
			foreach (GameObject g in root.transformComponent.SelfAndDescendants(true))
			{
				g.isAsset = asset;
				if (asset) sceneObjects.Remove(g);
				else if (!sceneObjects.Contains(g)) sceneObjects.Add(g);
			}
		}

		// ---- destroying ----
		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.destroyed) return;
			if (obj is GameObject go)
			{
				var all = go.transformComponent.SelfAndDescendants(true).ToList();
				foreach (GameObject g in all)
					foreach (Component c in g.components.ToArray())
						if (c is Behaviour b) SendDisable(b);
				foreach (GameObject g in all)
					foreach (Component c in g.components.ToArray())
						if (c is Behaviour b && b.awoken && !c.destroyed) Send(b, "OnDestroy");
				go.transformComponent.parentTransform?.children.Remove(go.transformComponent);
				foreach (GameObject g in all)
				{
					foreach (Component c in g.components) Forget(c);
					g.OnDestroyedByEngine();
				}
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
			else if (obj is Component comp)
			{
				if (comp is Behaviour b)
				{
					SendDisable(b);
					if (b.awoken) Send(b, "OnDestroy");
				}
				comp.gameObject?.components.Remove(comp);
				Forget(comp);
			}
			else obj.OnDestroyedByEngine();
		}

		static void Forget(Component c)
		{
			c.OnDestroyedByEngine();
			if (c is Behaviour b) behaviours.Remove(b);
			if (c is MonoBehaviour mb)
			{
				foreach (Coroutine co in coroutines.ToArray()) if (co.owner == mb) co.Stop();
				invokes.RemoveAll(i => i.target == mb);
			}
		}

		// ---- reset (tests) ----
		public static void Reset()
		{
			// Objects are only marked destroyed, and no OnDisable or OnDestroy is sent. Unity's
			// unloading of a scene sends both.
			foreach (GameObject g in sceneObjects.ToArray())
			{
				foreach (Component c in g.components) c.destroyed = true;
				g.destroyed = true;
			}
			sceneObjects.Clear(); behaviours.Clear(); pendingDestroy.Clear(); timedDestroy.Clear();
			foreach (Coroutine co in coroutines) co.done = true;
			coroutines.Clear(); invokes.Clear(); scenes.Clear(); pendingSceneLoads.Clear();
			creatingAsset = false; suppressMessages = false; QuitRequested = false;
			Logs.Clear();
			Time.ResetTime();
			PlayerPrefs.DropCache();
			Resources.DropCache();
			SceneManager.ResetScenes();
			Guard(OnReset);
		}
	}
}
