/*
 * Debug tab for the tests suite that shows the player ID and two buttons for testing in-app
 * purchases. The buttons forward to the registered AbstractIAPManager to allow consuming or to
 * consume all purchases. Each button does nothing when no such manager is registered.
 */
using Common.Managers;
using UnityEngine;

namespace Common.Utils.TestsSuite
{
    public class IapTestsTab : TestsSuiteState.TestsTab
    {
        public override string name => "IAP";

        public override void OnContentGUI()
        {
            // ExpandHeight on every control makes the label and both buttons share the tab's
            // vertical space.
            GUILayout.Label("Player ID: " + PlayerId.GetId(), GUILayout.ExpandHeight(true));
            if (GUILayout.Button("Allow consuming", GUILayout.ExpandHeight(true)))
            {
                AllowConsuming();
            }
            if (GUILayout.Button("Consume all purchases", GUILayout.ExpandHeight(true)))
            {
                ConsumeAllProducts();
            }
        }

        private void AllowConsuming()
        {
            // Checked first so the button has no effect in builds without an IAP manager.
            if (Manager.Contains<AbstractIAPManager>())
                Manager.Get<AbstractIAPManager>().AllowConsuming();
        }

        private void ConsumeAllProducts()
        {
            if (Manager.Contains<AbstractIAPManager>())
                Manager.Get<AbstractIAPManager>().ConsumeAllProducts();
        }
    }
}
