// Stand-in for Unity's UnityEngine.SocialPlatforms namespace (Game Center not available): the scripts only
// name the namespace, so it holds just its platform interface.
namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform
	{
	}
}
