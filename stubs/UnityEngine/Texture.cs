// Stand-in for the Unity engine's textures and Graphics: textures keep the data set on them; nothing is drawn.
namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		private readonly Color[] mPixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			mPixels = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color color) { mPixels[y * width + x] = color; }

		public Color GetPixel(int x, int y) { return mPixels[y * width + x]; }

		public void Apply() { }
	}

	public static class Graphics
	{
		public static void DrawTexture(Rect screenRect, Texture texture) { }

		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}
}
