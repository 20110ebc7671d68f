// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData and PointerEventData: the data a pointer event carries.
namespace UnityEngine.EventSystems {
	public class BaseEventData {
		readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem) {
			m_EventSystem = eventSystem;
		}
	}

	public class PointerEventData : BaseEventData {
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		// Null means a screen-space overlay canvas, as in Unity.
		public Camera enterEventCamera { get; set; }
	}
}
