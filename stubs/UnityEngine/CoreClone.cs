// Stand-in for Unity's Object.Instantiate: copies a GameObject tree with its components' serialized fields (Unity's rule: public or
// [SerializeField], not [NonSerialized] or readonly); references into the copied tree point into the copy, others stay.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	internal static class Cloner {
		internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation) {
			if (original == null) { throw new ArgumentException("The Object you want to instantiate is null."); }
			GameObject src = original as GameObject ?? (original as Component)?.m_GameObject;
			if (src == null) {
				Object copy = original.CloneRaw();
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject so) { so.m_EnableCalled = false; Engine.EnableScriptable(so); }
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(src, map);
			root.name = src.name + "(Clone)";
			root.m_Active = false;
			foreach (var kv in map) {
				if (kv.Key is Component sc && !(sc is Transform)) { CopyFields(sc, (Component)kv.Value, map); }
			}
			Transform rt = root.T, st = src.T;
			if (parent != null) {
				Engine.Reparent(rt, parent, false);
				if (worldStays) { rt.position = st.position; rt.rotation = st.rotation; rt.m_LocalScale = Transform.Divide(st.lossyScale, parent.lossyScale); }
			} else {
				rt.m_LocalPosition = st.position;
				rt.m_LocalRotation = st.rotation;
				rt.m_LocalScale = st.lossyScale;
			}
			if (position.HasValue) { rt.position = position.Value; }
			if (rotation.HasValue) { rt.rotation = rotation.Value; }
			root.m_Active = src.m_Active;
			if (root.activeInHierarchy) { Engine.ActivateTree(root); }
			return original is GameObject ? root : map[original];
		}

		// New objects and blank components for the tree; children are attached directly, so no message is sent yet.
		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map) {
			var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
			go.m_Active = src.m_Active;
			if (src.T is RectTransform) { Engine.MakeRect(go); }
			go.T.CopyLocal(src.T);
			map[src] = go;
			map[src.T] = go.T;
			foreach (var c in src.components) {
				if (c is Transform) { continue; }
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_GameObject = go;
				if (c is Behaviour b) { ((Behaviour)copy).m_Enabled = b.m_Enabled; }
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (var ch in src.T.m_Children) {
				GameObject cg = CopyTree(ch.m_GameObject, map);
				Engine.RemoveRef(Engine.RootList, cg);
				cg.T.m_Parent = go.T;
				go.T.m_Children.Add(cg.T);
			}
			return go;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map) {
			foreach (var f in SceneFill.SerializedFields(src.GetType())) {
				if (TryClone(f.GetValue(src), map, 0, out object v)) { f.SetValue(dst, v); }
			}
			Engine.Register(dst);
		}

		// The copy of a serialized value; false when Unity would not serialize it (the copy keeps its constructor value).
		static bool TryClone(object v, Dictionary<Object, Object> map, int depth, out object result) {
			result = v;
			if (v == null) { return true; }
			Type t = v.GetType();
			// Decimal fields are copied into the clone here, though Unity's serializer does not
			// support decimal, so a Unity clone keeps its constructor value.
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) { return true; }
			if (v is Object o) { result = map.TryGetValue(o, out var m) ? m : o; return true; }
			if (v is AnimationCurve curve) { result = new AnimationCurve(curve.keys); return true; }
			if (depth > 10 || v is Delegate) { return false; }
			if (v is Array a) {
				if (a.Rank != 1) { return false; }
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { if (TryClone(a.GetValue(i), map, depth + 1, out object e)) { na.SetValue(e, i); } }
				result = na;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var x in (IList)v) { nl.Add(TryClone(x, map, depth + 1, out object e) ? e : null); }
				result = nl;
				return true;
			}
			// Every struct is copied here, whole when it holds no references and otherwise field
			// by field including private fields, while Unity carries over only structs marked
			// [Serializable] (or its own value types) and only their serialized fields.
			if (t.IsValueType) {
				if (!HasReferences(t)) { return true; }
				object box = RuntimeHelpers.GetUninitializedObject(t);
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					object fv = f.GetValue(v);
					f.SetValue(box, TryClone(fv, map, depth + 1, out object c) ? c : fv);
				}
				result = box;
				return true;
			}
			if (SceneFill.IsPlainSerializable(t)) {
				object n = SceneFill.CreatePlain(t);
				foreach (var f in SceneFill.SerializedFields(t)) {
					if (TryClone(f.GetValue(v), map, depth + 1, out object c)) { f.SetValue(n, c); }
				}
				result = n;
				return true;
			}
			return false;
		}

		static readonly Dictionary<Type, bool> hasRefs = new Dictionary<Type, bool>();
		static bool HasReferences(Type t) {
			lock (hasRefs) {
				if (hasRefs.TryGetValue(t, out bool r)) { return r; }
				hasRefs[t] = false;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					Type ft = f.FieldType;
					if (!ft.IsValueType || (!ft.IsPrimitive && !ft.IsEnum && HasReferences(ft))) { r = true; break; }
				}
				hasRefs[t] = r;
				return r;
			}
		}
	}
}
