// Stand-in for Unity's UnityEngine.Input, Touch and TouchPhase: the touch screen is fed by the host and the tests (TouchDown,
// TouchMove or TouchUp before a frame); after each frame Began/Moved become Stationary and Ended/Canceled go away.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input {
		static readonly List<Touch> current = new List<Touch>();

		public static bool multiTouchEnabled { get; set; } = true;
		public static int touchCount => multiTouchEnabled ? current.Count : System.Math.Min(1, current.Count);
		public static Touch GetTouch(int index) {
			if (index < 0 || index >= touchCount) { throw new System.ArgumentException("Index out of bounds."); }
			return current[index];
		}
		public static Touch[] touches => current.Take(touchCount).ToArray();


		// ---- Feed (host and tests) ----

		// A finger goes down at a screen point (pixels, origin bottom left).
		public static void TouchDown(Vector2 position, int fingerId = 0) {
			current.RemoveAll(t => t.fingerId == fingerId);
			current.Add(new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Began });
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
			multiTouchEnabled = true;
		}
	}
}
