// Stand-in for the Unity engine's Time: advanced by StandIn.Frame.
namespace UnityEngine
{
	public static class Time
	{
		internal static float mTime, mUnscaledTime, mDeltaTime, mUnscaledDeltaTime, mRealtime;
		internal static int mFrameCount;
		private static float mTimeScale = 1.0f;

		public static float time { get { return mTime; } }
		public static float deltaTime { get { return mDeltaTime; } }
		public static float unscaledDeltaTime { get { return mUnscaledDeltaTime; } }
		public static float realtimeSinceStartup { get { return mRealtime; } }
		public static int frameCount { get { return mFrameCount; } }
		/// <summary>
		/// This is internal here, so game code cannot set it as it can in Unity.
		/// </summary>
		internal static float fixedDeltaTime = 0.02f;

		public static float timeScale
		{
			get { return mTimeScale; }
			set { mTimeScale = value; }
		}

		internal static void Reset()
		{
			mTime = mUnscaledTime = mDeltaTime = mUnscaledDeltaTime = mRealtime = 0.0f;
			mFrameCount = 0;
			mTimeScale = 1.0f;
			fixedDeltaTime = 0.02f;
		}
	}
}
