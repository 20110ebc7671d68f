// Stand-in for Unity's UnityEngine.UI.ScrollRect: a normalized scroll position that moves the content and fires onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class ScrollRect : UIBehaviour {
		public enum MovementType { Unrestricted, Elastic, Clamped }

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] RectTransform m_Content;
		[SerializeField] bool m_Horizontal = true;
		[SerializeField] bool m_Vertical = true;
		[SerializeField] MovementType m_MovementType = MovementType.Elastic;
		[SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
		// Lists start at the top left, as laid out in the scene.
		Vector2 m_Normalized = new Vector2(0f, 1f);

		// A scene's scroll view always has its content; one is made under this object when none was given.
		public RectTransform content {
			get {
				if (m_Content == null) {
					m_Content = new GameObject("Content").AddComponent<RectTransform>();
					m_Content.SetParent(transform, false);
				}
				return m_Content;
			}
		}

		public bool horizontal => m_Horizontal;
		public bool vertical => m_Vertical;
		public MovementType movementType => m_MovementType;
		public ScrollRectEvent onValueChanged => m_OnValueChanged;

		public Vector2 normalizedPosition {
			get { return m_Normalized; }
			set { SetNormalized(value.x, value.y); }
		}

		public float verticalNormalizedPosition {
			get { return m_Normalized.y; }
			set { SetNormalized(m_Normalized.x, value); }
		}

		// 0 is the left or bottom end, 1 the right or top end; the content is moved by the part that does not fit.
		void SetNormalized(float x, float y) {
			if (m_Normalized.x == x && m_Normalized.y == y) return;
			m_Normalized = new Vector2(x, y);
			var view = transform as RectTransform;
			if (view != null) {
				RectTransform c = content;
				float hiddenX = c.rect.width - view.rect.width;
				float hiddenY = c.rect.height - view.rect.height;
				Vector2 pos = c.anchoredPosition;
				if (hiddenX > 0f) pos.x = -x * hiddenX;
				if (hiddenY > 0f) pos.y = (1f - y) * hiddenY;
				c.anchoredPosition = pos;
			}
			m_OnValueChanged.Invoke(m_Normalized);
		}
	}
}
