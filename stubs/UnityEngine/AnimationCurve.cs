// Stand-in for Unity's UnityEngine.AnimationCurve and Keyframe: keys sorted by time, evaluated linearly between keys and clamped at the ends.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public struct Keyframe {
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve {
		readonly List<Keyframe> list = new List<Keyframe>();

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys {
			get => list.ToArray();
			set { list.Clear(); if (value != null) { list.AddRange(value); list.Sort((a, b) => a.time.CompareTo(b.time)); } }
		}
		public int length => list.Count;
		public Keyframe this[int index] => list[index];

		public float Evaluate(float time) {
			if (list.Count == 0) { return 0f; }
			if (time <= list[0].time) { return list[0].value; }
			Keyframe last = list[list.Count - 1];
			if (time >= last.time) { return last.value; }
			int i = 1;
			while (list[i].time < time) { i++; }
			Keyframe a = list[i - 1], b = list[i];
			// Straight-line between keys, tangents ignored; Unity interpolates with each key's in
			// and out tangents, so keys with non-zero tangents evaluate differently.
			return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) {
			float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}
	}
}
