// Stand-in for Unity's UnityEngine.Transform and RectTransform: the parent/child tree, sibling order and local/world placement
// (world = parent world + parent rotation * (parent scale * local)); RectTransform adds anchors, pivot and size as Unity's UI does.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		internal Transform() { }

		public Transform parent { get => m_Parent; set => SetParent(value, true); }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays) => Engine.Reparent(this, p, worldPositionStays);
		public Transform root { get { Transform t = this; while (t.m_Parent != null) { t = t.m_Parent; } return t; } }
		public int childCount => m_Children.Count;
		public Transform GetChild(int index) => m_Children[index];
		/// <summary>
		/// Enumerates a copy of the child list, so a loop that reparents or destroys children still
		/// visits each one once. Unity's Transform enumerator reads the live list by index, so
		/// reparenting inside such a loop skips children there.
		/// </summary>
		public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

		// A direct child by name, or a path such as "A/B".
		public Transform Find(string n) {
			Transform t = this;
			foreach (string part in n.Split('/')) {
				Transform next = null;
				foreach (var c in t.m_Children) { if (c.m_GameObject.name == part) { next = c; break; } }
				if (next == null) { return null; }
				t = next;
			}
			return t;
		}
		public bool IsChildOf(Transform parent) {
			for (Transform t = this; t != null; t = t.m_Parent) { if (t == parent) { return true; } }
			return false;
		}

		List<Transform> Siblings => m_Parent != null ? m_Parent.m_Children : null;
		public void SetSiblingIndex(int index) {
			var list = Siblings;
			if (list == null) { Engine.SetRootIndex(m_GameObject, index); return; }
			list.Remove(this);
			list.Insert(System.Math.Max(0, System.Math.Min(index, list.Count)), this);
		}
		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

		public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
		public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
		public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

		public Vector3 position {
			get => m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
			set => m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
			set => m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
		}
		/// <summary>
		/// Multiplies scales axis by axis and ignores rotation. A child of scale one, turned 90°
		/// about z under a parent scaled (2, 1, 1), gets (2, 1, 1) here, whereas Unity reports
		/// about (1, 2, 1).
		/// </summary>
		public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
		public Vector3 InverseTransformPoint(Vector3 p) => Divide(Quaternion.Inverse(rotation) * (p - position), lossyScale);
		internal static Vector3 Divide(Vector3 a, Vector3 s) => new Vector3(s.x == 0 ? 0 : a.x / s.x, s.y == 0 ? 0 : a.y / s.y, s.z == 0 ? 0 : a.z / s.z);

		internal virtual void CopyLocal(Transform src) {
			m_LocalPosition = src.m_LocalPosition;
			m_LocalRotation = src.m_LocalRotation;
			m_LocalScale = src.m_LocalScale;
		}
	}

	// anchoredPosition is the pivot's place relative to the anchors' reference point in the parent rect; a RectTransform
	// whose parent is not one measures against the screen.
	public sealed class RectTransform : Transform {
		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_SizeDelta = new Vector2(100f, 100f), m_Pivot = new Vector2(0.5f, 0.5f);

		internal RectTransform() { }

		Rect ParentRect {
			get {
				if (m_Parent is RectTransform p) { return p.rect; }
				return new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
			}
		}
		Vector2 AnchorReference {
			get {
				if (!(m_Parent is RectTransform)) { return Vector2.zero; }
				Rect r = ParentRect;
				return new Vector2(r.x + Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x) * r.width,
					r.y + Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y) * r.height);
			}
		}
		public Vector2 anchoredPosition {
			get { Vector2 a = AnchorReference; return new Vector2(m_LocalPosition.x - a.x, m_LocalPosition.y - a.y); }
			set { Vector2 a = AnchorReference; m_LocalPosition = new Vector3(value.x + a.x, value.y + a.y, m_LocalPosition.z); }
		}
		// Setting anchors or pivot keeps anchoredPosition and sizeDelta, as Unity does.
		public Vector2 anchorMin { get => m_AnchorMin; set { Vector2 p = anchoredPosition; m_AnchorMin = value; anchoredPosition = p; } }
		public Vector2 anchorMax { get => m_AnchorMax; set { Vector2 p = anchoredPosition; m_AnchorMax = value; anchoredPosition = p; } }
		public Vector2 pivot { get => m_Pivot; set { Vector2 p = anchoredPosition; m_Pivot = value; anchoredPosition = p; } }
		public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
		public Rect rect {
			get {
				Rect pr = ParentRect;
				float w = m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * pr.width;
				float h = m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * pr.height;
				return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
			}
		}
		public Vector2 offsetMin {
			get { Vector2 a = anchoredPosition; return new Vector2(a.x - m_SizeDelta.x * m_Pivot.x, a.y - m_SizeDelta.y * m_Pivot.y); }
			set {
				Vector2 o = offsetMin, a = anchoredPosition;
				float dx = value.x - o.x, dy = value.y - o.y;
				m_SizeDelta = new Vector2(m_SizeDelta.x - dx, m_SizeDelta.y - dy);
				anchoredPosition = new Vector2(a.x + dx * (1f - m_Pivot.x), a.y + dy * (1f - m_Pivot.y));
			}
		}
		public Vector2 offsetMax {
			get { Vector2 a = anchoredPosition; return new Vector2(a.x + m_SizeDelta.x * (1f - m_Pivot.x), a.y + m_SizeDelta.y * (1f - m_Pivot.y)); }
			set {
				Vector2 o = offsetMax, a = anchoredPosition;
				float dx = value.x - o.x, dy = value.y - o.y;
				m_SizeDelta = new Vector2(m_SizeDelta.x + dx, m_SizeDelta.y + dy);
				anchoredPosition = new Vector2(a.x + dx * m_Pivot.x, a.y + dy * m_Pivot.y);
			}
		}

		internal override void CopyLocal(Transform src) {
			base.CopyLocal(src);
			if (src is RectTransform r) {
				m_AnchorMin = r.m_AnchorMin; m_AnchorMax = r.m_AnchorMax; m_SizeDelta = r.m_SizeDelta; m_Pivot = r.m_Pivot;
			}
		}
	}
}
