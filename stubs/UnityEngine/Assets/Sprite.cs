// Stand-in for Unity's UnityEngine.Sprite (engine not available): a texture, a rectangle on it and a pivot;
// a blank placeholder when made by Resources.Load for art that is not there.
namespace UnityEngine
{
	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }

		/// <summary>The pivot is given normalised (0..1) and kept in pixels, as Unity does.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite
			{
				name = texture != null ? texture.name : "",
				texture = texture,
				rect = rect,
				pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height)
			};
		}
	}
}
