/*
 * Shows a waiting overlay, asks AdsHandler for a rewarded video, and ends on one of two paths. If
 * a watched ad is reported while this state is on top, it records stats, runs the return callback,
 * pops, and then calls onAdWatched. Otherwise the overlay stays until UpdateState sees the
 * five-second real-time deadline pass. That runs onAdFail and then the return path.
 */
using Common.Managers;
using Common.Managers.Configs;
using Common.Managers.States;
using Common.Waterfall;
using UnityEngine;

namespace States
{
	public class WatchAd : HomeDesignState<WatchAdConnector>
	{
		private System.Action onAdWatched;
		private System.Action onAdFail;
		private System.Action onReturn;
		
		private const float CALLBACK_TIME_OUT = 5;
		private bool waitingForAdCallback = false;
		private float callbackTimeoutTime;
		
		public override void StartState(StartParameter parameter)
		{
			base.StartState(parameter);
			var param = (parameter as WatchAdStartParameter);
			onAdWatched = param.onAdWatched;
			onReturn = param.onReturn;
			onAdFail = param.onAdFail;
			OnWatch();
		}

		private void OnWatch()
		{
			StartCoroutine(ShowOverlayAndTryToWatch());
		}

		private System.Collections.IEnumerator ShowOverlayAndTryToWatch()
		{
			ShowOverlayAndStartWaiting();
			// Waiting until the end of the frame lets the overlay render before the ad request
			// starts.
			yield return new WaitForEndOfFrame();
			AdsHandler.TryToShowRewardedVideo((success) => RewardedAdShowCallback(success));
		}

		public class WatchAdStartParameter : StartParameter
		{
            public System.Action onAdWatched;
            public System.Action onAdFail;
            public System.Action onReturn;
            
            public WatchAdStartParameter(System.Action onAdWatched, System.Action onReturn, System.Action onAdFail)
			{
                this.onAdWatched = onAdWatched;
                this.onReturn = onReturn;
                this.onAdFail = onAdFail;
            }
		}

		/// <summary>
		/// Runs the return callback, then pops this state while it is on top: a fail callback that
		/// popped it (the level's own window pop) and pushed its own state keeps that one.
		/// </summary>
		private void OnReturn()
		{
			onReturn?.Invoke();
			if (Manager.Get<StateMachineManager>().IsCurrentStateA<WatchAd>())
				Manager.Get<StateMachineManager>().PopState();
		}
		
		public override void UpdateState()
		{
			base.UpdateState();
			// realtimeSinceStartup ignores timeScale, so the timeout still runs while the game is
			// paused. For example, waiting that starts at 100.0 fails on the first update after
			// 105.0.
			if (waitingForAdCallback && Time.realtimeSinceStartup > callbackTimeoutTime)
			{
                HideOverlayAndEndWaiting();
            }
		}
		
        private void ShowOverlayAndStartWaiting()
        {
            connector.waitingOverlay.SetActive(true);
            waitingForAdCallback = true;
            // The deadline is CALLBACK_TIME_OUT seconds after the overlay appears.
            callbackTimeoutTime = Time.realtimeSinceStartup + CALLBACK_TIME_OUT;
        }

        private void HideOverlayAndEndWaiting()
        {
            connector.waitingOverlay.SetActive(false);
            waitingForAdCallback = false;
            connector.gameObject.SetActive(true);
            onAdFail?.Invoke();
            OnReturn();
        }

		private void RewardedAdShowCallback(bool adWatched)
		{
			// A result that arrives after this state has been left is ignored. A false result does
			// nothing, so the timeout reports the failure.
			if (Manager.Get<StateMachineManager>().IsCurrentStateA<WatchAd>())
			{
				if (adWatched)
				{
					WatchedDesiredAd();
					// onAdWatched is called without a null check, after OnReturn has already
					// popped this state.
					onAdWatched();
				}
			}
		}
		
		private void WatchedDesiredAd()
		{
			TrackAdStats();
			OnReturn();
		}

		private void TrackAdStats()
		{
			Manager.Get<StatsManager>().RewardedAdShown();
		}
	}
}
