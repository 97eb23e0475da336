using UnityEngine;

namespace Common.Model
{
    /// <summary>
    /// Remembers that the player has rated the game.
    /// </summary>
    public class TimeBasedRateUsReminderModule : ModelModule
    {
        private const string RATED_KEY = "rate.us.rated";

        public override void FillModelDescription(ModelDescription descriptions)
        {
        }

        public override void OnModelDownloaded()
        {
        }

        public void RatedAlready()
        {
            PlayerPrefs.SetInt(RATED_KEY, 1);
        }
    }
}
