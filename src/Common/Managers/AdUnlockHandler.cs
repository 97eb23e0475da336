using UnityEngine;

namespace Common.Managers
{
    /// <summary>
    /// Whether ads are switched off (bought "no ads"); the choice persists.
    /// </summary>
    public class AdUnlockHandler : MonoBehaviour
    {
        private const string NO_ADS_KEY = "ads.unlocked";

        public void SetNoAds(bool noAds)
        {
            PlayerPrefs.SetInt(NO_ADS_KEY, noAds ? 1 : 0);
        }
    }
}
