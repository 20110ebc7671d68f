// Stand-in for Unity's UnityEngine.Input, Touch and TouchPhase: the touch screen is fed by the host and the tests (TouchDown,
// TouchMove, TouchUp or SetTouches before a frame); after each frame Began/Moved become Stationary and Ended/Canceled go away.
// The mouse follows the first touch, as Unity's touch-to-mouse simulation does.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum TouchType { Direct, Indirect, Stylus }

	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
		public TouchType type { get; set; }
		public float pressure { get; set; }
	}

	public static class Input {
		static readonly List<Touch> current = new List<Touch>();
		static Vector2 lastPosition;

		public static bool multiTouchEnabled { get; set; } = true;
		public static bool touchSupported => true;
		public static int touchCount => multiTouchEnabled ? current.Count : System.Math.Min(1, current.Count);
		public static Touch GetTouch(int index) {
			if (index < 0 || index >= touchCount) { throw new System.ArgumentException("Index out of bounds."); }
			return current[index];
		}
		public static Touch[] touches => current.Take(touchCount).ToArray();

		public static Vector3 mousePosition => current.Count > 0 ? (Vector3)current[0].position : (Vector3)lastPosition;
		public static bool GetMouseButton(int button) => button == 0 && current.Count > 0 && current[0].phase != TouchPhase.Ended && current[0].phase != TouchPhase.Canceled;
		public static bool GetMouseButtonDown(int button) => button == 0 && current.Count > 0 && current[0].phase == TouchPhase.Began;
		public static bool GetMouseButtonUp(int button) => button == 0 && current.Count > 0 && (current[0].phase == TouchPhase.Ended || current[0].phase == TouchPhase.Canceled);

		// ---- Feed (host and tests) ----

		// The touches of the next frame, as given.
		public static void SetTouches(params Touch[] touches) {
			current.Clear();
			current.AddRange(touches);
			if (current.Count > 0) { lastPosition = current[0].position; }
		}
		public static void ClearTouches() => current.Clear();
		// A finger goes down at a screen point (pixels, origin bottom left).
		public static void TouchDown(Vector2 position, int fingerId = 0) {
			current.RemoveAll(t => t.fingerId == fingerId);
			current.Add(new Touch { fingerId = fingerId, position = position, rawPosition = position, phase = TouchPhase.Began, tapCount = 1, deltaTime = Time.Frame, pressure = 1f });
			lastPosition = position;
		}
		// The finger moves to a screen point (a touch is begun there if the finger was not down).
		public static void TouchMove(Vector2 position, int fingerId = 0) {
			int i = current.FindIndex(t => t.fingerId == fingerId);
			if (i < 0) { TouchDown(position, fingerId); return; }
			Touch t = current[i];
			t.deltaPosition = position - t.position;
			t.position = position;
			t.phase = TouchPhase.Moved;
			current[i] = t;
			lastPosition = position;
		}
		// The finger lifts where it is.
		public static void TouchUp(int fingerId = 0) {
			int i = current.FindIndex(t => t.fingerId == fingerId);
			if (i < 0) { return; }
			Touch t = current[i];
			t.deltaPosition = Vector2.zero;
			t.phase = TouchPhase.Ended;
			current[i] = t;
		}

		internal static void EndFrame() {
			current.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < current.Count; i++) {
				Touch t = current[i];
				if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved) { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; current[i] = t; }
			}
		}
		internal static void Reset() {
			current.Clear();
			lastPosition = Vector2.zero;
			multiTouchEnabled = true;
		}
	}
}
