// Stand-in for Unity's coroutine types: Coroutine, YieldInstruction, CustomYieldInstruction and the Wait* instructions.
// Engine runs them: null waits a frame, WaitForSeconds game time, WaitForEndOfFrame until after LateUpdate, a Coroutine until it ends,
// and any IEnumerator (CustomYieldInstruction included) runs nested until its MoveNext returns false; a nested routine or
// Coroutine that is already over still costs the caller a frame, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal readonly List<IEnumerator> stack = new List<IEnumerator>();
		// For each nested enumerator above the root: true until the coroutine has waited since it was entered.
		internal readonly List<bool> unwaited = new List<bool>();
		internal Engine.Wait wait;
		internal int waitFrame, waitPhase;
		internal double until;
		internal Coroutine waitingOn;
		internal List<Coroutine> waiters;
		internal bool done;
		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction {
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting => !m_Predicate();
	}
	public sealed class WaitWhile : CustomYieldInstruction {
		readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting => m_Predicate();
	}
	// Counts unscaled time from its first check, as Unity's does.
	public class WaitForSecondsRealtime : CustomYieldInstruction {
		double m_Until = -1;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting {
			get {
				if (m_Until < 0) { m_Until = Time.s_UnscaledTime + waitTime; }
				if (Time.s_UnscaledTime + 1e-9 >= m_Until) { m_Until = -1; return false; }
				return true;
			}
		}
		public override void Reset() { m_Until = -1; }
	}
}
