// Stand-in for UniRx's ReactiveProperty<T> (library not available): a value whose subscribers get the
// current value at once and then each change to a different value (System.Reactive's BehaviorSubject).
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace UniRx
{
	public class ReactiveProperty<T> : IObservable<T>
	{
		readonly BehaviorSubject<T> subject;

		public ReactiveProperty(T initialValue)
		{
			subject = new BehaviorSubject<T>(initialValue);
		}

		public T Value
		{
			get { return subject.Value; }
			set
			{
				if (!EqualityComparer<T>.Default.Equals(subject.Value, value))
					subject.OnNext(value);
			}
		}

		public IDisposable Subscribe(IObserver<T> observer) => subject.Subscribe(observer);
	}
}
