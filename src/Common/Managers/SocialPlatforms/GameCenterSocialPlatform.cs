/*
 * Overrides the CommonSocialPlatform calls for loading the player's, best friend's and best
 * scores, reporting achievement progress and showing a ranking. Each call is keyed by a string id,
 * and the score loads also take an OnScoreLoaded callback.
 */
using Stores;
using UnityEngine;

namespace Common.Managers.SocialPlatforms
{
    public class GameCenterSocialPlatform : CommonSocialPlatform
    {
        public override void LoadPlayerScore( string rankingId, OnScoreLoaded onPlayerScoreLoaded )
        {
        }


        public override void LoadBestFriendScore( string rankingId, OnScoreLoaded onBestFriendScoreLoaded )
        {
        }


        public override void LoadBestScore( string rankingId, OnScoreLoaded onBestScoreLoaded )
        {
        }


        public override void ReportProgress( string achievementId, double progress )
        {
        }


        public override void ShowRanking( string rankingId )
        {
        }       
    }
}
