// Stand-in for Unity's UnityEngine.AndroidJavaClass (no Android runtime here): static Java calls are only
// logged.
namespace UnityEngine
{
	public class AndroidJavaClass
	{
		readonly string className;

		public AndroidJavaClass(string className)
		{
			this.className = className;
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Debug.Log("AndroidJavaClass " + className + "." + methodName + "(" + string.Join(", ", args) + ") (no Android runtime: not called)");
		}
	}
}
