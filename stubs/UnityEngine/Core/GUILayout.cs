// Stand-in for Unity's immediate-mode GUILayout (engine not available): nothing is drawn, so a label
// only logs and a button is never pressed.
namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
	}

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options)
		{
			Debug.Log(text);
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return false;
		}

		public static GUILayoutOption ExpandHeight(bool expand)
		{
			return new GUILayoutOption();
		}
	}
}
