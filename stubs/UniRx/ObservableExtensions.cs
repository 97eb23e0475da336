// Stand-in for UniRx's ObservableExtensions (library not available): Subscribe with a delegate.
using System;

namespace UniRx
{
	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
		{
			return System.ObservableExtensions.Subscribe(source, onNext);
		}
	}
}
