// Stand-in for Unity's UnityEngine.EventSystems handler interfaces that the game implements.
namespace UnityEngine.EventSystems {
	public interface IEventSystemHandler { }

	public interface IPointerDownHandler : IEventSystemHandler {
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler {
		void OnPointerUp(PointerEventData eventData);
	}
}
