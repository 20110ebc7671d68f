// Stand-in for PaperPlaneTools' RateBox (the app rating dialog): shows nothing; its statistics are kept in PlayerPrefs.
using UnityEngine;

namespace PaperPlaneTools {
	public class RateBoxStatistics {
		const string RATED_KEY = "RateBox.DialogIsRated";

		public bool DialogIsRated {
			get { return PlayerPrefs.GetInt(RATED_KEY) != 0; }
			set { PlayerPrefs.SetInt(RATED_KEY, value ? 1 : 0); }
		}
	}

	public class RateBox {
		static RateBox instance;

		public static RateBox Instance {
			get { return instance ?? (instance = new RateBox()); }
		}

		public RateBoxStatistics Statistics { get; } = new RateBoxStatistics();

		public void ClearStatistics() {
			Statistics.DialogIsRated = false;
		}
	}
}
