using System;

namespace Common.Waterfall
{
    /// <summary>
    /// The ad waterfall: shows a rewarded video from the ad network, or answers false at once
    /// when none is available.
    /// </summary>
    public static class AdsHandler
    {
        public static void TryToShowRewardedVideo(Action<bool> onFinished)
        {
            if (AdNetwork.RewardedVideo.IsAvailable())
            {
                AdNetwork.RewardedVideo.Show(onFinished);
            }
            else
            {
                onFinished(false);
            }
        }
    }
}
