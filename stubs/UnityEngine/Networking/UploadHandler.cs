// Stand-in for Unity's UnityEngine.Networking.UploadHandler and UploadHandlerRaw (engine not available):
// the body a request sends, with its content type.
namespace UnityEngine.Networking
{
	public class UploadHandler
	{
		public byte[] data { get; protected set; }
		public string contentType { get; set; }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data)
		{
			this.data = data;
		}
	}
}
