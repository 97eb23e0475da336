// Stand-in for UniRx's ObservableDestroyTrigger (library not available): a hidden component that
// disposes the subscriptions added to its GameObject when the object is destroyed.
using System;
using System.Reactive.Disposables;
using UnityEngine;

namespace UniRx.Triggers
{
	public class ObservableDestroyTrigger : MonoBehaviour
	{
		bool calledOnDestroy;
		CompositeDisposable disposablesOnDestroy;

		/// <summary>Disposes at once if the object is already destroyed.</summary>
		public void AddDisposableOnDestroy(IDisposable disposable)
		{
			if (calledOnDestroy)
			{
				disposable.Dispose();
				return;
			}
			if (disposablesOnDestroy == null)
				disposablesOnDestroy = new CompositeDisposable();
			disposablesOnDestroy.Add(disposable);
		}

		void OnDestroy()
		{
			calledOnDestroy = true;
			disposablesOnDestroy?.Dispose();
		}
	}
}
