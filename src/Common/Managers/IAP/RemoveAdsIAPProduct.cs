/*
 * Holds one shared IAPProductInfo for the non-consumable product whose ID is "removeads".
 */
using UnityEngine.Purchasing;

namespace Common.Managers.IAP
{
    public static class RemoveAdsIAPProduct
    {
        public static IAPProductInfo productInfo = new IAPProductInfo{ ID = "removeads", TYPE = ProductType.NonConsumable };
    }
}
