// Stand-in for AppAdvisory's Apple Search Ads hook (AppAdvisory.Scripts.Ads, imported for iOS builds): reports a purchase for ad attribution; here one log line.
using UnityEngine;
using UnityEngine.Purchasing;

namespace AppAdvisory.Scripts.Ads {
	public static class AdvisoryAppleAds {
		public static bool OnPurchaseComplete(Product product) {
			Debug.Log("[AdvisoryAppleAds] Purchase reported: " + (product != null ? product.definition.id : "none"));
			return true;
		}
	}
}
