// Stand-in for Unity's UnityEngine.UI layout parts (ContentSizeFitter, GridLayoutGroup, LayoutRebuilder): no layout is computed headless.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class ContentSizeFitter : UIBehaviour { }

	public class GridLayoutGroup : UIBehaviour { }

	public static class LayoutRebuilder {
		// Sizes and positions stay as the code set them.
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}
}
