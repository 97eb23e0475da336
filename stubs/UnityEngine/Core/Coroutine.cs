// Stand-in for Unity's UnityEngine.Coroutine (engine not available): a running IEnumerator, stepped by the
// player loop in EngineHost according to what it yields.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		internal string methodName;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingFor;
		float waitUntil, waitUntilReal;
		int resumeFrame;
		bool endOfFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			root = routine;
			stack.Push(routine);
		}

		internal void Stop()
		{
			done = true;
			EngineHost.coroutines.Remove(this);
		}

		internal bool Ready(bool endOfFramePhase)
		{
			if (endOfFrame) return endOfFramePhase;
			if (endOfFramePhase) return false;
			if (Time.frameCount < resumeFrame || Time.time < waitUntil || Time.realtimeSinceStartup < waitUntilReal) return false;
			try
			{
				switch (waitingFor)
				{
					case Coroutine c: return c.done;
					case CustomYieldInstruction cy: return !cy.keepWaiting;
					case AsyncOperation op: return op.isDone;
				}
			}
			catch (Exception e) { Debug.LogException(e, owner); Stop(); return false; }
			return true;
		}

		internal void Step()
		{
			waitingFor = null; waitUntil = 0f; waitUntilReal = 0f; endOfFrame = false;
			resumeFrame = Time.frameCount + 1;
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e, owner); Stop(); return; }
				if (done) return;
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0) { Stop(); return; }
					continue;
				}
				object y = top.Current;
				switch (y)
				{
					case null: return;
					case WaitForSeconds w: waitUntil = Time.time + w.seconds; return;
					case WaitForSecondsRealtime wr: waitUntilReal = Time.realtimeSinceStartup + wr.waitTime; return;
					case WaitForEndOfFrame _: endOfFrame = true; return;
					case Coroutine c:
						if (c.done) continue;
						waitingFor = c; return;
					case CustomYieldInstruction cy: waitingFor = cy; return;
					case AsyncOperation op:
						if (op.isDone) continue;
						waitingFor = op; return;
					case IEnumerator e: stack.Push(e); continue;
					default: return;
				}
			}
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}
	/// <summary>
	/// keepWaiting here is false from the start, while Unity's stays true until waitTime real
	/// seconds have passed, so code that polls it directly sees no wait.
	/// </summary>
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting { get { return false; } } // the wait is kept by the coroutine's real-time deadline
	}
	public class AsyncOperation : YieldInstruction
	{
		bool isDoneFlag;
		public bool isDone { get { return isDoneFlag; } }
		public float progress { get; internal set; }
		Action<AsyncOperation> completedHandlers;
		public event Action<AsyncOperation> completed
		{
			add { if (isDone) value(this); else completedHandlers += value; }
			remove { completedHandlers -= value; }
		}

		internal void Finish()
		{
			if (isDoneFlag) return;
			isDoneFlag = true;
			progress = 1f;
			completedHandlers?.Invoke(this);
		}
	}
}
