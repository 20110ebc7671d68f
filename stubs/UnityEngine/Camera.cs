// Stand-in for Unity's UnityEngine.Camera: orthographic screen/world mapping, the camera's position at the viewport's centre and 2 * orthographicSize world units high (no rotation).
namespace UnityEngine {
	public class Camera : Behaviour {
		public float orthographicSize = 5f;
		public Rect rect = new Rect(0, 0, 1, 1);

		public static Camera main {
			get {
				foreach (var cam in FindObjectsOfType<Camera>()) {
					if (cam.enabled && cam.gameObject.activeInHierarchy) { return cam; }
				}
				return null;
			}
		}

		public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
		float? m_Aspect;
		// The viewport's width over its height, unless it is set, as in Unity.
		public float aspect {
			get => m_Aspect ?? (pixelRect.height > 0f ? pixelRect.width / pixelRect.height : 1f);
			set => m_Aspect = value;
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) {
			Rect px = pixelRect; Vector3 c = transform.position;
			float u = px.width > 0f ? (position.x - px.x) / px.width : 0.5f, v = px.height > 0f ? (position.y - px.y) / px.height : 0.5f;
			return new Vector3(c.x + (u - 0.5f) * 2f * orthographicSize * aspect, c.y + (v - 0.5f) * 2f * orthographicSize, c.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Rect px = pixelRect; Vector3 c = transform.position;
			float u = (position.x - c.x) / (2f * orthographicSize * aspect) + 0.5f, v = (position.y - c.y) / (2f * orthographicSize) + 0.5f;
			return new Vector3(px.x + u * px.width, px.y + v * px.height, position.z - c.z);
		}
	}
}
