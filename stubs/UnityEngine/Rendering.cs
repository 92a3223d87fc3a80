// Stand-in for the Unity engine's renderers, materials, meshes and shaders: they keep what is set on them;
// nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private readonly Dictionary<string, object> mProperties = new Dictionary<string, object>();

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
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

		/// <summary>
		/// In this stub a property exists only once something has set it, unlike Unity, where
		/// HasProperty asks whether the material's shader declares the property.
		/// </summary>
		public bool HasProperty(string property) { return mProperties.ContainsKey(property); }

		public float GetFloat(string property) { return Get<float>(property); }
		public void SetFloat(string property, float value) { mProperties[property] = value; }
		public Vector4 GetVector(string property) { return Get<Vector4>(property); }
		public void SetVector(string property, Vector4 value) { mProperties[property] = value; }
		public Color GetColor(string property) { return Get<Color>(property); }
		public void SetColor(string property, Color value) { mProperties[property] = value; }
		public Texture GetTexture(string property) { return Get<Texture>(property); }
		public void SetTexture(string property, Texture value) { mProperties[property] = value; }
		public void SetBuffer(string property, ComputeBuffer value) { mProperties[property] = value; }
		internal ComputeBuffer GetBuffer(string property) { return Get<ComputeBuffer>(property); }

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		/// <summary>
		/// This always returns true and sets nothing up, unlike Unity, where SetPass readies the
		/// shader pass for drawing and returns false when that pass should not be rendered.
		/// </summary>
		public bool SetPass(int pass) { return true; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;
		public int lightmapIndex = -1;
		public Vector4 lightmapScaleOffset = new Vector4(1, 1, 0, 0);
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

	public class Shader : Object
	{
		// As if every shader the game names is in the build.
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Vector2[] uv2 = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		internal Bounds mBounds;

		public void RecalculateBounds()
		{
			if (vertices.Length == 0) return;
			Vector3 min = vertices[0], max = vertices[0];
			foreach (Vector3 v in vertices)
			{
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
			mBounds = new Bounds { center = (min + max) * 0.5f, size = max - min };
		}

		// Face normals summed per vertex.
		public void RecalculateNormals()
		{
			var sums = new Vector3[vertices.Length];
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				Vector3 n = Vector3.Cross(vertices[triangles[i + 1]] - vertices[triangles[i]], vertices[triangles[i + 2]] - vertices[triangles[i]]);
				for (int k = 0; k < 3; ++k) sums[triangles[i + k]] += n;
			}
			normals = System.Array.ConvertAll(sums, n => n.normalized);
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class GUIText : Behaviour
	{
		public string text = "";
		public Material material = new Material();
	}

	public class RenderTexture : Texture
	{
		/// <summary>
		/// The depth argument is ignored in this stub, whereas Unity keeps it as the texture's
		/// depth buffer bits.
		/// </summary>
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class ComputeBuffer
	{
		internal readonly int mCount, mStride;
		internal System.Array mData;
		internal bool mReleased;

		public ComputeBuffer(int count, int stride)
		{
			mCount = count;
			mStride = stride;
		}

		public void SetData(System.Array data) { mData = data; }

		public void Release() { mReleased = true; }
	}

	// Kernels are found by name; float values set are kept and dispatches counted; dispatching runs nothing here.
	public class ComputeShader : Object
	{
		private readonly List<string> mKernels;
		internal readonly Dictionary<string, float> mFloats = new Dictionary<string, float>();
		internal int mDispatches;

		public ComputeShader(params string[] kernels) { mKernels = new List<string>(kernels); }

		public int FindKernel(string name) { return mKernels.IndexOf(name); }
		/// <summary>
		/// The value is dropped here, unlike Unity, which passes it to the compute shader; only
		/// SetFloat values are kept.
		/// </summary>
		public void SetInt(string name, int value) { }
		public void SetFloat(string name, float value) { mFloats[name] = value; }
		/// <summary>
		/// The buffer is not bound to the kernel in this stub, unlike Unity.
		/// </summary>
		public void SetBuffer(int kernelIndex, string name, ComputeBuffer buffer) { }
		public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ) { ++mDispatches; }
	}
}

namespace UnityEngine.Rendering
{
	// Stand-in for the UnityEngine.Rendering namespace, which OceanBehaviourScript names; no member is called.
	public enum ShadowCastingMode { Off = 0, On = 1 }
}
