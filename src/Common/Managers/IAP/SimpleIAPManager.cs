/*
 * Starts the store purchase directly. The source and both callbacks passed to Buy are ignored.
 */
using System;
using UnityEngine.Purchasing;

namespace Common.Managers.IAP
{
    public class SimpleIAPManager : AbstractIAPManager
    {
        public override void Buy(IAPProductInfo productInfo, string source, Action<Response> OnSuccess = null, Action<string> OnFail = null)
        {
			BuyProduct(productInfo);
        }
    }
}
