// Stand-in for UnityEditor: the game reaches it only inside #if UNITY_EDITOR (UILetterboxHelper), which this build leaves out.
using UnityEngine;

namespace UnityEditor {
	public static class Handles {
		public static Vector2 GetMainGameViewSize() {
			return new Vector2(Screen.width, Screen.height);
		}
	}
}
