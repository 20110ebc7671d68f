// Stand-in for Unity's UnityEngine.Events.UnityEvent and UnityEvent<T0>: runtime listeners, called in the order added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
	[Serializable]
	public abstract class UnityEventBase {
		// Runtime listeners are not serialized in Unity, so a copied event starts with none.
		[NonSerialized] List<Delegate> calls;

		protected void AddCall(Delegate call) {
			if (call == null) return;
			(calls ??= new List<Delegate>()).Add(call);
		}

		protected void RemoveCall(Delegate call) {
			calls?.RemoveAll(c => c.Equals(call));
		}

		public void RemoveAllListeners() {
			calls?.Clear();
		}

		// Listeners added or removed while the event runs take effect from the next Invoke, as in Unity.
		protected Delegate[] Snapshot() {
			return calls == null ? Array.Empty<Delegate>() : calls.ToArray();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase {
		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }
		public void Invoke() {
			foreach (var call in Snapshot()) ((UnityAction)call)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase {
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
		public void Invoke(T0 arg0) {
			foreach (var call in Snapshot()) ((UnityAction<T0>)call)(arg0);
		}
	}
}
