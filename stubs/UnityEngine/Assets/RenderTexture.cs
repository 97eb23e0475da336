// Stand-in for Unity's UnityEngine.RenderTexture (engine not available): a render target with a size and no
// pixels (nothing is drawn); `active` is the target that Texture2D.ReadPixels reads.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		int w, h;

		public static RenderTexture active { get; set; }

		/// <summary>For Resources.Load's blank placeholder.</summary>
		public RenderTexture() : this(2, 2, 0) { }

		public RenderTexture(int width, int height, int depth)
		{
			w = width;
			h = height;
		}

		public override int width { get { return w; } }
		public override int height { get { return h; } }
	}
}
