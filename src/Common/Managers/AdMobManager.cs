/*
 * Manager component that holds only AdMob configuration: a download-retry mode and optional iOS
 * and Android ad unit IDs; its Init does nothing.
 */
using UnityEngine;

namespace Common.Managers
{
	public class AdMobManager : Manager {
		
		public override void Init()
		{

		}

		public enum DownloadMode {
			DOWNLOAD_AGAIN_IF_FAILED,
			DOWNLOAD_AGAIN_WHEN_ASKED
		};
		public DownloadMode downloadMode = DownloadMode.DOWNLOAD_AGAIN_WHEN_ASKED;


        [Header("These fields are OPTIONAL. Use Ksero config.")]
		public string iosStaticAdUnit = "";
		public string iosBannerAdUnit = "";
		public string androidStaticAdUnit = "";
		public string androidBannerAdUnit = "";

	}

}
