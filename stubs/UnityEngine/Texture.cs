// Stand-in for the Unity engine's textures and Graphics: textures keep the data set on them; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat { ARGB32 = 5, RGBA32 = 4 }

	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public class Texture : Object
	{
		public int width;
		public int height;
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
	}

	public class Texture2D : Texture
	{
		internal readonly Color[] mPixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			mPixels = new Color[width * height];
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		public void SetPixel(int x, int y, Color color) { mPixels[y * width + x] = color; }

		public void Apply() { }
	}

	public static class Graphics
	{
		public static void DrawTexture(Rect screenRect, Texture texture) { }

		public static void Blit(Texture source, RenderTexture dest, Material mat) { }

		internal static readonly List<KeyValuePair<Mesh, Material>> mDrawnMeshes = new List<KeyValuePair<Mesh, Material>>();

		// Nothing is drawn; the request is kept for the frame, as a renderer would queue it.
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer)
		{
			mDrawnMeshes.Add(new KeyValuePair<Mesh, Material>(mesh, material));
		}
	}
}
