// Stand-in for Unity's UnityEngine.UI.Selectable: interactable flag, target graphic, colour tint settings and state transitions.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class Selectable : UIBehaviour {
		public enum Transition { None, ColorTint, SpriteSwap, Animation }
		protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }

		[SerializeField] Transition m_Transition = Transition.ColorTint;
		[SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		[SerializeField] bool m_Interactable = true;
		// Unity sets this in the editor to the object's own Graphic; here it is found on first use.
		Graphic m_TargetGraphic;

		public Transition transition => m_Transition;
		public ColorBlock colors => m_Colors;

		public Image image {
			get { FindTargetGraphic(); return m_TargetGraphic as Image; }
		}

		public bool interactable {
			get { return m_Interactable; }
			set {
				if (m_Interactable == value) return;
				m_Interactable = value;
				if (IsActive()) DoStateTransition(currentSelectionState, false);
			}
		}

		// No pointer is tracked headless, so the state is Normal or Disabled.
		protected SelectionState currentSelectionState {
			get { return IsInteractable() ? SelectionState.Normal : SelectionState.Disabled; }
		}

		// As in Unity: the flag, and every enabled CanvasGroup above must allow interaction.
		public virtual bool IsInteractable() {
			if (!m_Interactable) return false;
			for (Transform t = transform; t != null; t = t.parent) {
				var group = t.GetComponent<CanvasGroup>();
				if (group == null) continue;
				if (group.enabled && !group.interactable) return false;
				if (group.ignoreParentGroups) break;
			}
			return true;
		}

		protected override void Awake() {
			base.Awake();
			FindTargetGraphic();
		}

		protected override void OnEnable() {
			base.OnEnable();
			DoStateTransition(currentSelectionState, true);
		}

		// Unity tints the target graphic's renderer, which nothing reads headless; subclasses add their own effects.
		protected virtual void DoStateTransition(SelectionState state, bool instant) { }

		// A scene's selectable carries its own Image; one is added when the object has no Graphic.
		void FindTargetGraphic() {
			if (m_TargetGraphic != null) return;
			m_TargetGraphic = GetComponent<Image>();
			if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
			if (m_TargetGraphic == null) m_TargetGraphic = gameObject.AddComponent<Image>();
		}
	}

	[System.Serializable]
	public struct ColorBlock {
		public Color normalColor;
		public Color highlightedColor;
		public Color pressedColor;
		public Color disabledColor;
		public float fadeDuration;

		public static ColorBlock defaultColorBlock {
			get {
				return new ColorBlock {
					normalColor = new Color(1f, 1f, 1f, 1f),
					highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
					pressedColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 1f),
					disabledColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 0.5019608f),
					fadeDuration = 0.1f
				};
			}
		}
	}
}
