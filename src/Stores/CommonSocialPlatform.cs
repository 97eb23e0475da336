namespace Stores
{
    /// <summary>
    /// Answers a score request with the score found.
    /// </summary>
    public delegate void OnScoreLoaded(long score);

    /// <summary>
    /// A store's social platform: rankings and achievements addressed by string ids.
    /// </summary>
    public abstract class CommonSocialPlatform
    {
        public abstract void LoadPlayerScore(string rankingId, OnScoreLoaded onPlayerScoreLoaded);

        public abstract void LoadBestFriendScore(string rankingId, OnScoreLoaded onBestFriendScoreLoaded);

        public abstract void LoadBestScore(string rankingId, OnScoreLoaded onBestScoreLoaded);

        public abstract void ReportProgress(string achievementId, double progress);

        public abstract void ShowRanking(string rankingId);
    }
}
