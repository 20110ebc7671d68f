// Stand-in for Unity's player loop and scene bookkeeping, stepped by the host and the tests: each frame advances Time by 1/60 s,
// runs Start, Update, coroutines, LateUpdate, end-of-frame coroutines and pending destroys; also object life cycle
// (Awake/OnEnable/OnDisable/OnDestroy in Unity's order), AddComponent with scene-field filling, and Reset between tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine {
	public static class Engine {
		// Exceptions thrown by messages and coroutines (logged and swallowed, as Unity does); tests assert it stays empty.
		public static readonly List<Exception> Exceptions = new List<Exception>();
		// Where Debug writes; null silences it.
		public static TextWriter LogOutput { get; set; } = Console.Out;

		internal enum Wait { None, NextFrame, Seconds, EndOfFrame, Coroutine }
		const int PhaseStart = 1, PhaseUpdate = 2, PhaseCoroutines = 3, PhaseLate = 4, PhaseEndOfFrame = 5, PhaseIdle = 6;
		static int phase = PhaseIdle;

		static readonly List<GameObject> roots = new List<GameObject>(), assets = new List<GameObject>();
		static readonly List<Component> updaters = new List<Component>(), lateUpdaters = new List<Component>(), pendingStart = new List<Component>();
		static readonly List<(Object obj, double time)> destroyQueue = new List<(Object, double)>();
		static readonly HashSet<Object> destroying = new HashSet<Object>(ReferenceEqualityComparer.Instance);
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Action> deferred = new List<Action>();
		static int batchDepth;
		static List<(Component c, JObject inline)> batch = new List<(Component, JObject)>();

		// ---- Host and test API ----

		public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) { Frame(); } }

		// The player quits: every active behaviour gets OnApplicationQuit, as Unity sends it before the app ends.
		public static void Quit() {
			foreach (var c in FindObjects(typeof(MonoBehaviour), false, false)) { Send(c, FindMessage(c.GetType(), "OnApplicationQuit")); }
		}

		// Steps until that much game time has passed.
		public static void RunSeconds(float seconds) {
			double done = 0;
			while (done + 1e-9 < seconds) {
				Frame();
				done += Time.deltaTime;
			}
		}

		// Steps until the condition holds; false if maxSeconds of unscaled time pass first.
		public static bool RunUntil(Func<bool> condition, float maxSeconds = 60f) {
			double end = Time.s_UnscaledTime + maxSeconds;
			while (!condition()) {
				if (Time.s_UnscaledTime + 1e-9 >= end) { return false; }
				Frame();
			}
			return true;
		}

		// Builds objects as a scene load does: components added inside get their fields filled once all exist, then Awake and OnEnable.
		public static void LoadScene(Action build) {
			BeginBatch();
			try { build(); } finally { EndBatch(); }
		}

		// Runs an action at the start of the next frame, on the loop's thread (safe to call from any thread).
		public static void Defer(Action action) { lock (deferred) { deferred.Add(action); } }

		// Destroys every object (with OnDisable/OnDestroy) and resets time, input, caches and the lists above.
		public static void Reset() {
			phase = PhaseIdle;
			for (int pass = 0; pass < 10 && roots.Count > 0; pass++) {
				foreach (var r in roots.ToArray()) { DestroyNow(r); }
			}
			foreach (var a in assets.ToArray()) { MarkDestroyed(a); }
			roots.Clear(); assets.Clear(); updaters.Clear(); lateUpdaters.Clear(); pendingStart.Clear();
			destroyQueue.Clear(); destroying.Clear(); coroutines.Clear();
			lock (deferred) { deferred.Clear(); }
			batch.Clear(); batchDepth = 0;
			DetachStaticHandlers();
			SceneFill.Reset(); Resources.Reset(); PlayerPrefs.Reset(); RemoteSettings.Reset(); Input.Reset(); Screen.Reset(); Time.Reset();
			lock (Exceptions) { Exceptions.Clear(); }
		}

		// Static events of this assembly forget handlers of the objects just destroyed, as a new process would not have them.
		static FieldInfo[] staticDelegates;
		static void DetachStaticHandlers() {
			staticDelegates ??= typeof(Engine).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
				.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsLiteral && !f.IsInitOnly).ToArray();
			foreach (var f in staticDelegates) {
				if (!(f.GetValue(null) is Delegate d)) { continue; }
				Delegate kept = null;
				foreach (var h in d.GetInvocationList()) { if (!(h.Target is Object)) { kept = Delegate.Combine(kept, h); } }
				if (!ReferenceEquals(kept, d)) { f.SetValue(null, kept); }
			}
		}

		// ---- The frame ----

		static void Frame() {
			Time.BeginFrame();
			phase = PhaseStart;
			RunDeferred();
			RunStarts();
			phase = PhaseUpdate;
			// Updates run in the order components were registered; script execution order and
			// [DefaultExecutionOrder], which Unity honours, have no effect here, and the same
			// holds for LateUpdate below.
			foreach (var c in updaters.ToArray()) {
				if (c.m_Started && c.m_EnableCalled && !c.m_Destroyed) { Send(c, Msgs(c).Update); }
			}
			phase = PhaseCoroutines;
			RunCoroutines(false);
			phase = PhaseLate;
			foreach (var c in lateUpdaters.ToArray()) {
				if (c.m_Started && c.m_EnableCalled && !c.m_Destroyed) { Send(c, Msgs(c).LateUpdate); }
			}
			ProcessDestroys();
			phase = PhaseEndOfFrame;
			RunCoroutines(true);
			ProcessDestroys();
			Input.EndFrame();
			phase = PhaseIdle;
			updaters.RemoveAll(c => c.m_Destroyed);
			lateUpdaters.RemoveAll(c => c.m_Destroyed);
			coroutines.RemoveAll(co => co.done);
		}

		static void RunDeferred() {
			Action[] list;
			lock (deferred) { list = deferred.ToArray(); deferred.Clear(); }
			foreach (var a in list) { try { a(); } catch (Exception e) { Report(e); } }
		}

		static void RunStarts() {
			while (pendingStart.Count > 0) {
				var list = pendingStart.ToArray();
				pendingStart.Clear();
				foreach (var c in list) {
					c.m_StartQueued = false;
					if (c.m_Destroyed || c.m_Started || !c.m_EnableCalled) { continue; }
					c.m_Started = true;
					if (Send(c, Msgs(c).Start) is IEnumerator e && c is MonoBehaviour mb && !mb.m_Destroyed) { StartCoroutine(mb, e); }
				}
			}
		}

		// ---- Messages ----

		internal sealed class Messages { internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy; }
		/// <summary>
		/// Only these seven messages, plus OnApplicationQuit from Quit, are ever sent by this loop;
		/// FixedUpdate, OnGUI, OnApplicationPause, OnApplicationFocus and the physics and collision
		/// callbacks that Unity sends are never called here.
		/// </summary>
		static readonly Dictionary<Type, Messages> messages = new Dictionary<Type, Messages>();

		internal static Messages Msgs(Object o) {
			Type t = o.GetType();
			lock (messages) {
				if (!messages.TryGetValue(t, out var m)) {
					m = new Messages {
						Awake = FindMessage(t, "Awake"), OnEnable = FindMessage(t, "OnEnable"), Start = FindMessage(t, "Start"),
						Update = FindMessage(t, "Update"), LateUpdate = FindMessage(t, "LateUpdate"),
						OnDisable = FindMessage(t, "OnDisable"), OnDestroy = FindMessage(t, "OnDestroy")
					};
					messages[t] = m;
				}
				return m;
			}
		}
		// A parameterless method of that name, of any access, on the class or a base below the engine's own classes; the most derived wins.
		static MethodInfo FindMessage(Type t, string name) {
			for (Type c = t; c != null && c != typeof(MonoBehaviour) && c != typeof(Behaviour) && c != typeof(Component)
				&& c != typeof(ScriptableObject) && c != typeof(Object); c = c.BaseType) {
				var mi = c.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (mi != null && !mi.IsAbstract && !mi.ContainsGenericParameters) { return mi; }
			}
			return null;
		}
		internal static object Send(Object target, MethodInfo mi) {
			if (mi == null) { return null; }
			try { return mi.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null); }
			catch (Exception e) { Report(e); return null; }
		}
		// Keeps and logs an exception that a message, a coroutine or a tap's handler threw; the game goes on.
		public static void Report(Exception e) {
			lock (Exceptions) { Exceptions.Add(e); }
			Debug.LogException(e);
		}
		internal static void Check(Object o) {
			if (o.m_Destroyed) { throw new MissingReferenceException("The object of type '" + o.GetType().Name + "' has been destroyed but you are still trying to access it."); }
		}

		// ---- Scene bookkeeping ----

		internal static List<GameObject> RootList => roots;
		internal static void AddRoot(GameObject go) { (go.m_IsAssetRoot ? assets : roots).Add(go); }
		static void RemoveRoot(GameObject go) { if (!RemoveRef(roots, go)) { RemoveRef(assets, go); } }
		internal static int IndexOfRef<T>(List<T> list, T item) where T : class {
			for (int i = 0; i < list.Count; i++) { if (ReferenceEquals(list[i], item)) { return i; } }
			return -1;
		}
		internal static bool RemoveRef<T>(List<T> list, T item) where T : class {
			int i = IndexOfRef(list, item);
			if (i >= 0) { list.RemoveAt(i); }
			return i >= 0;
		}
		internal static void SetRootIndex(GameObject go, int index) {
			if (!RemoveRef(roots, go)) { return; }
			roots.Insert(Math.Max(0, Math.Min(index, roots.Count)), go);
		}

		// Scene objects depth first, roots in order; without includeInactive only those active in the hierarchy.
		internal static List<GameObject> AllObjects(bool includeInactive) {
			var result = new List<GameObject>();
			foreach (var r in roots.ToArray()) { Walk(r, includeInactive, result); }
			return result;
		}
		static void Walk(GameObject g, bool includeInactive, List<GameObject> result) {
			if (!includeInactive && !g.m_Active) { return; }
			result.Add(g);
			foreach (var c in g.T.m_Children) { Walk(c.m_GameObject, includeInactive, result); }
		}
		internal static List<Object> FindObjects(Type type, bool includeInactive, bool first) {
			var found = new List<Object>();
			foreach (var g in AllObjects(includeInactive)) {
				if (type.IsInstanceOfType(g)) { found.Add(g); if (first) { break; } }
				foreach (var c in g.components) {
					if (type.IsInstanceOfType(c)) { found.Add(c); if (first) { return found; } }
				}
			}
			return found;
		}

		internal static void Reparent(Transform child, Transform p, bool worldPositionStays) {
			if (ReferenceEquals(child.m_Parent, p)) { return; }
			if (p != null && p.IsChildOf(child)) { Debug.LogError("SetParent: a transform cannot become a child of itself or of its own child"); return; }
			GameObject go = child.m_GameObject;
			bool was = go.activeInHierarchy;
			Vector3 wp = child.position, ws = child.lossyScale;
			Quaternion wr = child.rotation;
			if (child.m_Parent != null) { RemoveRef(child.m_Parent.m_Children, child); } else { RemoveRoot(go); }
			child.m_Parent = p;
			go.m_IsAssetRoot = false;
			if (p != null) { p.m_Children.Add(child); } else { roots.Add(go); }
			if (worldPositionStays) {
				child.position = wp;
				child.rotation = wr;
				child.m_LocalScale = Transform.Divide(ws, p != null ? p.lossyScale : Vector3.one);
			}
			bool now = go.activeInHierarchy;
			if (!was && now) { ActivateTree(go); } else if (was && !now) { DeactivateTree(go); }
		}

		// Swaps a plain Transform for a RectTransform in place, as adding a UI component does in Unity.
		internal static RectTransform MakeRect(GameObject go) {
			if (go.T is RectTransform r) { return r; }
			Transform old = go.T;
			var rt = new RectTransform { m_GameObject = go };
			rt.CopyLocal(old);
			rt.m_Parent = old.m_Parent;
			if (old.m_Parent != null) { var sib = old.m_Parent.m_Children; sib[IndexOfRef(sib, old)] = rt; }
			foreach (var ch in old.m_Children) { ch.m_Parent = rt; rt.m_Children.Add(ch); }
			old.m_Children.Clear();
			old.m_Parent = null;
			old.m_Destroyed = true;
			go.components[0] = rt;
			return rt;
		}

		// ---- Components and their life cycle ----

		internal static Component AddComponent(GameObject go, Type type, JObject inline) {
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.ContainsGenericParameters) {
				Debug.LogError("AddComponent: '" + type + "' is not a concrete Component type");
				return null;
			}
			if (type == typeof(Transform)) { return go.T; }
			if (type == typeof(RectTransform)) { return MakeRect(go); }
			if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null) {
				Debug.LogWarning("AddComponent: '" + type.Name + "' is already on " + go.name + " and allows no second one");
				return null;
			}
			BeginBatch();
			try {
				foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true)) {
					foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 }) {
						if (req == null || go.GetComponent(req) != null) { continue; }
						if (req == typeof(RectTransform)) { MakeRect(go); } else if (!req.IsAbstract && !req.IsInterface) { AddComponent(go, req, null); }
					}
				}
				Component c;
				try { c = (Component)Activator.CreateInstance(type, true); }
				catch (TargetInvocationException e) { Report(e.InnerException ?? e); return null; }
				c.m_GameObject = go;
				c.m_PendingFill = true;
				go.components.Add(c);
				Register(c);
				batch.Add((c, inline));
				return c;
			} finally { EndBatch(); }
		}

		internal static void Register(Component c) {
			if (c is Transform || c.m_GameObject.IsAsset) { return; }
			var m = Msgs(c);
			if (m.Update != null) { updaters.Add(c); }
			if (m.LateUpdate != null) { lateUpdaters.Add(c); }
		}

		internal static void BeginBatch() { batchDepth++; }
		// The outermost batch fills the fields of every component added in it (fills may add more), then wakes them in order.
		internal static void EndBatch() {
			if (batchDepth > 1) { batchDepth--; return; }
			try {
				for (int i = 0; i < batch.Count; i++) {
					var (c, inline) = batch[i];
					if (!c.m_Destroyed) {
						try { SceneFill.Fill(c, inline); } catch (Exception e) { Report(e); }
					}
					c.m_PendingFill = false;
				}
			} finally { batchDepth = 0; }
			var list = batch;
			batch = new List<(Component, JObject)>();
			foreach (var (c, _) in list) {
				if (!c.m_Destroyed && c.m_GameObject.activeInHierarchy) { AwakeAndEnable(c); }
			}
		}

		static void AwakeAndEnable(Component c) {
			if (c is Transform || c.m_Destroyed || c.m_PendingFill) { return; }
			var m = Msgs(c);
			if (!c.m_Awoken) {
				c.m_Awoken = true;
				Send(c, m.Awake);
				if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) { return; }
			}
			if (!c.m_EnableCalled && (!(c is Behaviour b) || b.m_Enabled)) {
				c.m_EnableCalled = true;
				Send(c, m.OnEnable);
				QueueStart(c);
			}
		}
		static void QueueStart(Component c) {
			if (!c.m_Started && !c.m_StartQueued) { c.m_StartQueued = true; pendingStart.Add(c); }
		}

		// The object has just become active in the hierarchy: Awake (once) and OnEnable, parents before children.
		internal static void ActivateTree(GameObject go) {
			foreach (var c in go.components.ToArray()) {
				if (!go.activeInHierarchy) { return; }
				AwakeAndEnable(c);
			}
			foreach (var ch in go.T.m_Children.ToArray()) {
				GameObject g = ch.m_GameObject;
				if (g.m_Active && ReferenceEquals(ch.m_Parent, go.T) && g.activeInHierarchy) { ActivateTree(g); }
			}
		}
		// The object has just become inactive in the hierarchy: OnDisable, and its coroutines stop.
		internal static void DeactivateTree(GameObject go) {
			foreach (var c in go.components.ToArray()) {
				if (c.m_EnableCalled) { c.m_EnableCalled = false; Send(c, Msgs(c).OnDisable); }
				if (c is MonoBehaviour mb) { StopAll(mb); }
			}
			foreach (var ch in go.T.m_Children.ToArray()) {
				if (ch.m_GameObject.m_Active) { DeactivateTree(ch.m_GameObject); }
			}
		}

		internal static void SetEnabled(Behaviour b, bool value) {
			if (b.m_Enabled == value) { return; }
			b.m_Enabled = value;
			if (b.m_Destroyed || b.m_PendingFill || !b.m_Awoken || b.m_GameObject == null || !b.m_GameObject.activeInHierarchy) { return; }
			if (value) {
				if (!b.m_EnableCalled) { b.m_EnableCalled = true; Send(b, Msgs(b).OnEnable); QueueStart(b); }
			} else if (b.m_EnableCalled) {
				b.m_EnableCalled = false;
				Send(b, Msgs(b).OnDisable);
			}
		}

		internal static void EnableScriptable(ScriptableObject so) {
			if (so == null) { return; }
			var m = Msgs(so);
			Send(so, m.Awake);
			so.m_EnableCalled = true;
			Send(so, m.OnEnable);
		}

		// ---- Destroy ----

		internal static void DestroyLater(Object o, float t) {
			if (Object.IsNull(o)) { return; }
			destroyQueue.Add((o, Time.s_Time + Math.Max(0f, t)));
		}
		static void ProcessDestroys() {
			for (int pass = 0; pass < 100; pass++) {
				double now = Time.s_Time + 1e-9;
				var due = destroyQueue.Where(d => d.time <= now).ToList();
				if (due.Count == 0) { return; }
				destroyQueue.RemoveAll(d => d.time <= now);
				foreach (var d in due) { DestroyNow(d.obj); }
			}
		}
		internal static void DestroyNow(Object o) {
			if (Object.IsNull(o) || !destroying.Add(o)) { return; }
			try {
				switch (o) {
					case GameObject go: DestroyObject(go); break;
					case Transform _: Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); break;
					case Component c: DestroyComponent(c); break;
					case ScriptableObject so:
						if (so.m_EnableCalled) { so.m_EnableCalled = false; Send(so, Msgs(so).OnDisable); }
						Send(so, Msgs(so).OnDestroy);
						so.m_Destroyed = true;
						break;
					default: o.m_Destroyed = true; break;
				}
			} finally { destroying.Remove(o); }
		}
		static void DestroyObject(GameObject go) {
			var all = new List<GameObject>();
			Walk(go, true, all);
			foreach (var g in all) {
				foreach (var c in g.components.ToArray()) {
					if (c.m_EnableCalled) { c.m_EnableCalled = false; Send(c, Msgs(c).OnDisable); }
					if (c is MonoBehaviour mb) { StopAll(mb); }
				}
			}
			foreach (var g in all) {
				foreach (var c in g.components.ToArray()) {
					if (c.m_Awoken && !(c is Transform)) { Send(c, Msgs(c).OnDestroy); }
				}
			}
			Transform t = go.T;
			if (t.m_Parent != null) { RemoveRef(t.m_Parent.m_Children, t); } else { RemoveRoot(go); }
			t.m_Parent = null;
			foreach (var g in all) { MarkDestroyed(g); }
		}
		static void MarkDestroyed(GameObject g) {
			g.m_Destroyed = true;
			foreach (var c in g.components) { c.m_Destroyed = true; }
			foreach (var ch in g.T.m_Children) { MarkDestroyed(ch.m_GameObject); }
		}
		static void DestroyComponent(Component c) {
			if (c.m_EnableCalled) { c.m_EnableCalled = false; Send(c, Msgs(c).OnDisable); }
			if (c is MonoBehaviour mb) { StopAll(mb); }
			if (c.m_Awoken) { Send(c, Msgs(c).OnDestroy); }
			if (c.m_GameObject != null) { RemoveRef(c.m_GameObject.components, c); }
			c.m_Destroyed = true;
		}

		// ---- Coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine) {
			if (routine == null) { Debug.LogError("StartCoroutine: the routine is null"); return null; }
			Check(mb);
			if (mb.m_GameObject == null || !mb.m_GameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = mb, root = routine };
			co.stack.Add(routine);
			coroutines.Add(co);
			mb.m_Coroutines.Add(co);
			Advance(co);
			return co;
		}
		internal static void StopCoroutine(Coroutine co) => End(co, false);
		static void StopAll(MonoBehaviour mb) {
			if (mb.m_Coroutines.Count == 0) { return; }
			foreach (var co in mb.m_Coroutines.ToArray()) { End(co, false); }
		}
		// A coroutine waiting on one that finishes goes on at once; on one that is stopped, the next frame.
		static void End(Coroutine co, bool finished) {
			if (co.done) { return; }
			co.done = true;
			co.stack.Clear();
			co.unwaited.Clear();
			co.waitingOn = null;
			co.owner.m_Coroutines.Remove(co);
			if (co.waiters == null) { return; }
			var waiters = co.waiters.ToArray();
			co.waiters = null;
			foreach (var w in waiters) {
				if (w.done || !ReferenceEquals(w.waitingOn, co)) { continue; }
				w.waitingOn = null;
				if (finished) { Advance(w); } else { SetWait(w, Wait.NextFrame); }
			}
		}
		static void SetWait(Coroutine co, Wait wait) {
			for (int i = 0; i < co.unwaited.Count; i++) { co.unwaited[i] = false; }
			co.wait = wait;
			co.waitFrame = Time.frameCount;
			co.waitPhase = phase;
		}
		// Runs the coroutine until it waits. Nested enumerators run on a stack; one that ends hands back to its caller at once if it
		// waited on the way, else the caller goes on next frame (as Unity, where yielding a nested routine always costs a frame).
		static void Advance(Coroutine co) {
			co.wait = Wait.None;
			for (int steps = 0; !co.done; steps++) {
				// A coroutine that never yields is cut off here with a reported exception after
				// 100000 steps, whereas in Unity it would freeze the player.
				if (steps > 100000) {
					Report(new InvalidOperationException("A coroutine of '" + co.owner.name + "' ran 100000 steps without waiting for a frame"));
					End(co, true);
					return;
				}
				IEnumerator top = co.stack[co.stack.Count - 1];
				bool more;
				try { more = top.MoveNext(); } catch (Exception e) { Report(e); End(co, true); return; }
				if (co.done) { return; }
				if (!more) {
					co.stack.RemoveAt(co.stack.Count - 1);
					if (co.stack.Count == 0) { End(co, true); return; }
					bool unwaited = co.unwaited[co.unwaited.Count - 1];
					co.unwaited.RemoveAt(co.unwaited.Count - 1);
					if (unwaited) { SetWait(co, Wait.NextFrame); return; }
					continue;
				}
				switch (top.Current) {
					case null: SetWait(co, Wait.NextFrame); return;
					case WaitForSeconds w: co.until = Time.s_Time + w.m_Seconds; SetWait(co, Wait.Seconds); return;
					case WaitForEndOfFrame _: SetWait(co, Wait.EndOfFrame); return;
					case Coroutine other:
						if (other.done || ReferenceEquals(other, co)) { SetWait(co, Wait.NextFrame); return; }
						co.waitingOn = other;
						(other.waiters ??= new List<Coroutine>()).Add(co);
						SetWait(co, Wait.Coroutine);
						return;
					case IEnumerator nested: co.stack.Add(nested); co.unwaited.Add(true); continue;
					// Any other yielded value, such as WaitForFixedUpdate, only waits one frame
					// here, whereas Unity resumes a WaitForFixedUpdate after the next fixed
					// update.
					default: SetWait(co, Wait.NextFrame); return;
				}
			}
		}
		static void RunCoroutines(bool endOfFrame) {
			int frame = Time.frameCount;
			foreach (var co in coroutines.ToArray()) {
				if (co.done) { continue; }
				bool resume = endOfFrame
					? co.wait == Wait.EndOfFrame && (co.waitFrame < frame || co.waitPhase < PhaseEndOfFrame)
					: co.waitFrame < frame && (co.wait == Wait.NextFrame || (co.wait == Wait.Seconds && Time.s_Time + 1e-9 >= co.until));
				if (resume) { Advance(co); }
			}
		}
	}
}
