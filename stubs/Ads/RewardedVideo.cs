// Stand-in for the ad network behind the studio's ad waterfall (no ad SDK here; the scripts name none):
// a rewarded video is always available and is reported watched in a later frame, unless a test's own
// call set FailNextVideo. Interstitials go through AndroidJavaClass and are only logged.
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace AdNetwork
{
	public static class RewardedVideo
	{
		/// <summary>Test switch: the next video fails (then it resets). Off by default.</summary>
		public static bool FailNextVideo;

		static RewardedVideo()
		{
			EngineHost.OnReset += () => FailNextVideo = false;
		}

		public static bool IsAvailable()
		{
			return true;
		}

		/// <summary>Calls back with true (watched) or false (failed) in a later frame.</summary>
		public static void Show(Action<bool> onFinished)
		{
			bool watched = !FailNextVideo;
			FailNextVideo = false;
			Debug.Log("RewardedVideo: shown, " + (watched ? "watched" : "failed"));
			FrameQueue.NextFrame(() => onFinished(watched));
		}
	}
}
