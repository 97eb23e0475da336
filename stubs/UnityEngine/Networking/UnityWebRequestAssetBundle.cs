// Stand-in for Unity's UnityEngine.Networking.UnityWebRequestAssetBundle and DownloadHandlerAssetBundle
// (engine not available): a GET whose handler turns the downloaded file into a stand-in AssetBundle.
// Unity's cache by version and the CRC check are not kept.
namespace UnityEngine.Networking
{
	public static class UnityWebRequestAssetBundle
	{
		public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
		{
			return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri), null);
		}
	}

	public sealed class DownloadHandlerAssetBundle : DownloadHandler
	{
		readonly string uri;

		public AssetBundle assetBundle { get; private set; }

		internal DownloadHandlerAssetBundle(string uri)
		{
			this.uri = uri;
		}

		internal override void Receive(byte[] body)
		{
			base.Receive(body);
			if (body != null && body.Length > 0)
				assetBundle = new AssetBundle(System.IO.Path.GetFileName(new System.Uri(uri).AbsolutePath));
		}

		/// <summary>Null unless the request finished with a bundle.</summary>
		public static AssetBundle GetContent(UnityWebRequest www)
		{
			var handler = www.downloadHandler as DownloadHandlerAssetBundle;
			return handler == null || www.isHttpError ? null : handler.assetBundle;
		}
	}
}
