// Stand-in for Unity's UnityEngine.TextureFormat (engine not available): the formats the scripts name.
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4
	}
}
