/*
 * Holds authentication state and a persisted unique id; Init and the consent handler do nothing.
 */
using Common.Managers;
using System;
using UnityEngine;

public class SocialManager : Manager
{
    public Action<bool> onAuthenticated;
    public bool isAuthenticated;
    private const string UNIQUE_ID_KEY = "social.unique.id";

    public string uniqueId
    {
        get { return PlayerPrefs.GetString(UNIQUE_ID_KEY, ""); }
        // Writes only while the stored id is empty, so the first assigned id is kept.
        private set
        {
            if (uniqueId == "")
            {
                PlayerPrefs.SetString(UNIQUE_ID_KEY, value);
            }
        }
    }

    public override void Init()
    {
    }

    public override void OnConsentSpecified(bool consentAquired)
    {

    }
}
