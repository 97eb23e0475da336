// Stand-in helper for Unity's player loop hooks (engine not available): work that Unity finishes on the
// main thread in a later frame (a web request's result, an SDK's callback) is polled here from
// EngineHost.BeforeUpdate, once a frame, until it reports done.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	internal static class FrameQueue
	{
		static readonly List<Func<bool>> pending = new List<Func<bool>>();

		/// <summary>Polls <paramref name="step"/> each frame until it returns true.</summary>
		internal static void Add(Func<bool> step)
		{
			EngineHost.BeforeUpdate -= Poll;
			EngineHost.BeforeUpdate += Poll;
			EngineHost.OnReset -= Clear;
			EngineHost.OnReset += Clear;
			pending.Add(step);
		}

		/// <summary>Runs <paramref name="action"/> in the next frame.</summary>
		internal static void NextFrame(Action action)
		{
			Add(() => { action(); return true; });
		}

		static void Clear() { pending.Clear(); }

		static void Poll()
		{
			foreach (var step in pending.ToArray())
			{
				bool done = true;
				try { done = step(); }
				catch (Exception e) { Debug.LogException(e); }
				if (done) pending.Remove(step);
			}
		}
	}
}
