// Stand-in for Unity's UnityEngine.Analytics, UnityEngine.SocialPlatforms and UnityEngine.SceneManagement namespaces.
// The game imports them (Tile.cs, PurchaseSuccessModal.cs, Referee.cs, CharacterManager.cs, PoolingManager.cs,
// OrthographicResize.cs) but uses no type from them, so each only has to exist.
namespace UnityEngine.Analytics {
	internal static class AnalyticsNamespace { }
}

namespace UnityEngine.SocialPlatforms {
	internal static class SocialPlatformsNamespace { }
}

namespace UnityEngine.SceneManagement {
	internal static class SceneManagementNamespace { }
}
