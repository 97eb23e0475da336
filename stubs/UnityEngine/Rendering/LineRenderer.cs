// Stand-in for Unity's UnityEngine.LineRenderer (engine not available): the scripts only keep references to it.
namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
	}
}
