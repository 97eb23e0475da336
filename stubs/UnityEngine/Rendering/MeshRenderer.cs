// Stand-in for Unity's UnityEngine.MeshRenderer (engine not available): a renderer of a mesh (not drawn).
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
