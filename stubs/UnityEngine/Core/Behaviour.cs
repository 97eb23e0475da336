// Stand-in for Unity's UnityEngine.Behaviour (engine not available): a component that can be enabled and
// disabled (OnEnable/OnDisable sent through the player loop).
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool enabledFlag = true;
		internal bool awoken, started, enabledCalled;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (go != null && !go.isAsset && awoken && go.activeInHierarchy)
				{
					if (value) EngineHost.SendEnable(this);
					else EngineHost.SendDisable(this);
				}
			}
		}
		public bool isActiveAndEnabled { get { return enabledFlag && go != null && !destroyed && go.activeInHierarchy; } }
	}
}
