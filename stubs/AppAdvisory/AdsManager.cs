// Stand-in for AppAdvisory's AdsManager (AppAdvisory.Ads): shows no ad and reports each rewarded video as watched to its end; the saved "ads removed" flag is the game's own logic.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AppAdvisory.Ads {
	public class AdsManager : SaveableSingleton<AdsManager> {
		private const string ADS_REMOVED_KEY = "NoAds";

		[SerializeField] private int minLevelForBanner = 5;
		[SerializeField] private float chanceOfForcedInterstitial = 0.3f;
		[SerializeField] private int minLevelForForcedInterstitials = 10;

		private bool areAdsRemoved;
		private bool isBannerShown;

		public bool AreAdsRemoved { get { return areAdsRemoved; } }
		public bool IsShowingAd { get; set; }
		public int MinLevelForBanner { get { return minLevelForBanner; } }
		public float ChanceOfForcedInterstitial { get { return chanceOfForcedInterstitial; } }
		public int MinLevelForForcedInterstitials { get { return minLevelForForcedInterstitials; } }

		// Every caller removes ads with false: the flag says whether ads stay on.
		public void SetNoAdsPurchased(bool adsEnabled) {
			areAdsRemoved = !adsEnabled;
			Debug.Log("[AdsManager] Ads " + (areAdsRemoved ? "removed" : "enabled"));
			if (areAdsRemoved) {
				HideBanner();
			}
		}

		public bool IsReadyRewardedVideo() {
			return true;
		}

		public void CacheAllRewardedVideo() {
		}

		// The "ad" is shown for one frame: IsShowingAd is true until then, and the callback reports it watched.
		public void ShowRewardedVideo(Action<bool> onComplete) {
			Debug.Log("[AdsManager] Rewarded video: no ad shown, reported as watched");
			IsShowingAd = true;
			StartCoroutine(CR_FinishRewardedVideo(onComplete));
		}

		private IEnumerator CR_FinishRewardedVideo(Action<bool> onComplete) {
			yield return null;
			IsShowingAd = false;
			if (onComplete != null) {
				onComplete(true);
			}
		}

		public void ShowBanner() {
			if (areAdsRemoved || isBannerShown) {
				return;
			}
			isBannerShown = true;
			Debug.Log("[AdsManager] Banner: no ad shown");
		}

		public void HideBanner() {
			isBannerShown = false;
		}

		public void CacheAllInterstitial() {
		}

		public void ShowInterstitial() {
			if (areAdsRemoved) {
				return;
			}
			Debug.Log("[AdsManager] Interstitial: no ad shown");
		}

		public override Dictionary<string, string> Save() {
			return new Dictionary<string, string> { { ADS_REMOVED_KEY, areAdsRemoved ? "1" : "0" } };
		}

		public override void Load(Dictionary<string, string> data) {
			string value;
			areAdsRemoved = data != null && data.TryGetValue(ADS_REMOVED_KEY, out value) && value == "1";
		}
	}
}
