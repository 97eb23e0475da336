// Stand-in for Unity's UnityEngine.Canvas (engine not available): the root of a UI tree (nothing is drawn).
namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
	}
}
