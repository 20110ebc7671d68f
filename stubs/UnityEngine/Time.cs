// Stand-in for Unity's UnityEngine.Time: simulated time that Engine advances by a fixed 1/60 s per frame (scaled by timeScale).
namespace UnityEngine {
	public static class Time {
		internal const float Frame = 1f / 60f;
		internal static double s_Time, s_UnscaledTime;
		static float s_TimeScale = 1f, s_DeltaTime = Frame, s_UnscaledDeltaTime = Frame;
		static int s_FrameCount;

		public static float time => (float)s_Time;
		public static float deltaTime => s_DeltaTime;
		public static float smoothDeltaTime => s_DeltaTime;
		public static float unscaledDeltaTime => s_UnscaledDeltaTime;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount => s_FrameCount;
		public static float timeScale {
			get => s_TimeScale;
			set => s_TimeScale = value < 0f ? 0f : value;
		}

		internal static void BeginFrame() {
			s_FrameCount++;
			s_UnscaledDeltaTime = Frame;
			s_DeltaTime = Frame * s_TimeScale;
			s_Time += s_DeltaTime;
			s_UnscaledTime += Frame;
		}
		internal static void Reset() {
			s_Time = s_UnscaledTime = 0;
			s_TimeScale = 1f;
			s_DeltaTime = s_UnscaledDeltaTime = Frame;
			s_FrameCount = 0;
			fixedDeltaTime = 0.02f;
		}
	}
}
