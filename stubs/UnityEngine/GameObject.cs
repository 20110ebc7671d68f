// Stand-in for Unity's UnityEngine.GameObject: a named node of the scene tree with an active flag, a Transform and components.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool m_Active = true;
		// Set on the root of a prefab asset: the tree is never active in the scene and never found.
		internal bool m_IsAssetRoot;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false) {
			if (components == null) { return; }
			Engine.BeginBatch();
			try {
				foreach (var t in components) { if (t != typeof(Transform)) { AddComponent(t); } }
			} finally { Engine.EndBatch(); }
		}
		internal GameObject(string name, bool asset) {
			this.name = name;
			m_IsAssetRoot = asset;
			var t = new Transform();
			t.m_GameObject = this;
			components.Add(t);
			Engine.AddRoot(this);
		}

		public GameObject gameObject => this;
		public Transform transform { get { Engine.Check(this); return (Transform)components[0]; } }
		internal Transform T => (Transform)components[0];
		public string tag { get => m_Tag; set => m_Tag = value; }
		public int layer { get; set; }

		public bool activeSelf => m_Active;
		public bool activeInHierarchy => ActiveChain(true);
		// All activeSelf up to the root; with checkAsset, a prefab asset's tree counts as inactive.
		internal bool ActiveChain(bool checkAsset) {
			for (GameObject g = this; ;) {
				if (!g.m_Active) { return false; }
				Transform p = g.T.m_Parent;
				if (p == null) { return !checkAsset || !g.m_IsAssetRoot; }
				g = p.m_GameObject;
			}
		}
		internal bool IsAsset { get { Transform t = T; while (t.m_Parent != null) { t = t.m_Parent; } return t.m_GameObject.m_IsAssetRoot; } }

		public void SetActive(bool value) {
			Engine.Check(this);
			if (m_Active == value) { return; }
			bool was = activeInHierarchy;
			m_Active = value;
			bool now = activeInHierarchy;
			if (!was && now) { Engine.ActivateTree(this); } else if (was && !now) { Engine.DeactivateTree(this); }
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type componentType) { Engine.Check(this); return Engine.AddComponent(this, componentType, null); }

		public T GetComponent<T>() {
			foreach (var c in components) { if (c is T t) { return t; } }
			return default;
		}
		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }

		public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)InChildren(typeof(T), includeInactive, true).FirstOrDefault();
		public Component GetComponentInChildren(Type type, bool includeInactive = false) => InChildren(type, includeInactive, true).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => InChildren(typeof(T), includeInactive, false).Cast<T>().ToArray();
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => InChildren(type, includeInactive, false).ToArray();

		// Depth first from this object, which is always searched; without includeInactive only children active in the hierarchy count
		// (a prefab asset counts as active here, so its parts can be read).
		List<Component> InChildren(Type type, bool includeInactive, bool first) {
			var found = new List<Component>();
			Collect(this, type, includeInactive || ActiveChain(false), includeInactive, first, found);
			return found;
		}
		static void Collect(GameObject g, Type type, bool descend, bool includeInactive, bool first, List<Component> found) {
			foreach (var c in g.components) {
				if (type.IsInstanceOfType(c)) { found.Add(c); if (first) { return; } }
			}
			if (!descend) { return; }
			foreach (var child in g.T.m_Children) {
				if (!includeInactive && !child.m_GameObject.m_Active) { continue; }
				Collect(child.m_GameObject, type, true, includeInactive, first, found);
				if (first && found.Count > 0) { return; }
			}
		}
	}
}
