// Stand-in helper for Unity's player loop hooks (engine not available): work that Unity finishes on the
// main thread in a later frame (a web request's result, an SDK's callback) is polled here from
// EngineHost.BeforeUpdate, once a frame, until it reports done. Before polling, each frame waits (up to
// 10 s real time each) for the web requests sent before it, so an answer always arrives in the frame after
// it was sent, as on a fast network, whatever the real timing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	internal static class FrameQueue
	{
		static readonly List<Func<bool>> pending = new List<Func<bool>>();
		static readonly List<Task> inFlight = new List<Task>();
		static readonly TimeSpan waitLimit = TimeSpan.FromSeconds(10);

		/// <summary>Polls <paramref name="step"/> each frame until it returns true.</summary>
		internal static void Add(Func<bool> step)
		{
			EngineHost.BeforeUpdate -= Poll;
			EngineHost.BeforeUpdate += Poll;
			EngineHost.OnReset -= Clear;
			EngineHost.OnReset += Clear;
			pending.Add(step);
		}

		/// <summary>As Add; the next frame first waits for <paramref name="request"/> to finish.</summary>
		internal static void Add(Func<bool> step, Task request)
		{
			inFlight.Add(request);
			Add(step);
		}

		/// <summary>Runs <paramref name="action"/> in the next frame.</summary>
		internal static void NextFrame(Action action)
		{
			Add(() => { action(); return true; });
		}

		static void Clear() { pending.Clear(); inFlight.Clear(); }

		static void Poll()
		{
			foreach (var request in inFlight)
			{
				try { request.Wait(waitLimit); }
				catch (AggregateException) { }
			}
			inFlight.Clear();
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
