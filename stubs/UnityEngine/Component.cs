// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour: parts of a GameObject, their enabled flag and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject m_GameObject;
		// Life cycle, driven by Engine: Awake done, OnEnable in effect, Start done or queued, serialized fields still to fill.
		internal bool m_Awoken, m_EnableCalled, m_Started, m_StartQueued, m_PendingFill;

		public GameObject gameObject { get { Engine.Check(this); return m_GameObject; } }
		public Transform transform => gameObject.transform;
		public override string name {
			get => m_GameObject != null ? m_GameObject.name : base.name;
			set { if (m_GameObject != null) { m_GameObject.name = value; } else { base.name = value; } }
		}
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
		public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
		public Component GetComponentInChildren(Type type, bool includeInactive = false) => gameObject.GetComponentInChildren(type, includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => gameObject.GetComponentsInChildren(type, includeInactive);
	}

	public class Behaviour : Component {
		internal bool m_Enabled = true;
		public bool enabled { get => m_Enabled; set => Engine.SetEnabled(this, value); }
		// True from OnEnable to OnDisable, as in Unity.
		public bool isActiveAndEnabled => m_EnableCalled && !m_Destroyed;
	}

	public class MonoBehaviour : Behaviour {
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

		// Runs the routine at once up to its first yield; it then resumes as the player loop does.
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public void StopCoroutine(IEnumerator routine) {
			if (routine == null) { return; }
			foreach (var co in m_Coroutines.ToArray()) { if (co.root == routine) { Engine.StopCoroutine(co); } }
		}
		public void StopCoroutine(Coroutine routine) {
			if (routine != null && routine.owner == this) { Engine.StopCoroutine(routine); }
		}
		public void StopAllCoroutines() {
			foreach (var co in m_Coroutines.ToArray()) { Engine.StopCoroutine(co); }
		}
	}
}
