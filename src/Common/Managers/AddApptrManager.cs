/*
 * Manager component holding banner, fullscreen and multi-size placement names; Init does nothing,
 * and bannerShown can only be set inside the class.
 */
using UnityEngine;

namespace Common.Managers
{
	public class AddApptrManager : Manager {

		private bool initialized;
		public bool bannerShown { get; private set; }

		public string bannerId = "BannerPlacement";
		public string interstitialId = "FullscreenPlacement";
		public string multiSizeId = "MultiSizePlacement";

		public override void Init()
		{
		}
	}
}
