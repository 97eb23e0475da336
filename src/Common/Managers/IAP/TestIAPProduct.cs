/*
 * Holds one shared IAPProductInfo for a consumable product whose ID is "test".
 */
using UnityEngine.Purchasing;

namespace Common.Managers.IAP
{
    public static class TestIAPProduct
    {
        public static IAPProductInfo productInfo = new IAPProductInfo{ ID = "test", TYPE = ProductType.Consumable };
    }
}
