/*
 * Tracks rate-us prompt counters in PlayerPrefs, but ShouldShowRateUs always returns false, so
 * neither the counters nor the settings affect whether a prompt is shown.
 */
using Common.Managers;
using UnityEngine;

public class RateUsManager : Manager
{
    private const string RATE_US_GAMES_WON = "rate.us.games.won";
    private const string RATE_US_NEXT = "rate.us.next";
    private const string RATE_US_SHOWN = "rate.us.shown";

    public int firstRateUs = 2;
    public int maxShown = 3;
    public int gamesBetween = 3;

    private ModelManager modelManager;

    /// <summary>
    /// The first read seeds the stored value from the model's first-time setting given firstRateUs;
    /// Init must have run so that modelManager is set.
    /// </summary>
    int nextRateUs
    {
        get
        {
            if (!PlayerPrefs.HasKey(RATE_US_NEXT))
            {
                PlayerPrefs.SetInt(RATE_US_NEXT, modelManager.rateUs.GetFirstTime(firstRateUs));
                return modelManager.rateUs.GetFirstTime(firstRateUs);
            }
            return PlayerPrefs.GetInt(RATE_US_NEXT);
        }
        set
        {
            PlayerPrefs.SetInt(RATE_US_NEXT, value);
        }
    }

    int rateUsGamesWon
    {
        get
        {
            if (!PlayerPrefs.HasKey(RATE_US_GAMES_WON))
            {
                PlayerPrefs.SetInt(RATE_US_GAMES_WON, 0);
            }
            return PlayerPrefs.GetInt(RATE_US_GAMES_WON);
        }

        set
        {
            PlayerPrefs.SetInt(RATE_US_GAMES_WON, value);
        }
    }

    int rateUsShown
    {
        get
        {
            if (!PlayerPrefs.HasKey(RATE_US_SHOWN))
            {
                PlayerPrefs.SetInt(RATE_US_SHOWN, 0);
            }
            return PlayerPrefs.GetInt(RATE_US_SHOWN);
        }
        set
        {
            PlayerPrefs.SetInt(RATE_US_SHOWN, value);
        }
    }

    public override void Init()
    {
        modelManager = Manager.Get<ModelManager>();
    }

    public void GameWon()
    {
        // Reads the stored count, creating it as 0 if absent, adds one and writes it back.
        rateUsGamesWon++;
    }

    public bool ShouldShowRateUs()
    {
        return false;
    }
}
