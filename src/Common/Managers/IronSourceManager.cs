using UnityEngine;

namespace Common.Managers
{
    public class IronSourceManager : Manager
    {
        [SerializeField] private string appKey = "";

        public override void Init()
        {
            // Init logs this warning each time and starts no SDK.
            Debug.LogWarning("Using IronSourceManager but IRONSOURCE_ENABLED is not defined");
        }
    }
}
