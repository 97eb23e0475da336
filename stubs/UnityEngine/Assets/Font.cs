// Stand-in for Unity's UnityEngine.Font (engine not available): a blank font asset (no text is drawn), made by
// Resources.Load named after its path.
namespace UnityEngine
{
	public class Font : Object
	{
	}
}
