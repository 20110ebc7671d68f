// Stand-in for the Facebook SDK's Facebook.Unity.Settings namespace (imported, unused): the SDK's settings asset.
namespace Facebook.Unity.Settings {
	public class FacebookSettings {
	}
}
