// Stand-in for Unity's UnityEngine.Canvas and CanvasGroup: the settings UI code reads (a Canvas has none that the code uses); nothing is drawn.
namespace UnityEngine {
	public class Canvas : Behaviour { }

	public class CanvasGroup : Behaviour {
		public float alpha = 1f;
		public bool interactable = true;
		public bool ignoreParentGroups;
	}
}
