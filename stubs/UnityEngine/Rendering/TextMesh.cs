// Stand-in for Unity's UnityEngine.TextMesh (engine not available): 3D text that is not drawn; it keeps its text.
namespace UnityEngine
{
	public class TextMesh : Component
	{
		public string text { get; set; }
	}
}
