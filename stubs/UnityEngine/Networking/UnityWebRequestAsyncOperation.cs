// Stand-in for Unity's UnityEngine.Networking.UnityWebRequestAsyncOperation (engine not available): the
// yieldable operation of a sent UnityWebRequest, done when the request's result is applied.
namespace UnityEngine.Networking
{
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; private set; }

		internal UnityWebRequestAsyncOperation(UnityWebRequest webRequest)
		{
			this.webRequest = webRequest;
		}
	}
}
