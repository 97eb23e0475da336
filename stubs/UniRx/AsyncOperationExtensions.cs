// Stand-in for UniRx's AsyncOperation.AsObservable (library not available): gives the operation once it
// is done (checked each frame of the engine stand-in), then completes.
using System;
using System.Reactive.Concurrency;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
	public static class AsyncOperationExtensions
	{
		public static IObservable<AsyncOperation> AsObservable(this AsyncOperation asyncOperation)
		{
			return Rx.Create<AsyncOperation>(observer =>
				MainThreadScheduler.Instance.Schedule(next =>
				{
					if (!asyncOperation.isDone)
					{
						next();
						return;
					}
					observer.OnNext(asyncOperation);
					observer.OnCompleted();
				}));
		}
	}
}
