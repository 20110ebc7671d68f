// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: the current event system and its selected object.
namespace UnityEngine.EventSystems {
	public class EventSystem : UIBehaviour {
		static EventSystem s_Current;
		GameObject m_CurrentSelected;

		// A scene always has one in Unity; here the first access makes one if none is enabled.
		public static EventSystem current {
			get {
				if (s_Current == null) {
					var created = new GameObject("EventSystem").AddComponent<EventSystem>();
					if (s_Current == null) s_Current = created;
				}
				return s_Current;
			}
		}

		public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }

		protected override void OnEnable() {
			base.OnEnable();
			if (s_Current == null) s_Current = this;
		}

		protected override void OnDisable() {
			if (s_Current == this) s_Current = null;
			base.OnDisable();
		}
	}
}
