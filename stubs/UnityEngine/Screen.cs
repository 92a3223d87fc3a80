// Stand-in for the Unity engine's Screen and SystemInfo: the device's display size and what it reports of itself.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width = 1920;
		public static int height = 1080;

		public static void SetResolution(int w, int h, bool full)
		{
			width = w;
			height = h;
		}
	}

	public static class SystemInfo
	{
		internal static string mGraphicsDeviceName = "";

		public static string graphicsDeviceName { get { return mGraphicsDeviceName; } }

		internal static bool mSupportsComputeShaders = true;

		// The devices the game accepts support compute shaders; StandIn.ComputeShadersSupported says otherwise.
		public static bool supportsComputeShaders { get { return mSupportsComputeShaders; } }
	}
}
