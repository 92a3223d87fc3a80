/*
 * Simulates and draws an FFT-based ocean on the GPU in Unity. OnEnable builds materials, a 256×1
 * Fresnel and sky-blend lookup texture, and compute buffers seeded on the CPU with a random
 * Phillips-spectrum field (H0) and per-wave angular speeds (Omega), then looks up the compute
 * kernels; OnDisable releases what was made. On each render OnRenderObject runs a fixed chain of
 * dispatches: the spectrum kernel turns H0 and the accumulated time into Ht, six inverse-FFT
 * passes ping-pong between the Temp and Dxyz buffers, and the displacement and normal kernels fill
 * the buffers that Update binds to the ocean material each frame. All buffers are shared fields,
 * so the dispatch order follows the data dependencies.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System;

public class OceanBehaviourScript : MonoBehaviour {

	/* Thread Group Sizes */
	private const int ifft_thread_group_size_x = 16;
	private const int ifft_thread_group_size_y = 16;
	private const int ifft_thread_group_size_z = 1;
	private const int spectrum_thread_group_size_x = 16;
	private const int spectrum_thread_group_size_y = 16;
	private const int spectrum_thread_group_size_z = 1;
	private const int displacement_thread_group_size_x = 16;
	private const int displacement_thread_group_size_y = 16;
	private const int displacement_thread_group_size_z = 1;
	private const int normals_thread_group_size_x = 16;
	private const int normals_thread_group_size_y = 16;
	private const int normals_thread_group_size_z = 1;
	/// <summary>
	/// Divides the FFT thread count into X groups: 98304 / 128 = 768 groups for each FFT pass.
	/// </summary>
	private const int COHERENCY_GRANULARITY = 128;

	/* Ocean Simulation Parameters */
	private const int kWidth = 512;
	private const int kHeight = 512;
	private const int kDataPoints = kWidth * kHeight;
	/// <summary>
	/// 512 samples at 0.25 span 128 units, which is twice the half extents, so InitializeFFTData
	/// centres its grid with x from -64 to 63.75.
	/// </summary>
	private const float kGridSpacing = 0.25f;
	private const float kHalfWidth = 64.0f;
	private const float kHalfHeight = 64.0f;
	/// <summary>
	/// Side length of the spectrum grid. The literal strides in RunFFTShader are consistent only
	/// with 512: istride falls by a factor of 8 over six passes, and 8^6 = 512 × 512.
	/// </summary>
	private int kParam_MapDim = kWidth;
	/// <summary>
	/// Sets the wave-number step in InitializeH0Omega, 2π / 2000 ≈ 0.0031416 per grid cell.
	/// </summary>
	private float kParam_PatchLength = 2000.0f;
	/// <summary>
	/// Scaled by 1e-7 in InitializeH0Omega before it reaches the Phillips spectrum.
	/// </summary>
	private float kParam_Wave_Amplitude = 0.35f;
	/// <summary>
	/// (0.8, 0.6) is already unit length; InitializeH0Omega still normalizes it.
	/// </summary>
	private float kParam_WindDirX = 0.8f;
	private float kParam_WindDirZ = 0.6f;
	/// <summary>
	/// Together with GRAV_ACCEL this gives the Phillips length scale L = 600² / 981 ≈ 367.
	/// </summary>
	private float kParam_WindSpeed = 600.0f;
	/// <summary>
	/// Multiplies the energy of waves whose wave vector points against the wind, keeping 7% of it.
	/// </summary>
	private float kParam_WindDependency = 0.07f;
	/// <summary>
	/// Number of MapDim² blocks laid back to back in Ht, Dxyz and Temp; the kernels reach the
	/// second and third block through address offsets of MapDim² and 2 × MapDim².
	/// </summary>
	private int kParam_Slices = 3;
	private float kParam_GridSpacing = 0.25f;
	private float HALF_SQRT_2 = 0.7071068f;
	private float GRAV_ACCEL = 981.0f;  	// The acceleration of gravity, cm/s^2
	private int FRESNEL_TEX_SIZE = 256;

	/* Shaders */
	public ComputeShader m_ShaderSpectrum;
	public ComputeShader m_ShaderDebugFFT;
	public ComputeShader m_ShaderFFT_01;
	public ComputeShader m_ShaderFFT_02;
	public ComputeShader m_ShaderDisplacement;
	public ComputeShader m_ShaderNormals;
	public Shader m_OceanShader;
	private Material m_OceanMaterial;

	/* Kernel IDs */
	int m_KernelSpectrum = -1;
	int m_KernelDebugFFT = -1;
	int m_KernelFFT_01 = -1;
	int m_KernelFFT_02 = -1;
	int m_KernelDisplacement = -1;
	int m_KernelNormals = -1;

	/* Meshes */
	private Mesh m_OceanMesh;
	public Mesh m_OceanMeshA;
	public Mesh m_OceanMeshB;
	public Mesh m_OceanMeshC;

	/* Public Properties */
	[Range(1, 1024)]
	private int OceanWidth = kWidth / (kWidth / 128);
	[Range(1, 1024)]
	private int OceanLength = kHeight / (kHeight / 128);
	[Range(1, 254)]
	private int WidthSegments = kWidth / (kWidth / 128);
	[Range(1, 254)]
	private int LengthSegments = kHeight / (kHeight / 128);
	[Range(0.1f, 5.0f)]
	public float SimulationSpeed = 0.8f;
	[Range(0f, 0.25f)]
	public float HeightScale = 0.04f;
	[Range(0f, 0.2f)]
	public float Choppiness = 0.1f;
	public float FoamHighPoint = -6.35f;
	public float FoamLowPoint = -23.77f;
	[Range(0f, 1f)]
	public float FoamHighPointAmount = 1.0f;
	[Range(0f, 1f)]
	public float FoamLowPointAmount = 0.0f;
	private float kParam_TexelLengthMin = 3.0f;
	private float kParam_TexelLengthMax = 3.0f;
	private float gWindDirX = 0.8f;
	private float gWindDirY = 0.6f;
	private float gPerlinSize = 1.0f;
	private float gPerlinSpeed = 0.06f;
	/// <summary>
	/// x holds the noise size each frame while y and z accumulate a scroll offset driven by the
	/// wind direction.
	/// </summary>
	Vector4 gPerlinSizeMovement = new Vector4(1.0f, 0.0f, 0.0f, 0.0f);
	Vector4 gPerlinAmplitude = new Vector4(35.0f, 42.0f, 57.0f, 0.0f);
	Vector4 gPerlinOctave = new Vector4(1.12f, 0.59f, 0.23f, 0.0f);
	Vector4 gPerlinGradient = new Vector4(1.4f, 1.6f, 2.2f, 0.0f);
	Vector4 gWaterColorLowPoint = new Vector4(0.07f, 0.15f, 0.2f, 0.0f);
	Vector4 gWaterColorHighPoint = new Vector4(0.07f, 0.15f, 0.2f, 0.0f);

	Vector4 gSkyColor = new Vector4(0.38f, 0.45f, 0.56f, 0.0f);
	private float gSkyBlending = 16.0f;
	Vector4 gSunDirShiny = new Vector4(-0.343206f, 0.0780013f, 0.936016f, 400.0f);
	Vector4 gSunColor = new Vector4(1.0f, 1.0f, 0.6f, 0.0f);
	public Color WaterColorLowPoint = new Color(0.07f, 0.15f, 0.2f, 0.0f);
	public Color WaterColorHighPoint = new Color(0.07f, 0.15f, 0.2f, 0.0f);
	public Color SkyColor = new Color(0.38f, 0.45f, 0.56f, 0.0f);

	/* Noise Textures */
	public Texture m_NoiseTexture;
	public Texture m_FoamTexture;
	private Texture2D m_FresnelTexture;
	public Texture m_EnvironmentTexture;

	/* Debug */
	public Shader m_Vec2Shader;
	public Shader m_Vec3Shader;
	/// <summary>
	/// Each debug material and quad mesh is created once per enable and destroyed on disable.
	/// </summary>
	private Material m_Vec2Material_0 = null;
	private Material m_Vec2Material_1 = null;
	private Material m_Vec2Material_2 = null;
	private Material m_Vec3Material_0 = null;
	private Material m_Vec3Material_1 = null;
	private Mesh m_QuadMesh_0 = null;
	private Mesh m_QuadMesh_1 = null;
	private Mesh m_QuadMesh_2 = null;
	private Mesh m_QuadMesh_3 = null;

	/* Compute Buffers */
	private ComputeBuffer m_BufferDebugFFT;
	private ComputeBuffer m_BufferH0;
	private ComputeBuffer m_BufferOmega;
	private ComputeBuffer m_BufferHt;
	private ComputeBuffer m_BufferDxyz;
	private ComputeBuffer m_BufferTemp;
	private ComputeBuffer m_BufferDisplacement;
	private ComputeBuffer m_BufferNormals;

	/* IFFT Data Structure */
	public struct IFFT_Data
	{
		public Vector4 position;
	}

	/* Simulation Details */
	private float m_TotalSimTime = 0;

	// Runs at each enable, as OnDisable releases what it makes.
	void OnEnable () {
		Debug.Log ("OnEnable() Called...");
		CreateMaterials ();
		CreateFresnelTexture ();
		// CreateBuffers draws fresh random numbers for H0, so each enable yields a different sea
		// state.
		CreateBuffers ();
		CreateComputeShaders ();
		CreateQuadMeshes ();  //	For Debug!
		Debug.Log ("OnEnable() Completed!");
	}

	/// <summary>
	/// Releases in the reverse kinds of work that OnEnable did; the release methods null-check
	/// buffers and meshes, so a partly failed enable can still be torn down.
	/// </summary>
	void OnDisable () {
		Debug.Log ("OnDisable() Called...");
		ReleaseMaterials ();
		ReleaseBuffers ();
		ReleaseComputeShaders ();
		ReleaseMeshes ();
		Debug.Log ("OnDisable() Completed!");
	}

	// Update is called once per frame
	void Update () {
		Matrix4x4 transform = Matrix4x4.identity;
		Vector3 rotation = new Vector3(0.0f, 180.0f, 0.0f);
		Vector3 position = Camera.main.transform.position;
		Quaternion rot = Camera.main.transform.rotation * Quaternion.Euler(rotation);
		Vector3 scale = new Vector3(1.0f, 1.0f, 1.0f);
		transform = Matrix4x4.TRS(position, rot, scale);
		// The mesh is drawn with the identity matrix, so its vertices land in world space as
		// stored.
		transform = Matrix4x4.identity;

		m_OceanMaterial.SetPass (0);
		// These buffers are written by the compute chain in OnRenderObject, after the camera
		// renders, so the mesh drawn here shows the contents left by the previous run; on the
		// first frame it shows the CPU-seeded patterns.
		m_OceanMaterial.SetBuffer("DisplaceData", m_BufferDisplacement);
		m_OceanMaterial.SetBuffer("NormalData", m_BufferNormals);
		m_OceanMaterial.SetFloat("DataWidth", kParam_MapDim);
		m_OceanMaterial.SetFloat("DataHeight", kParam_MapDim);
		// With OceanWidth at 128 this passes -128000.
		m_OceanMaterial.SetFloat("PatchStart", -1000.0f * OceanWidth);
		m_OceanMaterial.SetFloat("PatchWidth", OceanWidth);
		m_OceanMaterial.SetFloat("PatchHeight", OceanLength);
		m_OceanMaterial.SetFloat("g_HeightScale", HeightScale);
		// The same Choppiness value is also fed to the displacement kernel in
		// RunDisplacementShader.
		m_OceanMaterial.SetFloat("g_ChopScaleX", Choppiness);
		m_OceanMaterial.SetFloat("g_ChopScaleZ", Choppiness);
		m_OceanMaterial.SetFloat("TexelLengthMin", kParam_TexelLengthMin);
		m_OceanMaterial.SetFloat("TexelLengthMax", kParam_TexelLengthMax);

		//	FX Details...

		gPerlinSizeMovement.x = gPerlinSize;
		// The offset drifts against the wind: per second y falls by 0.8 × 0.06 = 0.048 and z by
		// 0.6 × 0.06 = 0.036, independent of frame rate.
		gPerlinSizeMovement.y -= gWindDirX * Time.deltaTime * gPerlinSpeed;
		gPerlinSizeMovement.z -= gWindDirY * Time.deltaTime * gPerlinSpeed;
		gPerlinSizeMovement.w = 0.0f;
		float gPerlinWeight = 0.1f;
		// With weight 0.1 the three octave amplitudes become 3.5, 4.2 and 5.7 each frame; the
		// stored Vector4 initial values are overwritten.
		gPerlinAmplitude.x = gPerlinWeight * 35.0f;
		gPerlinAmplitude.y = gPerlinWeight * 42.0f;
		gPerlinAmplitude.z = gPerlinWeight * 57.0f;

		m_OceanMaterial.SetVector("u_PerlinSizeMovement", gPerlinSizeMovement);
		m_OceanMaterial.SetVector("u_PerlinOctave", gPerlinOctave);
		m_OceanMaterial.SetVector("u_PerlinAmplitude", gPerlinAmplitude);
		m_OceanMaterial.SetVector("u_PerlinGradient", gPerlinGradient);

		// Each colour channel is squared before upload, for example 0.2 becomes 0.04, and alpha is
		// forced to 1.
		gWaterColorLowPoint = new Vector4 (WaterColorLowPoint.r * WaterColorLowPoint.r, WaterColorLowPoint.g * WaterColorLowPoint.g, WaterColorLowPoint.b * WaterColorLowPoint.b, 1.0f);
		gWaterColorHighPoint = new Vector4 (WaterColorHighPoint.r * WaterColorHighPoint.r, WaterColorHighPoint.g * WaterColorHighPoint.g, WaterColorHighPoint.b * WaterColorHighPoint.b, 1.0f);
		gSkyColor = new Vector4 (SkyColor.r * SkyColor.r, SkyColor.g * SkyColor.g, SkyColor.b * SkyColor.b, 1.0f);

		m_OceanMaterial.SetVector("u_WaterColorLowPoint", gWaterColorLowPoint);
		m_OceanMaterial.SetVector("u_WaterColorHighPoint", gWaterColorHighPoint);
		m_OceanMaterial.SetVector("u_SkyColor", gSkyColor);
		m_OceanMaterial.SetVector("u_SunDirShiny", gSunDirShiny);
		m_OceanMaterial.SetVector("u_SunColor", gSunColor);

		m_OceanMaterial.SetFloat("u_FoamHighPoint", FoamHighPoint);
		m_OceanMaterial.SetFloat("u_FoamLowPoint", FoamLowPoint);
		m_OceanMaterial.SetFloat("u_FoamHighPointAmount", FoamHighPointAmount);
		m_OceanMaterial.SetFloat("u_FoamLowPointAmount", FoamLowPointAmount);

		// The noise, foam and environment textures are inspector assignments; only the Fresnel
		// texture is created by this component.
		m_OceanMaterial.SetTexture("TexPerlin", m_NoiseTexture);
		m_OceanMaterial.SetTexture("TexFoam", m_FoamTexture);
		m_OceanMaterial.SetTexture("TexFresnel", m_FresnelTexture);
		m_OceanMaterial.SetTexture("TexEnvironment", m_EnvironmentTexture);

		// Queued every frame with the ocean material on layer 0; nothing is drawn unless
		// m_OceanMeshA is assigned.
		Graphics.DrawMesh (m_OceanMeshA, transform, m_OceanMaterial, 0);
	}

	void CreateMaterials() {
		Debug.Log ("Creating Materials...");
			m_OceanMaterial = new Material(m_OceanShader);

			m_Vec2Material_0 = new Material (m_Vec2Shader);
			m_Vec2Material_1 = new Material (m_Vec2Shader);
			m_Vec2Material_2 = new Material (m_Vec2Shader);
			m_Vec3Material_0 = new Material (m_Vec3Shader);
			m_Vec3Material_1 = new Material (m_Vec3Shader);
	}

	/// <summary>
	/// Fresnel reflectance of unpolarized light from the cosine of the incidence angle and a
	/// refractive index, 0.5 × (b²/a²) × (1 + ((cos·a − 1)/(cos·b + 1))²). At cos 0 with n 1.33, c
	/// ≈ 0.877 and the result is 1; at cos 1, a = 2.33, b = 0.33 and it is about 0.02.
	/// </summary>
	float L_D3DXFresnelTerm(float costheta, float refractionindex) 
	{
		float a, b, result;
		// For n above 1 the radicand stays positive for every cosine in [0, 1].
		float c = Mathf.Sqrt (refractionindex * refractionindex + costheta * costheta - 1);
		a = c + costheta;
		b = c - costheta;
		result = ((costheta * a - 1) * (costheta * a - 1)) / ((costheta * b + 1) * (costheta * b + 1)) + 1;
		result = result * 0.5f * b * b / (a * a);
		return result;
	}

	/// <summary>
	/// Bakes a 256×1 lookup texture indexed by the cosine term: red holds Fresnel reflectance and
	/// green the horizon sky blend, while blue and alpha stay at 1 from the initial colour.
	/// </summary>
	void CreateFresnelTexture()
	{
		m_FresnelTexture = new Texture2D(FRESNEL_TEX_SIZE, 1, TextureFormat.ARGB32, false);
		Color pixelcolor = new Color(1, 0, 1, 1);
		for (int i = 0; i < FRESNEL_TEX_SIZE; i++) {
			// The cosine term from the equation - fresnelTerm (N dot V) squared
			float theta = (float) i / FRESNEL_TEX_SIZE;
			// i runs 0 to 255, so theta spans 0 to 255/256 and the red channel falls from 1.0 to
			// about 0.02.
			float fresnelResult = L_D3DXFresnelTerm(theta, 1.33f);
			// Sky blending is used to smooth the horizon - it is a subjective thing really
			// - there is no "correct" way to do it. This is based on a drop in refractivity with a
			// little added water vapor at the horizon.
			float skyBlendingResult = Mathf.Pow(1.0f / (1 + theta), gSkyBlending);
			pixelcolor.r = fresnelResult;
			pixelcolor.g = skyBlendingResult;
			m_FresnelTexture.SetPixel(i, 0, pixelcolor);
		}
		// Apply uploads the pixels; ARGB32 stores each channel in 8 bits. Clamp keeps sampling at
		// the ends from wrapping around to the opposite edge of the curve.
		m_FresnelTexture.Apply();
		m_FresnelTexture.filterMode = FilterMode.Bilinear;
		m_FresnelTexture.wrapMode = TextureWrapMode.Clamp;
	}

	/// <summary>
	/// Allocates every compute buffer in stage order and seeds it from a CPU array. Each failure
	/// path returns early and leaves the later buffers null, which ReleaseBuffers tolerates.
	/// </summary>
	void CreateBuffers() {
		Debug.Log ("Creating Buffers...");

		/* Create the IFFT Debug Buffer */
		IFFT_Data[] rwData = new IFFT_Data[kDataPoints];
		if (rwData == null) {
			Debug.LogError ("Unable to allocate memory for FFT data");
			return;
		}

		InitializeFFTData (rwData);
		// Strides are byte sizes per element: 16 for Vector4, 8 for Vector2, 4 for float and 12
		// for Vector3.
		int rwDataStride = 16;

		m_BufferDebugFFT = new ComputeBuffer(kDataPoints, rwDataStride);
		if (m_BufferDebugFFT == null) {
			Debug.LogError ("Unable to allocate memory for Debug FFT ComputeBuffer");
			return;
		}
		m_BufferDebugFFT.SetData (rwData);

		/* Create the H0/Omega Buffers */
		int h0omega_datapoints = (kParam_MapDim + 4) * (kParam_MapDim + 1);
		// Three 512 × 512 slices, 786432 entries, 6 MiB at 8 bytes each.
		int ht_datapoints = kParam_Slices * kParam_MapDim * kParam_MapDim;

		Vector2[] rwDataH0 = new Vector2[h0omega_datapoints];
		float[] rwDataOmega = new float[h0omega_datapoints];
		if (rwDataH0 == null || rwDataOmega == null) {
			Debug.LogError ("Unable to allocate memory for H0/Omega data");
			return;
		}

		for (int i = 0; i < h0omega_datapoints; i++) {
			rwDataH0[i].Set(0.0f, 0.0f);
			rwDataOmega[i] = 0.0f;
		}
		InitializeH0Omega (rwDataH0, rwDataOmega);

		int rwDataH0Stride = 8;
		m_BufferH0 = new ComputeBuffer(h0omega_datapoints, rwDataH0Stride);
		if (m_BufferH0 == null) {
			Debug.LogError ("Unable to allocate memory for H0 ComputeBuffer");
			return;
		}
		m_BufferH0.SetData (rwDataH0);

		int rwDataOmegaStride = 4;
		m_BufferOmega = new ComputeBuffer(h0omega_datapoints, rwDataOmegaStride);
		if (m_BufferOmega == null) {
			Debug.LogError ("Unable to allocate memory for Omega ComputeBuffer");
			return;
		}
		m_BufferOmega.SetData (rwDataOmega);

		/* Create the Ht Buffer */
		Vector2[] rwDataHt = new Vector2[ht_datapoints];
		if (rwDataHt == null) {
			Debug.LogError ("Unable to allocate memory for Ht data");
			return;
		}

        int rwDataHtStride = 8;
        m_BufferHt = new ComputeBuffer(ht_datapoints, rwDataHtStride);
		if (m_BufferHt == null) {
			Debug.LogError ("Unable to allocate memory for Ht ComputeBuffer");
			return;
		}
		// Starts zeroed; the spectrum kernel overwrites it on every run.
		m_BufferHt.SetData (rwDataHt);

		/* Create the Dxyz Buffer */
		Vector2[] rwDataDxyz = new Vector2[ht_datapoints];
		if (rwDataDxyz == null) {
			Debug.LogError ("Unable to allocate memory for Dxyz data");
			return;
		}

        int rwDataDxyzStride = 8;
        m_BufferDxyz = new ComputeBuffer(ht_datapoints, rwDataDxyzStride);
		if (m_BufferDxyz == null) {
			Debug.LogError ("Unable to allocate memory for Dxyz ComputeBuffer");
			return;
		}
		m_BufferDxyz.SetData (rwDataDxyz);

        /* Create the Temp Buffer */
        m_BufferTemp = new ComputeBuffer(ht_datapoints, rwDataDxyzStride);
        if (m_BufferTemp == null) {
            Debug.LogError("Unable to allocate memory for Temp Dxyz ComputeBuffer");
            return;
        }
        // Temp is seeded with the same zeroed array as Dxyz and serves as its ping-pong partner in
        // RunFFTShader.
        m_BufferTemp.SetData(rwDataDxyz);

        /* Create the Displacement Buffer */
        Vector3[] rwDataDisplacement = new Vector3[kDataPoints];
		if (rwDataDisplacement == null) {
			Debug.LogError ("Unable to allocate memory for Displacement data");
			return;
		}
		// Gives the ocean material a visible pattern to read until the displacement kernel first
		// writes this buffer.
		InitializeDisplacementData (rwDataDisplacement);

		int rwDataDisplacementStride = 12;
		m_BufferDisplacement = new ComputeBuffer(kDataPoints, rwDataDisplacementStride);
		if (m_BufferDisplacement == null) {
			Debug.LogError ("Unable to allocate memory for Displacement ComputeBuffer");
			return;
		}
		m_BufferDisplacement.SetData (rwDataDisplacement);

		/* Create the Normals Buffer */
		Vector3[] rwDataNormals = new Vector3[kDataPoints];
		if (rwDataNormals == null) {
			Debug.LogError ("Unable to allocate memory for Normal data");
			return;
		}
		InitializeNormalData (rwDataNormals);

		int rwDataNormalsStride = 12;
		m_BufferNormals = new ComputeBuffer(kDataPoints, rwDataNormalsStride);
		if (m_BufferNormals == null) {
			Debug.LogError ("Unable to allocate memory for Normals ComputeBuffer");
			return;
		}
		m_BufferNormals.SetData (rwDataNormals);
	}

	/// <summary>
	/// Resolves each kernel by name in the assigned compute shader assets. A -1 result logs an
	/// error and requests Application.Quit, but the method carries on to the remaining lookups.
	/// </summary>
	void CreateComputeShaders() {
		Debug.Log ("Creating UpdateSpectrum Shader...");
		m_KernelSpectrum = m_ShaderSpectrum.FindKernel("UpdateSpectrum");
		if (m_KernelSpectrum == -1) {
			Debug.LogError ("Failed to find UpdateSpectrum kernel");
			Application.Quit ();
		}

		Debug.Log ("Creating Debug InverseFFT Shader...");
		m_KernelDebugFFT = m_ShaderDebugFFT.FindKernel("InverseFFT");
		if (m_KernelDebugFFT == -1) {
			Debug.LogError ("Failed to find Debug InverseFFT kernel");
			Application.Quit ();
		}

		Debug.Log ("Creating InverseFFT Shader (01)...");
		m_KernelFFT_01 = m_ShaderFFT_01.FindKernel("Radix008A_CS");
		if (m_KernelFFT_01 == -1) {
			Debug.LogError ("Failed to find InverseFFT kernel (01)");
			Application.Quit ();
		}

		Debug.Log ("Creating InverseFFT Shader (02)...");
		m_KernelFFT_02 = m_ShaderFFT_02.FindKernel("Radix008A_CS2");
		if (m_KernelFFT_02 == -1) {
			Debug.LogError ("Failed to find InverseFFT kernel (02)");
			Application.Quit ();
		}

		Debug.Log ("Creating UpdateDisplacement Shader...");
		m_KernelDisplacement = m_ShaderDisplacement.FindKernel("UpdateDisplacement");
		if (m_KernelDisplacement == -1) {
			Debug.LogError ("Failed to find UpdateDisplacement kernel");
			Application.Quit ();
		}

		Debug.Log ("Creating UpdateNormals Shader...");
		m_KernelNormals = m_ShaderNormals.FindKernel("UpdateNormals");
		if (m_KernelNormals == -1) {
			Debug.LogError ("Failed to find UpdateNormals kernel");
			Application.Quit ();
		}
	}

	/// <summary>
	/// Builds a flat grid mesh of (WidthSegments + 1) × (LengthSegments + 1) vertices; with 128
	/// segments each way that is 129 × 129 = 16641 vertices and 128 × 128 × 6 = 98304 indices.
	/// </summary>
	void CreateOceanMesh() {
		Debug.Log ("Creating Ocean Mesh...");
		m_OceanMesh = new Mesh ();
		if (m_OceanMesh == null) {
			Debug.LogError ("Failed to create ocean mesh!");
			Application.Quit ();
			return;
		}

		/* Setup mesh vertices */
		Vector2 offset = new Vector2 (0.0f, -0.5f * OceanWidth);
		int nX = WidthSegments + 1;				//< Num vertices wise
		int nY = LengthSegments + 1;			//< Num vertices length
		int nQuadIndices = WidthSegments * LengthSegments * 6;
		int nVertices = nX * nY;
		Vector3[] vertices = new Vector3[nVertices];
		Vector2[] uv = new Vector2[nVertices];
		int[] quadIndices = new int[nQuadIndices];

		/* Initialize vertices and base uvs */
		int vertIndex = 0;
		float dU = 1.0f / WidthSegments;
		float dV = 1.0f / LengthSegments;
		// Both operands are ints, so the step is an integer quotient: 128 / 128 gives 1.
		float dX = OceanWidth / WidthSegments;
		float dZ = OceanLength / LengthSegments;
		// Vertices are stored row by row, one row of nX vertices per i, so vertex (i, j) sits at i
		// × nX + j, which the index loop below relies on.
		for (float i = 0f; i < nY; ++i) {
			for (float j = 0f; j < nX; ++j) {
				float x = j * dX - ((OceanWidth / 2f) + offset.x);
				float y = 0f;
				float z = i * dZ - ((OceanLength / 2f) + offset.y);
				vertices [vertIndex] = new Vector3 (x, y, z);
				uv [vertIndex] = new Vector2 (j * dU, i * dV);
				++vertIndex;
			}
		}

		/* Fill vertex indices */
		vertIndex = 0;
		for (int i = 0; i < LengthSegments; ++i) {
			for (int j = 0; j < WidthSegments; ++j) {
				// Each cell emits two triangles, (i,j)-(i+1,j)-(i,j+1) and
				// (i+1,j)-(i+1,j+1)-(i,j+1), both with the same winding; for i = 0, j = 0 with nX
				// = 129 the indices are 0, 129, 1 and 129, 130, 1.
				quadIndices [vertIndex] = (i * nX) + j;
				quadIndices [vertIndex + 1] = ((i + 1) * nX) + j;
				quadIndices [vertIndex + 2] = (i * nX) + j + 1;
				quadIndices [vertIndex + 3] = ((i + 1) * nX) + j;
				quadIndices [vertIndex + 4] = ((i + 1) * nX) + j + 1;
				quadIndices [vertIndex + 5] = (i * nX) + j + 1;
				vertIndex += 6; //< Go to next quad
			}
		}

		/* Fill mesh components */
		m_OceanMesh.vertices = vertices;
		m_OceanMesh.uv = uv;
		m_OceanMesh.triangles = quadIndices;
		m_OceanMesh.RecalculateNormals ();
		m_OceanMesh.RecalculateBounds ();
	}

	/// <summary>
	/// Builds four identical quads spanning -1 to 1 in X and Y with UVs 0 to 1, one per debug
	/// material, so each draw in DebugRenderBuffers has its own mesh.
	/// </summary>
	void CreateQuadMeshes() {
		Debug.Log ("Creating Quad Mesh...");

		/* Setup mesh vertices */
		Vector3[] vertices = new Vector3[] {
			new Vector3 ( 1f,  1f, 0.0f),
			new Vector3 ( 1f, -1f, 0.0f),
			new Vector3 (-1f,  1f, 0.0f),
			new Vector3 (-1f, -1f, 0.0f)
		};

		Vector2[] uv = new Vector2[] {
			new Vector2 (1f, 1f),
			new Vector2 (1f, 0f),
			new Vector2 (0f, 1f),
			new Vector2 (0f, 0f)
		};

		// Triangles 0-1-2 and 2-1-3 share the diagonal from vertex 1 to vertex 2.
		int[] quadIndices = new int[] {
			0, 1, 2,
			2, 1, 3
		};

		/* Fill mesh components */
		m_QuadMesh_0 = new Mesh ();
		m_QuadMesh_0.vertices = vertices;
		m_QuadMesh_0.uv = uv;
		m_QuadMesh_0.triangles = quadIndices;
		m_QuadMesh_0.RecalculateNormals ();
		m_QuadMesh_0.RecalculateBounds ();

		/* Fill mesh components */
		m_QuadMesh_1 = new Mesh ();
		m_QuadMesh_1.vertices = vertices;
		m_QuadMesh_1.uv = uv;
		m_QuadMesh_1.triangles = quadIndices;
		m_QuadMesh_1.RecalculateNormals ();
		m_QuadMesh_1.RecalculateBounds ();

		/* Fill mesh components */
		m_QuadMesh_2 = new Mesh ();
		m_QuadMesh_2.vertices = vertices;
		m_QuadMesh_2.uv = uv;
		m_QuadMesh_2.triangles = quadIndices;
		m_QuadMesh_2.RecalculateNormals ();
		m_QuadMesh_2.RecalculateBounds ();

		/* Fill mesh components */
		m_QuadMesh_3 = new Mesh ();
		m_QuadMesh_3.vertices = vertices;
		m_QuadMesh_3.uv = uv;
		m_QuadMesh_3.triangles = quadIndices;
		m_QuadMesh_3.RecalculateNormals ();
		m_QuadMesh_3.RecalculateBounds ();
	}

	/// <summary>
	/// Lays the 512 × 512 debug points out row-major (index = x + y × 512) on a centred grid at
	/// 0.25 spacing.
	/// </summary>
	void InitializeFFTData( IFFT_Data[] pFFTData )
	{
		/* Initialize FFT Data */
		for (int x = 0; x < kWidth; ++x) {
			for (int y = 0; y < kHeight; ++y) {
				int index = x + (y * kWidth);
				Vector4 position;
				position.x = x * kGridSpacing - kHalfWidth;
				position.y = 0.0f;
				position.z = y * kGridSpacing - kHalfHeight;
				// w grows linearly with the index from 0 to just under 30; for example index
				// 131072 gives 15.
				position.w = index * 30.0f / kDataPoints;
				pFFTData[index].position = position;
			}
		}
	}

	/// <summary>
	/// Seeds height with sin(2u) sin(2v), where u and v sweep 0 to 2π across the grid, giving two
	/// full periods per axis and amplitude 1.
	/// </summary>
	void InitializeDisplacementData( Vector3[] pDisplacementData ) 
	{
		float u = 0.5f;
		float v = 0.5f;
		for (int x = 0; x < kWidth; ++x) {
			u = x * 2 * Mathf.PI / kWidth;
			for (int y = 0; y < kHeight; ++y) {
				int index = x + (y * kWidth);
				v = y * 2 * Mathf.PI / kHeight;
				Vector3 displace;
				displace.x = 0.0f;
				displace.y = Mathf.Sin (2 * u) * Mathf.Sin (2 * v);
				displace.z = 0.0f;

				pDisplacementData[index] = displace;
			}
		}
	}

	void InitializeNormalData (Vector3[] pNormalData)
	{
		float u = 0.5f;
		float v = 0.5f;
		for (int x = 0; x < kWidth; ++x) {
			u = x * 2 * Mathf.PI / kWidth;
			for (int y = 0; y < kHeight; ++y) {
				int index = x + (y * kWidth);
				v = y * 2 * Mathf.PI / kHeight;

				Vector3 normal;
				normal.x = kGridSpacing;
				// Before normalizing, (0.25, s, 0.25) with s = 0 becomes about (0.707, 0, 0.707),
				// so the seeded normals lean rather than pointing straight up.
				normal.y = Mathf.Sin (2 * u) * Mathf.Sin (2 * v);
				normal.z = kGridSpacing;
				normal.Normalize ();

				pNormalData[index] = normal;
			}
		}
	}

	/// <summary>
	/// Returns one standard normal sample via the Box–Muller transform, built from two uniform
	/// values quantized to steps of 1/32767.
	/// </summary>
	float Gauss()
	{
		int RAND_MAX = 32767;
		// With int arguments Unity's Random.Range excludes the upper bound, so each draw is an
		// integer from 0 to 32766.
		float rand1 = UnityEngine.Random.Range (0, RAND_MAX);
		float rand2 = UnityEngine.Random.Range (0, RAND_MAX);
		float x1 = rand1 / RAND_MAX;
		float x2 = rand2 / RAND_MAX;
		// Keeps x1 away from 0, where the log would be negative infinity; the largest magnitude is
		// then sqrt(-2 ln 1e-6) ≈ 5.26.
		if (x1 < 1e-6f) {
			x1 = 1e-6f;
		}

		float result = Mathf.Sqrt (-2 * Mathf.Log (x1)) * Mathf.Cos (2 * Mathf.PI * x2);
		return result;
	}

	/// <summary>
	/// Phillips spectrum energy for wave vector K under wind direction W, speed v and amplitude a.
	/// </summary>
	float Phillips(Vector2 K, Vector2 W, float v, float a, float dir_depend) 
	{
		// With v = 600 and g = 981, L ≈ 366.97 and the damping length l ≈ 0.367.
		float L = v * v / GRAV_ACCEL;
		float l = L / 1000.0f;
		float Ksqr = K.x * K.x + K.y * K.y;
		float KdotW = K.x * W.x + K.y * W.y;

		// KdotW is not divided by |K|, so the squared term carries |K|² and the overall falloff is
		// |K|^-4 times cos² of the angle to the wind. Ksqr must be nonzero; InitializeH0Omega
		// skips the zero vector.
		float result = a * Mathf.Exp( -1.0f / (L * L * Ksqr)) / (Ksqr * Ksqr * Ksqr) * (KdotW * KdotW);

		// filter out waves moving opposite to wind
		if ( KdotW < 0.0f )
			result *= dir_depend;

		// damp out waves with very small length w << l
		result *= Mathf.Exp(-Ksqr * l * l);

		return result;
	}

	/// <summary>
	/// Fills H0 with complex Gaussian amplitudes shaped by the Phillips spectrum and Omega with
	/// deep-water angular frequencies, one per wave vector on a (MapDim + 1)² grid centred on zero.
	/// </summary>
	void InitializeH0Omega (Vector2[] pH0Data, float[] pOmegaData) 
	{
		/* Normalize the wind direction */
		Vector2 wind_dir = new Vector2(kParam_WindDirX, kParam_WindDirZ);
		wind_dir.Normalize();

		/* Compute the A coefficient in the Phillips spectrum */
		float A = kParam_Wave_Amplitude * 1e-7f; // It is too small. We must scale it for editing.
		float V = kParam_WindSpeed;
		float dir_depend = kParam_WindDependency;

		int height_map_dim = kParam_MapDim;
		float patch_length = kParam_PatchLength;
		
		Vector2 K = new Vector2();
		int index;
		for (int y = 0; y <= height_map_dim; ++y) {
			// For y from 0 to 512, K.y runs from -256 to +256 steps of 2π / 2000, about -0.804 to
			// 0.804.
			K.y = (-height_map_dim / 2.0f + y) * (2.0f * Mathf.PI / patch_length);
			for (int x = 0; x <= height_map_dim; ++x) {
				K.x = (-height_map_dim / 2.0f + x) * (2.0f * Mathf.PI / patch_length);

				// At the centre both components are exactly zero, since -256.0f + 256 is exact;
				// this sample is set to 0 rather than dividing by zero inside Phillips.
				float phil = ((K.x == 0.0f) && (K.y == 0.0f)) ? 0 : Mathf.Sqrt(Phillips (K, wind_dir, V, A, dir_depend));

				// Uses the padded row width of MapDim + 4; the largest index, 512 × 516 + 512 =
				// 264704, stays below the 264708 entries allocated.
				index = y * (height_map_dim + 4) + x;
				// Real and imaginary parts each take an independent Gaussian draw times 1/√2, so
				// the mean squared magnitude equals the spectrum value.
				Vector2 h0 = new Vector2 (phil * Gauss () * HALF_SQRT_2, phil * Gauss () * HALF_SQRT_2);
				// Deep-water dispersion ω = √(g|K|); one step from the centre |K| ≈ 0.0031416
				// gives ω ≈ 1.756.
				float omega = Mathf.Sqrt (GRAV_ACCEL * Mathf.Sqrt (K.x * K.x + K.y * K.y));

				pH0Data [index].x = h0.x;
				pH0Data [index].y = h0.y;
				pOmegaData [index] = omega;
			}
		}
	}

	void OnDrawGizmos() {
		// Outlines a 128 × 1 × 128 box at the object's position in the scene view.
		Gizmos.color = Color.yellow;
		Vector3 gizmoPos = new Vector3 (128, 1, 128);
		Gizmos.DrawWireCube (transform.position, gizmoPos);
	}

	/// <summary>
	/// Unity calls this after each camera renders, so with several cameras the simulation is
	/// stepped once per camera. Unsupported hardware disables the component, which stops further
	/// calls.
	/// </summary>
	void OnRenderObject() {
		if (enabled) {
			if (!SystemInfo.supportsComputeShaders) {
				Debug.LogError ("OnRenderObject(): Compute shaders are not supported!");
				enabled = false;
				return;
			}

			/* Update the Simulation */
			RunComputeShaders();
		}
	}

	/// <summary>
	/// Draws H0, Ht, displacement and normals on the four quads, stacked down the left at x -0.75
	/// and y 0.75, 0.25, -0.25 and -0.75.
	/// </summary>
	void DebugRenderBuffers() {
		Vector4 quadPos = new Vector4 (0f, 0f, 0f, 0f);

		Matrix4x4 transform = Matrix4x4.identity;

		m_Vec2Material_0.SetPass (0);
		m_Vec2Material_0.SetBuffer ("DumpData", m_BufferH0);
		m_Vec2Material_0.SetFloat("DataWidth", kParam_MapDim + 1);
		m_Vec2Material_0.SetFloat("DataHeight", kParam_MapDim + 4);
		m_Vec2Material_0.SetFloat("DataScaleX", 5000.0f);
		m_Vec2Material_0.SetFloat("DataScaleY", 5000.0f);
		quadPos.Set( -0.75f, 0.75f, 0f, 0f);
		m_Vec2Material_0.SetVector ("QuadPosition", quadPos);
		m_Vec2Material_0.SetFloat ("QuadScale", kGridSpacing);
		Graphics.DrawMesh (m_QuadMesh_0, transform, m_Vec2Material_0, 0);

		m_Vec2Material_1.SetPass (0);
		m_Vec2Material_1.SetBuffer ("DumpData", m_BufferHt);
		m_Vec2Material_1.SetFloat("DataWidth", kParam_MapDim);
		m_Vec2Material_1.SetFloat("DataHeight", kParam_MapDim);
		m_Vec2Material_1.SetFloat("DataScaleX", 5000.0f);
		m_Vec2Material_1.SetFloat("DataScaleY", 5000.0f);
		// kGridSpacing is 0.25, which puts this quad in the second slot down.
		quadPos.Set( -0.75f, kGridSpacing, 0f, 0f);
		m_Vec2Material_1.SetVector ("QuadPosition", quadPos);
		m_Vec2Material_1.SetFloat ("QuadScale", kGridSpacing);
		Graphics.DrawMesh (m_QuadMesh_1, transform, m_Vec2Material_1, 0);

		m_Vec3Material_0.SetPass (0);
		m_Vec3Material_0.SetBuffer ("DumpData", m_BufferDisplacement);
		m_Vec3Material_0.SetFloat("DataWidth", kParam_MapDim);
		m_Vec3Material_0.SetFloat("DataHeight", kParam_MapDim);
		m_Vec3Material_0.SetFloat("DataScaleX", 5.0f);
		m_Vec3Material_0.SetFloat("DataScaleY", 5.0f);
		m_Vec3Material_0.SetFloat("DataScaleZ", 5.0f);
		quadPos.Set( -0.75f, -0.25f, 0f, 0f);
		m_Vec3Material_0.SetVector ("QuadPosition", quadPos);
		m_Vec3Material_0.SetFloat ("QuadScale", kGridSpacing);
		Graphics.DrawMesh (m_QuadMesh_2, transform, m_Vec3Material_0, 0);

		m_Vec3Material_1.SetPass (0);
		m_Vec3Material_1.SetBuffer ("DumpData", m_BufferNormals);
		m_Vec3Material_1.SetFloat("DataWidth", kParam_MapDim);
		m_Vec3Material_1.SetFloat("DataHeight", kParam_MapDim);
		m_Vec3Material_1.SetFloat("DataScaleX", 1.0f);
		m_Vec3Material_1.SetFloat("DataScaleY", 1.0f);
		m_Vec3Material_1.SetFloat("DataScaleZ", 1.0f);
		quadPos.Set( -0.75f, -0.75f, 0f, 0f);
		m_Vec3Material_1.SetVector ("QuadPosition", quadPos);
		m_Vec3Material_1.SetFloat ("QuadScale", kGridSpacing);
		Graphics.DrawMesh (m_QuadMesh_3, transform, m_Vec3Material_1, 0);
	}

	/// <summary>
	/// Only logs; Unity invokes it only when the component is on a camera.
	/// </summary>
	void OnPostRender () {
		Debug.Log ("OnPostRender...");
	}

	/// <summary>
	/// The order is required: spectrum writes Ht, the FFT reads Ht and leaves Dxyz, displacement
	/// reads Dxyz, and normals read the displacement output. The debug FFT dispatch is independent
	/// of this chain.
	/// </summary>
	void RunComputeShaders () {
		if (!SystemInfo.supportsComputeShaders) {
			Debug.LogError ("RunComputeShaders(): Compute shaders are not supported!");
			return;
		}

		RunSpectrumShader ();
		RunDebugFFTShader ();
		RunFFTShader ();
		RunDisplacementShader ();
		RunNormalShader ();
	}

	void RunSpectrumShader () {
		// Configure Shader
		m_ShaderSpectrum.SetInt   ("g_ActualDim", kParam_MapDim);
		m_ShaderSpectrum.SetInt   ("g_InWidth", kParam_MapDim + 4);
		m_ShaderSpectrum.SetInt   ("g_OutWidth", kParam_MapDim);
		m_ShaderSpectrum.SetInt   ("g_OutHeight", kParam_MapDim);
		// Ht holds three MapDim² slices; these offsets of 262144 and 524288 address the second and
		// third.
		m_ShaderSpectrum.SetInt   ("g_DtxAddressOffset", kParam_MapDim * kParam_MapDim);
		m_ShaderSpectrum.SetInt   ("g_DtyAddressOffset", kParam_MapDim * kParam_MapDim * 2);

		// The clock advances here rather than in Update, so it moves only when the compute chain
		// runs.
		m_TotalSimTime += Time.deltaTime * SimulationSpeed;
		m_ShaderSpectrum.SetFloat ("g_Time", m_TotalSimTime);

		m_ShaderSpectrum.SetBuffer(m_KernelSpectrum, "g_InputH0", m_BufferH0);
		m_ShaderSpectrum.SetBuffer(m_KernelSpectrum, "g_InputOmega", m_BufferOmega);
		m_ShaderSpectrum.SetBuffer(m_KernelSpectrum, "g_OutputHt", m_BufferHt);

		/* Run the Shader */
		int nThreadGroupsX = (kParam_MapDim + spectrum_thread_group_size_x - 1) / spectrum_thread_group_size_x;
		int nThreadGroupsY = (kParam_MapDim + spectrum_thread_group_size_y - 1) / spectrum_thread_group_size_y;
		int nThreadGroupsZ = 1;
		m_ShaderSpectrum.Dispatch(m_KernelSpectrum, nThreadGroupsX, nThreadGroupsY, nThreadGroupsZ);
	}

	void RunDebugFFTShader () {
		float timeMultiplier = 1.0f;
		// Receives the per-frame deltaTime, not the accumulated simulation time, and dispatches a
		// fixed 32 × 32 groups.
		float deltaTime = Time.deltaTime * timeMultiplier;

		m_ShaderDebugFFT.SetBuffer(m_KernelDebugFFT, "fftData", m_BufferDebugFFT);
		m_ShaderDebugFFT.SetFloat("deltaTime", deltaTime);

		int nThreadGroupsX = 32;
		int nThreadGroupsY = 32;
		int nThreadGroupsZ = 1;
		m_ShaderDebugFFT.Dispatch(m_KernelDebugFFT, nThreadGroupsX, nThreadGroupsY, nThreadGroupsZ);
	}

	/// <summary>
	/// Runs six radix-8 passes over all three slices. Each pass reads one buffer and writes
	/// another: Ht→Temp, Temp→Dxyz, Dxyz→Temp, Temp→Dxyz, Dxyz→Temp, Temp→Dxyz, so the final result
	/// is in Dxyz, where the displacement kernel reads it.
	/// </summary>
	void RunFFTShader () {
		// 3 × 262144 / 8 = 98304 threads, each handling 8 points.
		int thread_count = (kParam_Slices * kDataPoints) >> 3;
		int ostride = 32768;
		int istride = ostride;
		int pstride = 512;
		float phase_base = -0.00002396845f;

		int nThreadGroupsX = thread_count / COHERENCY_GRANULARITY;
		int nThreadGroupsY = 1;
		int nThreadGroupsZ = 1;

		/* Horizontal Radix008A IFFT */
		thread_count = (kParam_Slices * kDataPoints) >> 3;
		ostride = 32768;
		istride = ostride;
		pstride = 512;
		phase_base = -0.00002396845f;

		m_ShaderFFT_01.SetInt ("thread_count", thread_count);
		m_ShaderFFT_01.SetInt ("ostride", ostride);
		m_ShaderFFT_01.SetInt ("istride", istride);
		m_ShaderFFT_01.SetInt ("pstride", pstride);
		m_ShaderFFT_01.SetFloat ("phase_base", phase_base);

		m_ShaderFFT_01.SetBuffer(m_KernelFFT_01, "g_SrcData", m_BufferHt);
		m_ShaderFFT_01.SetBuffer(m_KernelFFT_01, "g_DstData", m_BufferTemp);

		m_ShaderFFT_01.Dispatch(m_KernelFFT_01, nThreadGroupsX, nThreadGroupsY, nThreadGroupsZ);

		/* First Radix008A IFFT */
		istride >>= 3;
		phase_base *= 8.0f;

		m_ShaderFFT_01.SetInt ("thread_count", thread_count);
		m_ShaderFFT_01.SetInt ("ostride", ostride);
		m_ShaderFFT_01.SetInt ("istride", istride);
		m_ShaderFFT_01.SetInt ("pstride", pstride);
		m_ShaderFFT_01.SetFloat ("phase_base", phase_base);

		m_ShaderFFT_01.SetBuffer(m_KernelFFT_01, "g_SrcData", m_BufferTemp);
		m_ShaderFFT_01.SetBuffer(m_KernelFFT_01, "g_DstData", m_BufferDxyz);

		m_ShaderFFT_01.Dispatch(m_KernelFFT_01, nThreadGroupsX, nThreadGroupsY, nThreadGroupsZ);

		/* Second Radix008A IFFT */
		istride >>= 3;
		phase_base *= 8.0f;

		m_ShaderFFT_01.SetInt ("thread_count", thread_count);
		m_ShaderFFT_01.SetInt ("ostride", ostride);
		m_ShaderFFT_01.SetInt ("istride", istride);
		m_ShaderFFT_01.SetInt ("pstride", pstride);
		m_ShaderFFT_01.SetFloat ("phase_base", phase_base);

		m_ShaderFFT_01.SetBuffer(m_KernelFFT_01, "g_SrcData", m_BufferDxyz);
		m_ShaderFFT_01.SetBuffer(m_KernelFFT_01, "g_DstData", m_BufferTemp);

		m_ShaderFFT_01.Dispatch(m_KernelFFT_01, nThreadGroupsX, nThreadGroupsY, nThreadGroupsZ);

		/* Third Radix008A IFFT */
		istride >>= 3;
		// 32768 >> 9 = 64, and pstride drops to 1; these stay fixed for the last three passes.
		ostride >>= 9;
		pstride = 1;
		phase_base *= 8.0f;

		m_ShaderFFT_01.SetInt ("thread_count", thread_count);
		m_ShaderFFT_01.SetInt ("ostride", ostride);
		m_ShaderFFT_01.SetInt ("istride", istride);
		m_ShaderFFT_01.SetInt ("pstride", pstride);
		m_ShaderFFT_01.SetFloat ("phase_base", phase_base);

		m_ShaderFFT_01.SetBuffer(m_KernelFFT_01, "g_SrcData", m_BufferTemp);
		m_ShaderFFT_01.SetBuffer(m_KernelFFT_01, "g_DstData", m_BufferDxyz);

		m_ShaderFFT_01.Dispatch(m_KernelFFT_01, nThreadGroupsX, nThreadGroupsY, nThreadGroupsZ);

		/* Fourth Radix008A IFFT */
		istride >>= 3;
		phase_base *= 8.0f;

		m_ShaderFFT_01.SetInt ("thread_count", thread_count);
		m_ShaderFFT_01.SetInt ("ostride", ostride);
		m_ShaderFFT_01.SetInt ("istride", istride);
		m_ShaderFFT_01.SetInt ("pstride", pstride);
		m_ShaderFFT_01.SetFloat ("phase_base", phase_base);

		m_ShaderFFT_01.SetBuffer(m_KernelFFT_01, "g_SrcData", m_BufferDxyz);
		m_ShaderFFT_01.SetBuffer(m_KernelFFT_01, "g_DstData", m_BufferTemp);

		m_ShaderFFT_01.Dispatch(m_KernelFFT_01, nThreadGroupsX, nThreadGroupsY, nThreadGroupsZ);

		/* Horizontal Radix008 IFFT */
		istride >>= 3;
		phase_base *= 8.0f;

		m_ShaderFFT_02.SetInt ("thread_count", thread_count);
		m_ShaderFFT_02.SetInt ("ostride", ostride);
		m_ShaderFFT_02.SetInt ("istride", istride);
		m_ShaderFFT_02.SetInt ("pstride", pstride);
		m_ShaderFFT_02.SetFloat ("phase_base", phase_base);

		m_ShaderFFT_02.SetBuffer(m_KernelFFT_02, "g_SrcData", m_BufferTemp);
		m_ShaderFFT_02.SetBuffer(m_KernelFFT_02, "g_DstData", m_BufferDxyz);

		m_ShaderFFT_02.Dispatch(m_KernelFFT_02, nThreadGroupsX, nThreadGroupsY, nThreadGroupsZ);
	}

	/// <summary>
	/// Height is left unscaled here (1.0); HeightScale is passed to the ocean material in Update
	/// instead.
	/// </summary>
	void RunDisplacementShader () {
		/* Configure Shader */
		m_ShaderDisplacement.SetInt ("g_ActualDim", kParam_MapDim);
		m_ShaderDisplacement.SetInt ("g_InWidth", kParam_MapDim);
		m_ShaderDisplacement.SetInt ("g_OutWidth", kParam_MapDim);
		m_ShaderDisplacement.SetInt ("g_OutHeight", kParam_MapDim);
		// The three Dxyz slices are read at offsets 0, 262144 and 524288.
		m_ShaderDisplacement.SetInt ("g_DxAddressOffset", kParam_MapDim * kParam_MapDim);
		m_ShaderDisplacement.SetInt ("g_DzAddressOffset", kParam_MapDim * kParam_MapDim * 2);
		m_ShaderDisplacement.SetFloat ("g_HeightScale", 1.0f);
		m_ShaderDisplacement.SetFloat ("g_ChopScaleX", Choppiness);
		m_ShaderDisplacement.SetFloat ("g_ChopScaleZ", Choppiness);

		m_ShaderDisplacement.SetBuffer(m_KernelDisplacement, "g_Input", m_BufferDxyz);
		m_ShaderDisplacement.SetBuffer(m_KernelDisplacement, "g_Output", m_BufferDisplacement);

		/* Run the Shader */
		int nThreadGroupsX = (kParam_MapDim + displacement_thread_group_size_x - 1) / displacement_thread_group_size_x;
		int nThreadGroupsY = (kParam_MapDim + displacement_thread_group_size_y - 1) / displacement_thread_group_size_y;
		int nThreadGroupsZ = 1;
		m_ShaderDisplacement.Dispatch(m_KernelDisplacement, nThreadGroupsX, nThreadGroupsY, nThreadGroupsZ);
	}

	/// <summary>
	/// Derives normals from the displacement buffer using the grid spacing, so it must run after
	/// RunDisplacementShader in the same chain.
	/// </summary>
	void RunNormalShader () {
		/* Configure Shader */
		m_ShaderNormals.SetInt ("g_ActualDim", kParam_MapDim);
		m_ShaderNormals.SetInt ("g_InWidth", kParam_MapDim);
		m_ShaderNormals.SetInt ("g_OutWidth", kParam_MapDim);
		m_ShaderNormals.SetInt ("g_OutHeight", kParam_MapDim);
		m_ShaderNormals.SetFloat ("g_GridSpacing", kParam_GridSpacing);

		m_ShaderNormals.SetBuffer(m_KernelNormals, "g_Input", m_BufferDisplacement);
		m_ShaderNormals.SetBuffer(m_KernelNormals, "g_Output", m_BufferNormals);

		/* Run the Shader */
		int nThreadGroupsX = (kParam_MapDim + normals_thread_group_size_x - 1) / normals_thread_group_size_x;
		int nThreadGroupsY = (kParam_MapDim + normals_thread_group_size_y - 1) / normals_thread_group_size_y;
		int nThreadGroupsZ = 1;
		m_ShaderNormals.Dispatch(m_KernelNormals, nThreadGroupsX, nThreadGroupsY, nThreadGroupsZ);
	}

	/// <summary>
	/// DestroyImmediate is used for materials and for the Fresnel texture, which
	/// CreateFresnelTexture made on enable.
	/// </summary>
	void ReleaseMaterials () {
		Debug.Log ("Releasing Materials...");
		DestroyImmediate (m_OceanMaterial);
		DestroyImmediate (m_Vec2Material_0);
		DestroyImmediate (m_Vec2Material_1);
		DestroyImmediate (m_Vec2Material_2);
		DestroyImmediate (m_Vec3Material_0);
		DestroyImmediate (m_Vec3Material_1);
		DestroyImmediate (m_FresnelTexture);
	}

	/// <summary>
	/// Each buffer is null-checked, since CreateBuffers can stop partway and leave later buffers
	/// unallocated.
	/// </summary>
	void ReleaseBuffers () {
		Debug.Log ("Releasing Buffers...");
		if (m_BufferDebugFFT != null)
			m_BufferDebugFFT.Release ();
		if (m_BufferH0 != null)
			m_BufferH0.Release ();
		if (m_BufferOmega != null)
			m_BufferOmega.Release ();
		if (m_BufferHt != null)
			m_BufferHt.Release ();
		if (m_BufferDxyz != null)
			m_BufferDxyz.Release ();
		if (m_BufferTemp != null)
			m_BufferTemp.Release ();
		if (m_BufferDisplacement != null)
			m_BufferDisplacement.Release ();
		if (m_BufferNormals != null)
			m_BufferNormals.Release ();
	}

	/// <summary>
	/// Only logs; the compute shaders are inspector-assigned assets and the kernel IDs remain set.
	/// </summary>
	void ReleaseComputeShaders () {
		Debug.Log ("Releasing InverseFFT Shader...");
	}

	/// <summary>
	/// Destroys only the meshes this component created; the assigned meshes A, B and C are left
	/// alone.
	/// </summary>
	void ReleaseMeshes () {
		Debug.Log ("Releasing meshes...");
		if (m_OceanMesh != null) {
			DestroyImmediate (m_OceanMesh);
		}
		if (m_QuadMesh_0 != null) {
			DestroyImmediate (m_QuadMesh_0);
		}
		if (m_QuadMesh_1 != null) {
			DestroyImmediate (m_QuadMesh_1);
		}
		if (m_QuadMesh_2 != null) {
			DestroyImmediate (m_QuadMesh_2);
		}
		if (m_QuadMesh_3 != null) {
			DestroyImmediate (m_QuadMesh_3);
		}
	}
}
