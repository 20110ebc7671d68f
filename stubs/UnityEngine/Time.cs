// Stand-in for Unity's UnityEngine.Time: simulated time that Engine advances by a fixed 1/60 s per frame.
namespace UnityEngine {
	public static class Time {
		internal const float Frame = 1f / 60f;
		internal static double s_Time, s_UnscaledTime;
		static int s_FrameCount;

		public static float time => (float)s_Time;
		public static float deltaTime => Frame;
		public static float smoothDeltaTime => Frame;
		public static int frameCount => s_FrameCount;

		internal static void BeginFrame() {
			s_FrameCount++;
			s_Time += Frame;
			s_UnscaledTime += Frame;
		}
		internal static void Reset() {
			s_Time = s_UnscaledTime = 0;
			s_FrameCount = 0;
		}
	}
}
