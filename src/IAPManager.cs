/*
 * Subclasses RemoteValidationIAPManager with empty Init and consent hooks, and adds no behavior of
 * its own.
 */
using Common.Managers;
using Common.Managers.IAP;
using UnityEngine;

public class IAPManager : RemoteValidationIAPManager
{
    public override void Init()
    {
        
    }

    public override void OnConsentSpecified(bool consentAquired)
    {
        
    }
}
