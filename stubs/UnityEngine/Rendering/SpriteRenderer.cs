// Stand-in for Unity's UnityEngine.SpriteRenderer (engine not available): the sprite and tint it would draw.
namespace UnityEngine
{
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}
}
