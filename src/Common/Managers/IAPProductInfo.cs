using UnityEngine.Purchasing;

namespace Common.Managers
{
    /// <summary>
    /// A store product the game sells: its id (without the game's prefix) and kind.
    /// </summary>
    public class IAPProductInfo
    {
        public string ID;
        public ProductType TYPE;
    }
}
