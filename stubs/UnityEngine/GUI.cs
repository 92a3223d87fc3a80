// Stand-in for the Unity engine's immediate-mode GUI, GUITexture and RenderSettings: nothing is drawn.
// GUI.Button is false unless a test presses it (StandIn.PressGuiButton, by label or texture name).
namespace UnityEngine
{
	public class GUIStyle
	{
		public static GUIStyle none { get { return new GUIStyle(); } }
	}

	public static class GUI
	{
		internal static string mPressed;

		private static bool Pressed(string label)
		{
			if (mPressed == null || mPressed != label) return false;
			mPressed = null;
			return true;
		}

		public static bool Button(Rect position, string text) { return Pressed(text); }

		public static bool Button(Rect position, Texture image, GUIStyle style) { return Pressed(image != null ? image.name : ""); }

		public static void DrawTexture(Rect position, Texture image) { }
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static Color fogColor = Color.gray;
		public static Color ambientLight = Color.gray;
	}
}
