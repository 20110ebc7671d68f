// Stand-in for Unity's UnityEngine.Object: names, instance ids, Unity's "fake null" for destroyed objects, Instantiate, Destroy and the Find functions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Object {
		static int nextId;
		int m_InstanceID = ++nextId;
		string m_Name;
		internal bool m_Destroyed;

		public Object() { }

		public virtual string name { get => m_Name ?? ""; set => m_Name = value; }
		public override string ToString() => name + " (" + GetType().FullName + ")";

		// A destroyed object compares equal to null, as in Unity.
		internal static bool IsNull(Object o) => (object)o == null || o.m_Destroyed;
		/// <summary>
		/// Only Destroy makes an object compare equal to null in this stub; in Unity, an Object
		/// with no native counterpart, such as one made with new Object(), also compares equal to
		/// null.
		/// </summary>
		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) { return an && bn; }
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object other) => other == null ? m_Destroyed : other is Object o && this == o;
		public override int GetHashCode() => m_InstanceID;

		internal Object CloneRaw() {
			var copy = (Object)MemberwiseClone();
			copy.m_InstanceID = ++nextId;
			copy.m_Destroyed = false;
			return copy;
		}

		public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false, null, null);
		public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, false, null, null);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate(original, null, false, position, rotation);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Instantiate(original, parent, false, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

		// Takes effect at the end of the frame (or t seconds of game time later), as in Unity.
		public static void Destroy(Object obj) => Engine.DestroyLater(obj, 0f);
		public static void Destroy(Object obj, float t) => Engine.DestroyLater(obj, t);
		// There is one scene and it is never unloaded.
		public static void DontDestroyOnLoad(Object target) { }

		public static T FindObjectOfType<T>() where T : Object => (T)Engine.FindObjects(typeof(T), false, true).FirstOrDefault();
		public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)Engine.FindObjects(typeof(T), includeInactive, true).FirstOrDefault();
		public static Object FindObjectOfType(Type type) => Engine.FindObjects(type, false, true).FirstOrDefault();
		public static Object FindObjectOfType(Type type, bool includeInactive) => Engine.FindObjects(type, includeInactive, true).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindObjects(typeof(T), false, false).Cast<T>().ToArray();
		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Engine.FindObjects(typeof(T), includeInactive, false).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type) => Engine.FindObjects(type, false, false).ToArray();
		public static Object[] FindObjectsOfType(Type type, bool includeInactive) => Engine.FindObjects(type, includeInactive, false).ToArray();
	}

	// Thrown when a destroyed object is used, as Unity does.
	public class MissingReferenceException : Exception {
		/// <summary>
		/// Unity's MissingReferenceException derives from SystemException and also has
		/// parameterless and inner-exception constructors; this one derives from Exception and
		/// takes only a message.
		/// </summary>
		public MissingReferenceException(string message) : base(message) { }
	}
}
