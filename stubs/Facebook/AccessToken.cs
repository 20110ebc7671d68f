// Stand-in for the Facebook SDK's Facebook.Unity.AccessToken: the signed-in user's token; its TokenString is "fb-local-token:<UserId>".
namespace Facebook.Unity {
	public class AccessToken {
		public const string TOKEN_PREFIX = "fb-local-token:";

		public static AccessToken CurrentAccessToken { get; internal set; }

		public string UserId { get; private set; }
		public string TokenString { get; private set; }

		internal AccessToken(string userId) {
			UserId = userId;
			TokenString = TOKEN_PREFIX + userId;
		}
	}
}
