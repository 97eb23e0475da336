// Stand-in for Unity's UnityEngine.Rendering namespace (engine not available): the scripts import the namespace
// but name nothing in it; this enum (Unity's ShadowCastingMode) is here so the namespace exists.
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off = 0,
		On = 1,
		TwoSided = 2,
		ShadowsOnly = 3
	}
}
