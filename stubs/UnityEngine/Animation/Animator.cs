// Stand-in for Unity's UnityEngine.Animator (engine not available): a state machine without clips, so a state is
// entered at once and is over at once.
// - The states and transitions come from the controller's data file (see RuntimeAnimatorController); an Animator
//   without a controller uses Resources/Animators/Default.
// - The default state is entered on first enable, or on first use if that comes earlier.
// - SetTrigger, SetBool, Play and CrossFade change the state immediately, so GetCurrentAnimatorStateInfo answers
//   the new state at once. A trigger with no transition from the current state is dropped, not kept; an "Any"
//   transition does not lead from a state to itself.
// - The behaviours' OnStateExit/OnStateEnter calls are deferred: queued, and delivered at the start of the next
//   host frame (EngineHost.BeforeUpdate) once the Animator is active and enabled. So a script that sets a trigger
//   and then subscribes (MinigameConnector.Init: "Show", then the ObservableStateMachineTrigger) still sees the
//   state entered, and a state machine is never popped from inside a SetTrigger call. An Animator whose object is
//   destroyed before that frame (Destroy is done at the end of the frame the host acts in) gets none: its clip never
//   ends.
// - An Animator switched off is reset, as keepAnimatorStateOnDisable (false by default) has it: back to its default
//   state when switched on again, its entries not yet delivered and its parameters dropped. SetTrigger, SetBool and
//   Play on an Animator that is not active and enabled do nothing.
// - A state the controller lists as "inactive" (its clip ends by switching the object off) switches the GameObject
//   off once the enter events are delivered, if the Animator is still in it.
// - The controller is a serialized field, so a prefab file can name one (a Resources path under Animators/).
// - A state's animation events (see RuntimeAnimatorController) are called when its entry is delivered.
// - GetBehaviours<T>() gives the controller's behaviours of type T; when there is none it creates one T and keeps
//   it, so that the ObservableStateMachineTrigger the game subscribes to sees every state entered.
// - The runtime state is kept per Animator object outside its fields, so an instantiated copy starts afresh.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		class Runtime
		{
			public string state;
			public readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
			public readonly List<KeyValuePair<bool, string>> pending = new List<KeyValuePair<bool, string>>(); // (enter?, state)
			public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
			public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		}

		static readonly ConditionalWeakTable<Animator, Runtime> runtimes = new ConditionalWeakTable<Animator, Runtime>();
		static readonly List<Animator> waiting = new List<Animator>();

		static Animator()
		{
			EngineHost.BeforeUpdate += DeliverPending;
			EngineHost.OnReset += () => waiting.Clear();
		}

		[SerializeField] RuntimeAnimatorController controller;
		public RuntimeAnimatorController runtimeAnimatorController { get { return controller; } set { controller = value; } }

		Runtime Started
		{
			get
			{
				Runtime rt = runtimes.GetValue(this, a => new Runtime());
				if (rt.state == null) Enter(rt, Controller.defaultState);
				return rt;
			}
		}

		RuntimeAnimatorController.Data Controller
		{
			get { return runtimeAnimatorController != null ? runtimeAnimatorController.data : RuntimeAnimatorController.Load(null); }
		}

		void OnEnable()
		{
			_ = Started;
		}

		void OnDisable()
		{
			Runtime rt;
			if (!runtimes.TryGetValue(this, out rt)) return;
			rt.state = null;
			rt.pending.Clear();
			rt.bools.Clear();
			rt.floats.Clear();
			waiting.Remove(this);
		}

		public static int StringToHash(string name)
		{
			// FNV-1a: stable across runs.
			unchecked
			{
				uint hash = 2166136261;
				foreach (char c in name ?? "") hash = (hash ^ c) * 16777619;
				return (int)hash;
			}
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(Started.state);
		}

		public void SetTrigger(string name)
		{
			if (!isActiveAndEnabled) return;
			Runtime rt = Started;
			Follow(rt, Controller.transitions.Where(t => t.trigger == name));
		}

		public void SetBool(string name, bool value)
		{
			if (!isActiveAndEnabled) return;
			Runtime rt = Started;
			rt.bools[name] = value;
			Follow(rt, Controller.transitions.Where(t => t.boolName == name && t.value == value));
		}

		public bool GetBool(string name)
		{
			bool value;
			return Started.bools.TryGetValue(name, out value) && value;
		}

		public void SetFloat(string name, float value)
		{
			Started.floats[name] = value;
		}

		public float GetFloat(string name)
		{
			float value;
			return Started.floats.TryGetValue(name, out value) ? value : 0f;
		}

		public void Play(string stateName)
		{
			if (!isActiveAndEnabled) return;
			Enter(Started, stateName);
		}

		/// <summary>No clips to blend: the same as Play.</summary>
		public void CrossFade(string stateName, float normalizedTransitionDuration)
		{
			Play(stateName);
		}

		public T[] GetBehaviours<T>() where T : StateMachineBehaviour
		{
			Runtime rt = Started;
			if (!rt.behaviours.OfType<T>().Any())
				rt.behaviours.Add((T)ScriptableObject.CreateInstance(typeof(T)));
			return rt.behaviours.OfType<T>().ToArray();
		}

		/// <summary>Takes the first transition from the current state (before "Any" ones) among those given.</summary>
		void Follow(Runtime rt, IEnumerable<RuntimeAnimatorController.Transition> candidates)
		{
			var list = candidates.ToList();
			var transition = list.FirstOrDefault(t => t.from == rt.state)
				?? list.FirstOrDefault(t => t.from == "Any" && t.to != rt.state);
			if (transition != null) Enter(rt, transition.to);
		}

		void Enter(Runtime rt, string stateName)
		{
			if (rt.state != null) rt.pending.Add(new KeyValuePair<bool, string>(false, rt.state));
			rt.state = stateName;
			rt.pending.Add(new KeyValuePair<bool, string>(true, stateName));
			if (!waiting.Contains(this)) waiting.Add(this);
		}

		static void DeliverPending()
		{
			foreach (Animator animator in waiting.ToArray())
			{
				if (animator == null || Dying(animator))
				{
					waiting.Remove(animator);
					continue;
				}
				if (!animator.isActiveAndEnabled) continue;
				waiting.Remove(animator);
				Runtime rt = animator.Started;
				var events = rt.pending.ToArray();
				rt.pending.Clear();
				foreach (var e in events)
				{
					if (e.Key) animator.CallEvents(e.Value);
					foreach (StateMachineBehaviour behaviour in rt.behaviours.ToArray())
					{
						try
						{
							if (e.Key) behaviour.OnStateEnter(animator, new AnimatorStateInfo(e.Value), 0);
							else behaviour.OnStateExit(animator, new AnimatorStateInfo(e.Value), 0);
						}
						catch (Exception ex)
						{
							Debug.LogException(ex);
						}
					}
				}
				if (animator.Controller.inactive.Contains(rt.state)) animator.gameObject.SetActive(false);
			}
		}

		/// <summary>The Animator, its object or one above it is to be destroyed at the end of this frame.</summary>
		static bool Dying(Animator animator)
		{
			if (EngineHost.pendingDestroy.Contains(animator)) return true;
			for (Transform t = animator.transform; t != null; t = t.parent)
				if (EngineHost.pendingDestroy.Contains(t.gameObject)) return true;
			return false;
		}

		/// <summary>The animation events of the state's clip: each names a method called on the object's components.</summary>
		void CallEvents(string state)
		{
			List<string> names;
			if (!Controller.events.TryGetValue(state, out names)) return;
			foreach (string name in names)
				foreach (MonoBehaviour component in GetComponents<MonoBehaviour>())
				{
					var method = component.GetType().GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
					try { method?.Invoke(component, null); }
					catch (System.Reflection.TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
				}
		}
	}
}
