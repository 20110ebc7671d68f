// Stand-in for Unity's UnityEngine.ScriptableObject: a data asset; CreateInstance makes one and calls its Awake and OnEnable.
using System;

namespace UnityEngine {
	public class ScriptableObject : Object {
		internal bool m_EnableCalled;

		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type) {
			var so = CreateRaw(type);
			Engine.EnableScriptable(so);
			return so;
		}
		internal static ScriptableObject CreateRaw(Type type) {
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) {
				Debug.LogError("ScriptableObject.CreateInstance: " + type + " is not a concrete ScriptableObject type");
				return null;
			}
			return (ScriptableObject)Activator.CreateInstance(type, true);
		}
	}
}
