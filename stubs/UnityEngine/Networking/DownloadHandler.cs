// Stand-in for Unity's UnityEngine.Networking.DownloadHandler and DownloadHandlerBuffer (engine not
// available): keep the body of a finished request.
using System.Text;

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		byte[] received;

		public byte[] data { get { return received; } }

		public string text { get { return received == null ? "" : Encoding.UTF8.GetString(received); } }

		internal virtual void Receive(byte[] body)
		{
			received = body;
		}
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
	}
}
