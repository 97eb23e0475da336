// Stand-in for Unity's UnityEngine.MonoBehaviour (engine not available): coroutines and Invoke, run by
// the player loop in EngineHost; lifecycle messages are found by name through reflection.
using System.Collections;
using System.Linq;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) { Debug.LogError("Coroutine routine is null"); return null; }
			if (go == null || destroyed || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			EngineHost.coroutines.Add(co);
			co.Step();
			return co;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = EngineHost.FindMethod(GetType(), methodName);
			var routine = m == null ? null : (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
			var co = StartCoroutine(routine);
			if (co != null) co.methodName = methodName;
			return co;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.Stop(); }
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in EngineHost.coroutines.ToArray())
				if (co.owner == this && co.root == routine) co.Stop();
		}
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in EngineHost.coroutines.ToArray())
				if (co.owner == this && co.methodName == methodName) co.Stop();
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine co in EngineHost.coroutines.ToArray())
				if (co.owner == this) co.Stop();
		}

		public void Invoke(string methodName, float time) { EngineHost.invokes.Add(new EngineHost.Invocation { target = this, method = methodName, at = Time.time + time, repeat = -1 }); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.invokes.Add(new EngineHost.Invocation { target = this, method = methodName, at = Time.time + time, repeat = repeatRate }); }
		public void CancelInvoke() { EngineHost.invokes.RemoveAll(i => i.target == this); }
		public void CancelInvoke(string methodName) { EngineHost.invokes.RemoveAll(i => i.target == this && i.method == methodName); }

		public static void print(object message) { Debug.Log(message); }
	}
}
