// Stand-in for Prime31's TouchKit: long-press and pan recognizers fed from UnityEngine.Input's touches.
// A TouchKit object made on first use reads the touches each frame and feeds the recognizers added to it. As in the library,
// its types are global; the Prime31 namespace holds nothing used.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31 {
	// Keeps the Prime31 namespace, which the game imports (LevelSelectScreen.cs) without using a type from it.
	internal static class TouchKitNamespace { }
}

public class TouchKit : MonoBehaviour {
	static TouchKit current;
	readonly List<TKAbstractGestureRecognizer> recognizers = new List<TKAbstractGestureRecognizer>();

	public static TouchKit instance {
		get {
			if (current == null) {
				GameObject holder = new GameObject("TouchKit");
				DontDestroyOnLoad(holder);
				current = holder.AddComponent<TouchKit>();
			}
			return current;
		}
	}

	public static void addGestureRecognizer(TKAbstractGestureRecognizer recognizer) {
		if (!instance.recognizers.Contains(recognizer)) instance.recognizers.Add(recognizer);
	}

	public static void removeGestureRecognizer(TKAbstractGestureRecognizer recognizer) {
		if (current != null) current.recognizers.Remove(recognizer);
	}

	void Update() {
		var touches = new List<Touch>();
		for (int i = 0; i < Input.touchCount; i++) touches.Add(Input.GetTouch(i));
		foreach (var recognizer in recognizers.ToArray()) recognizer.Feed(touches);
	}
}

// Each recognizer follows one finger, from the touch that begins it to its end (Ended, Canceled, or gone from Input).
public abstract class TKAbstractGestureRecognizer {
	int fingerId = -1;
	Touch last;

	internal void Feed(List<Touch> touches) {
		if (fingerId < 0) {
			foreach (Touch t in touches) {
				if (t.phase == TouchPhase.Began) {
					Begin(t);
					return;
				}
			}
			return;
		}
		foreach (Touch t in touches) {
			if (t.fingerId != fingerId) continue;
			if (t.phase == TouchPhase.Began) {
				TouchEnded(last);
				Begin(t);
			}
			else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
				fingerId = -1;
				TouchEnded(t);
			}
			else {
				last = t;
				TouchMoved(t);
			}
			return;
		}
		fingerId = -1;
		TouchEnded(last);
	}

	void Begin(Touch t) {
		fingerId = t.fingerId;
		last = t;
		TouchBegan(t);
	}

	protected abstract void TouchBegan(Touch touch);
	// Called each frame the finger stays down (Moved or Stationary).
	protected abstract void TouchMoved(Touch touch);
	protected abstract void TouchEnded(Touch touch);
}

// Recognised once the finger has stayed down minimumPressDuration seconds within allowableMovement screen pixels (at
// touch-down when the duration is 0); completes when that finger lifts or moves farther.
public class TKLongPressRecognizer : TKAbstractGestureRecognizer {
	public event Action<TKLongPressRecognizer> gestureRecognizedEvent;
	public event Action<TKLongPressRecognizer> gestureCompleteEvent;
	public float minimumPressDuration;
	public float allowableMovement;
	public Vector2 startPoint;
	float startTime;
	bool recognized, failed;

	public TKLongPressRecognizer(float minimumPressDuration = 0.5f, float allowableMovement = 10f) {
		this.minimumPressDuration = minimumPressDuration;
		this.allowableMovement = allowableMovement;
	}

	protected override void TouchBegan(Touch touch) {
		startPoint = touch.position;
		startTime = Time.time;
		recognized = failed = false;
		Check();
	}

	// As in the library, a recognised press that moves too far completes there, then fails.
	protected override void TouchMoved(Touch touch) {
		if (failed) return;
		if (Vector2.Distance(touch.position, startPoint) > allowableMovement) {
			if (recognized) gestureCompleteEvent?.Invoke(this);
			recognized = false;
			failed = true;
		}
		else if (!recognized) Check();
	}

	protected override void TouchEnded(Touch touch) {
		if (recognized) gestureCompleteEvent?.Invoke(this);
		recognized = false;
	}

	void Check() {
		if (Time.time - startTime < minimumPressDuration) return;
		recognized = true;
		gestureRecognizedEvent?.Invoke(this);
	}
}

// Recognised at each move of the finger: endPoint is the finger's screen point. Completes when a finger that panned lifts.
public class TKPanRecognizer : TKAbstractGestureRecognizer {
	public event Action<TKPanRecognizer> gestureRecognizedEvent;
	public event Action<TKPanRecognizer> gestureCompleteEvent;
	public Vector2 endPoint;
	bool panning;

	protected override void TouchBegan(Touch touch) {
		endPoint = touch.position;
		panning = false;
	}

	protected override void TouchMoved(Touch touch) {
		if (touch.position == endPoint) return;
		panning = true;
		endPoint = touch.position;
		gestureRecognizedEvent?.Invoke(this);
	}

	protected override void TouchEnded(Touch touch) {
		// A finger that moved on the frame it lifted makes that last move first.
		TouchMoved(touch);
		if (panning) gestureCompleteEvent?.Invoke(this);
		panning = false;
	}
}
