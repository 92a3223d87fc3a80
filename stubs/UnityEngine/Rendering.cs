// Stand-in for the Unity engine's renderers and materials: materials keep named properties; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private readonly Dictionary<string, object> mProperties = new Dictionary<string, object>();

		public Material(Material source)
		{
			name = source.name;
			foreach (KeyValuePair<string, object> p in source.mProperties) mProperties[p.Key] = p.Value;
		}

		public Material(Shader shader) { this.shader = shader; }

		public Material() { }

		public Shader shader;

		private T Get<T>(string property)
		{
			object v;
			return mProperties.TryGetValue(property, out v) && v is T t ? t : default(T);
		}

		public bool HasProperty(string property) { return mProperties.ContainsKey(property); }

		public float GetFloat(string property) { return Get<float>(property); }

		public void SetFloat(string property, float value) { mProperties[property] = value; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		private Material mSharedMaterial;
		private Material mMaterial;

		public Material sharedMaterial
		{
			get { return mSharedMaterial; }
			set { mSharedMaterial = value; mMaterial = null; }
		}

		// A per-renderer copy of the shared material, made on first use.
		public Material material
		{
			get
			{
				if (mMaterial == null && mSharedMaterial != null) mMaterial = new Material(mSharedMaterial);
				return mMaterial;
			}
			set { mMaterial = value; mSharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Shader : Object { }

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}
	}
}
