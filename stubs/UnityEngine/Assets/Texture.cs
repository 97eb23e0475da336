// Stand-in for Unity's UnityEngine.Texture (engine not available): the base of the texture assets, with a size.
namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
	}
}
