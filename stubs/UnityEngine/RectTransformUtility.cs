// Stand-in for Unity's UnityEngine.RectTransformUtility: whether a screen point falls in a RectTransform's rect (an overlay
// canvas, camera null, takes screen pixels as world units; otherwise the camera maps the point first).
namespace UnityEngine {
	public static class RectTransformUtility {
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam = null) {
			if (rect == null) { return false; }
			Vector3 world = cam == null ? new Vector3(screenPoint.x, screenPoint.y, 0f) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
			Vector3 local = rect.InverseTransformPoint(world);
			return rect.rect.Contains(new Vector2(local.x, local.y));
		}
	}
}
