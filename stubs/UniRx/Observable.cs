// Stand-in for UniRx's Observable factories and operators (library not available): the ones the scripts
// call, handed on to System.Reactive on the simulated-time MainThreadScheduler (frames and game time
// of the engine stand-in).
using System;
using System.Reactive.Concurrency;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
	public static class Observable
	{
		/// <summary>One value (0) after dueTime of scaled game time, then completes.</summary>
		public static IObservable<long> Timer(TimeSpan dueTime)
		{
			return Rx.Timer(dueTime, MainThreadScheduler.Instance);
		}

		/// <summary>0, 1, 2... every period of scaled game time.</summary>
		public static IObservable<long> Interval(TimeSpan period)
		{
			return Rx.Interval(period, MainThreadScheduler.Instance);
		}

		/// <summary>The frame count (from 0) on every frame after the one it is subscribed in.</summary>
		public static IObservable<long> EveryUpdate()
		{
			return Rx.Create<long>(observer =>
			{
				long count = 0;
				return MainThreadScheduler.Instance.Schedule(next => { observer.OnNext(count++); next(); });
			});
		}

		/// <summary>As EveryUpdate: the engine stand-in offers one frame hook, at the frame's start.</summary>
		public static IObservable<long> EveryLateUpdate()
		{
			return EveryUpdate();
		}

		/// <summary>One value (0) after dueFrameCount frames, then completes.</summary>
		public static IObservable<long> TimerFrame(int dueFrameCount, FrameCountType frameCountType = FrameCountType.Update)
		{
			return Rx.Create<long>(observer =>
			{
				int frames = 0;
				return MainThreadScheduler.Instance.Schedule(next =>
				{
					if (++frames < dueFrameCount)
					{
						next();
						return;
					}
					observer.OnNext(0);
					observer.OnCompleted();
				});
			});
		}

		/// <summary>Hides the source's identity (a Subject cannot be cast back and fed).</summary>
		public static IObservable<T> AsObservable<T>(this IObservable<T> source)
		{
			return Rx.AsObservable(source);
		}
	}
}
