// Stand-in for UniRx's main-thread scheduler (Unity's player loop not available): a System.Reactive
// IScheduler on the engine stand-in's simulated, scaled game time (Time.time), as UniRx's default
// time-based scheduler uses scaled time. Due work runs from EngineHost.BeforeUpdate, once a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using UnityEngine;

namespace UniRx
{
	internal sealed class MainThreadScheduler : IScheduler
	{
		public static readonly MainThreadScheduler Instance = new MainThreadScheduler();

		static readonly DateTimeOffset Start = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

		sealed class Item
		{
			public double Due;
			public Action Run;
		}

		readonly List<Item> items = new List<Item>();

		MainThreadScheduler()
		{
			EngineHost.BeforeUpdate += RunDue;
			EngineHost.OnReset += () => items.Clear();
		}

		public DateTimeOffset Now => Start + TimeSpan.FromSeconds(Time.time);

		public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
		{
			return Schedule(state, TimeSpan.Zero, action);
		}

		public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
		{
			return Schedule(state, dueTime - Now, action);
		}

		/// <summary>Work due now or earlier runs at the next frame, as UniRx posts it to the dispatcher.</summary>
		public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
		{
			var handle = new SingleAssignmentDisposable();
			items.Add(new Item
			{
				Due = Time.time + dueTime.TotalSeconds,
				Run = () => { if (!handle.IsDisposed) handle.Disposable = action(this, state); }
			});
			return handle;
		}

		/// <summary>Runs the work due by this frame, earliest first; work added meanwhile waits a frame.
		/// An exception is logged and the rest goes on, as UniRx's dispatcher does.</summary>
		void RunDue()
		{
			double now = Time.time + 1e-4; // float game time: a tick due at 2.5 s is due at 2.4999998 s
			var due = items.Where(i => i.Due <= now).OrderBy(i => i.Due).ToList();
			if (due.Count == 0)
				return;
			items.RemoveAll(due.Contains);
			foreach (var item in due)
			{
				try { item.Run(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}
}
