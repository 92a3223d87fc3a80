/*
 * Checks the rendering helpers by building small scenes of renderers and materials, stepping
 * frames, and reading back material properties, meshes and camera transforms. The tests cover
 * billboard batching, material overrides, copies and replacement, shadow and tessellation
 * settings, propeller tints, the compute-shader ocean, the water's reflection and refraction
 * cameras, and the colour-shift effect.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RenderingTests : TestBase
{
	/// <summary>
	/// A unit quad centred on the origin in the XY plane, with only uv2 set besides the vertices.
	/// </summary>
	private static Mesh Quad()
	{
		return new Mesh
		{
			vertices = new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0) },
			uv2 = new[] { Vector2.zero, new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) },
		};
	}

	/// <summary>
	/// Gives the renderer a shared material, optionally under a parent; the tests compare materials
	/// by reference.
	/// </summary>
	private static MeshRenderer Rendered(string name, Material material, GameObject parent = null)
	{
		MeshRenderer renderer = Make<MeshRenderer>(name, parent);
		renderer.sharedMaterial = material;
		return renderer;
	}

	[Fact]
	public void BillboardsSharingAMaterialBecomeOneMeshAndTheOriginalsGo()
	{
		var trees = new Material { name = "Trees" };
		var manager = new GameObject("Forest");
		// Kept inactive so the batcher starts only after every tree has been added as its child.
		manager.SetActive(false);
		BillboardBatchManager batcher = manager.AddComponent<BillboardBatchManager>();
		for (int i = 0; i < 3; ++i)
		{
			MeshRenderer renderer = Rendered("Tree" + i, trees, manager);
			renderer.transform.position = new Vector3(i * 10, 0, 5);
			renderer.gameObject.AddComponent<MeshFilter>().mesh = Quad();
			renderer.gameObject.AddComponent<Billboard>();
		}
		// The rock has its own material, so it is batched apart from the trees. The next line adds
		// its Billboard, reaching it as the last transform in the hierarchy.
		Rendered("Rock", new Material { name = "Rocks" }, manager).gameObject.AddComponent<MeshFilter>().mesh = Quad();
		manager.GetComponentsInChildren<Transform>(true).Last().gameObject.AddComponent<Billboard>();
		manager.SetActive(true);
		StandIn.Frame(FrameSeconds);

		// Each material gets one child named Batch, so two batches replace the four original
		// renderers.
		Transform[] batches = manager.GetComponentsInChildren<Transform>().Where(t => t.name == "Batch").ToArray();
		Assert.Equal(2, manager.transform.childCount);
		// The tree batch holds 3 quads × 4 = 12 vertices and 3 × 2 triangles × 3 = 18 indices.
		// Vertex 8 begins the third quad and sits at that tree's position (2 × 10, 0, 5), not at a
		// corner.
		Mesh combined = batches.Select(b => b.GetComponent<MeshFilter>().mesh).First(m => m.vertices.Length == 12);
		Near(new Vector3(20, 0, 5), combined.vertices[8]);
		Assert.Equal(18, combined.triangles.Length);
		Assert.Equal(new Vector2(-0.6f, 0.6f), combined.uv[1]);
		Assert.Equal("Custom/BillboardBatchAlpha", trees.shader.name);
		Assert.Equal(0.5f, trees.GetFloat("_AlphaCutoff"));
		// Unity's bool conversion is false for a destroyed object, so this checks that the batcher
		// removed itself once done.
		Assert.False(batcher);
	}

	[Fact]
	public void MaterialPropertiesAreOverriddenRestoredCopiedAndReplaced()
	{
		var glass = new Material { name = "Glass" };
		glass.SetFloat("_Shine", 0.2f);
		var metal = new Material { name = "Metal" };
		metal.SetFloat("_Shine", 0.7f);
		metal.SetColor("_Tint", Color.red);
		glass.SetFloat("_Gloss", 0.3f);
		metal.SetFloat("_Gloss", 0.6f);
		Rendered("Window", glass);
		Rendered("Hull", metal);
		var go = new GameObject("Overrides");
		go.SetActive(false);
		OverrideMaterialProperties overrides = go.AddComponent<OverrideMaterialProperties>();
		// An empty MaterialName applies the override to every material; glass's _Shine is targeted
		// by name only.
		overrides.FloatProperties = new[] { new OverrideMaterialProperties.FloatProperty { MaterialName = "Glass", PropertyName = "_Shine", Value = 1.0f }, new OverrideMaterialProperties.FloatProperty { MaterialName = "", PropertyName = "_Gloss", Value = 1.0f } };
		overrides.VectorProperties = new OverrideMaterialProperties.VectorProperty[0];
		overrides.ColorProperties = new[] { new OverrideMaterialProperties.ColorProperty { MaterialName = "", PropertyName = "_Tint", Value = Color.green } };
		overrides.TextureProperties = new OverrideMaterialProperties.TextureProperty[0];
		// Activated only after all four arrays are set, including the empty ones.
		go.SetActive(true);
		StandIn.Frame(FrameSeconds);
		Assert.Equal(1.0f, glass.GetFloat("_Shine"));
		Assert.Equal(0.7f, metal.GetFloat("_Shine"));
		Assert.Equal(Color.green, metal.GetColor("_Tint"));
		// A colour override does not add _Tint to a material that lacks it.
		Assert.False(glass.HasProperty("_Tint"));
		// Once the component is destroyed, each material gets its earlier values back by the next
		// frame.
		Object.Destroy(go);
		StandIn.Frame(FrameSeconds);
		Assert.Equal(0.2f, glass.GetFloat("_Shine"));
		Assert.Equal(Color.red, metal.GetColor("_Tint"));
		// An override of every material gives each one back its own value.
		Assert.Equal(0.3f, glass.GetFloat("_Gloss"));
		Assert.Equal(0.6f, metal.GetFloat("_Gloss"));

		var source = new Material();
		source.SetColor("_Color", Color.yellow);
		source.SetFloat("_Parallax", 0.05f);
		source.SetVector("DetailNScaleIntensity", new Vector4(1, 2, 3, 4));
		var terrain = new Material { name = "Terrain" };
		MeshRenderer ground = Rendered("Ground", terrain);
		// The source's colour, float and vector are copied onto the renderer's shared material.
		ground.gameObject.AddComponent<CopyMaterialProperties>().sourceMaterial = source;
		StandIn.Frame(FrameSeconds);
		Assert.Equal(Color.yellow, terrain.GetColor("_Color"));
		Assert.Equal(0.05f, terrain.GetFloat("_Parallax"));
		Assert.Equal(new Vector4(1, 2, 3, 4), terrain.GetVector("DetailNScaleIntensity"));

		var game = new GameObject("Game");
		game.tag = "Game";
		game.AddComponent<Game>();
		// Only renderers under the Game-tagged object get the new material; the one outside keeps
		// the old one.
		MeshRenderer inLevel = Rendered("Level", terrain, game);
		MeshRenderer outside = Rendered("Outside", terrain);
		var replacement = new Material { name = "Snow" };
		ReplaceMaterial replace = Make<ReplaceMaterial>("Replace");
		replace.mOldMaterial = terrain;
		replace.mNewMaterial = replacement;
		StandIn.Frame(FrameSeconds);
		Assert.Same(replacement, inLevel.sharedMaterial);
		Assert.Same(terrain, outside.sharedMaterial);
	}

	[Fact]
	public void ShadowsOffTessellationKeysEaseAndPropellersReadTheirTint()
	{
		var game = new GameObject("Game");
		game.tag = "Game";
		game.AddComponent<Game>();
		MeshRenderer wall = Rendered("Wall", new Material(), new GameObject("Static"));
		MeshRenderer flag = Rendered("Flag", new Material(), new GameObject("Animated"));
		GameObject smokeGo = Scenes.Child(game, "Smoke");
		smokeGo.AddComponent<ParticleSystem>();
		MeshRenderer smoke = smokeGo.AddComponent<MeshRenderer>();
		// The smoke object is still inactive when the settings object starts, yet its shadows are
		// expected off too.
		smokeGo.SetActive(false);
		Make<RunTimeSettings>("Settings");
		var wire = new Material { name = "TerrainWireframe" };
		wire.SetFloat("_Parallax", 3.0f);
		wire.SetFloat("_Tessellation", 8.0f);
		Rendered("Hills", wire, game);
		Make<TessellationWireframeController>("Tessellation");
		StandIn.Frame(FrameSeconds);
		Assert.False(wall.castShadows || flag.castShadows || smoke.castShadows || smoke.receiveShadows);
		// At start the wireframe threshold is 0 and the colour threshold is 1.
		Assert.Equal(0.0f, wire.GetFloat("_WireframeThreshold"));
		Assert.Equal(1.0f, wire.GetFloat("_ColorToTextureThreshold"));

		// One frame with W held makes the wireframe threshold rise by 0.4 from one checked frame
		// to the next, until it stops at 1.0.
		StandIn.SetKey(KeyCode.W, true);
		StandIn.Frame(FrameSeconds);
		StandIn.SetKey(KeyCode.W, false);
		StandIn.Frame(FrameSeconds);
		Assert.Equal(0.4f, wire.GetFloat("_WireframeThreshold"), 4);
		StandIn.Frame(FrameSeconds);
		Assert.Equal(0.8f, wire.GetFloat("_WireframeThreshold"), 4);
		Frames(2);
		Assert.Equal(1.0f, wire.GetFloat("_WireframeThreshold"));
		// C eases the colour threshold down from 1, to 0.6 two frames after the press.
		StandIn.SetKey(KeyCode.C, true);
		StandIn.Frame(FrameSeconds);
		StandIn.SetKey(KeyCode.C, false);
		StandIn.Frame(FrameSeconds);
		Assert.Equal(0.6f, wire.GetFloat("_ColorToTextureThreshold"), 4);
		// The first E eases the saved tessellation down to 1, the second back up.
		foreach (float tessellation in new[] { 1.0f, 8.0f })
		{
			StandIn.SetKey(KeyCode.E, true);
			StandIn.Frame(FrameSeconds);
			StandIn.SetKey(KeyCode.E, false);
			Frames(4);
			Assert.Equal(tessellation, wire.GetFloat("_Tessellation"));
		}

		var tinted = new Material();
		tinted.SetColor("_TintColor", Color.cyan);
		MeshRenderer propeller = Rendered("Propeller", tinted);
		propeller.gameObject.AddComponent<PropellerController>();
		StandIn.Frame(FrameSeconds);
		// The renderer's material is its own copy, and it keeps the shared material's tint.
		Assert.NotSame(tinted, propeller.material);
		Assert.Equal(Color.cyan, propeller.material.GetColor("_TintColor"));
	}

	[Fact]
	public void OceanBuildsItsSpectrumAndRunsItsSimulationEachFrame()
	{
		Scenes.MainCamera();
		var go = new GameObject("Ocean");
		go.SetActive(false);
		OceanBehaviourScript ocean = go.AddComponent<OceanBehaviourScript>();
		// Each kernel group has its own shader object, so floats and dispatches can be read per
		// shader.
		ocean.m_ShaderSpectrum = new ComputeShader("UpdateSpectrum");
		ocean.m_ShaderDebugFFT = new ComputeShader("InverseFFT");
		ocean.m_ShaderFFT_01 = new ComputeShader("Radix008A_CS");
		ocean.m_ShaderFFT_02 = new ComputeShader("Radix008A_CS2");
		ocean.m_ShaderDisplacement = new ComputeShader("UpdateDisplacement");
		ocean.m_ShaderNormals = new ComputeShader("UpdateNormals");
		// Activated after all six shaders are assigned, so enabling finds them.
		go.SetActive(true);
		StandIn.Frame(FrameSeconds);

		Assert.Contains("OnEnable() Completed!", StandIn.Log);
		// One mesh is drawn, and its material carries the sizes, the Fresnel texture and the
		// displacement buffer.
		Material material = Graphics.mDrawnMeshes.Single().Value;
		Assert.Equal(512.0f, material.GetFloat("DataWidth"));
		Assert.Equal(128.0f, material.GetFloat("PatchWidth"));
		var fresnel = (Texture2D)material.GetTexture("TexFresnel");
		// The 256-entry Fresnel table starts near 1 and falls below 0.05 at its last entry.
		Assert.Equal(256, fresnel.width);
		Assert.Equal(1.0f, fresnel.mPixels[0].r, 3);
		Assert.True(fresnel.mPixels[255].r < 0.05f);
		ComputeBuffer displacement = material.GetBuffer("DisplaceData");
		// One displacement entry per cell of the 512 × 512 grid, 262,144 in all.
		Assert.Equal(512 * 512, displacement.mData.Length);

		// Each frame advances the spectrum's time and dispatches every kernel again.
		float simulated = ocean.m_ShaderSpectrum.mFloats["g_Time"];
		StandIn.Frame(FrameSeconds);
		Assert.True(ocean.m_ShaderSpectrum.mFloats["g_Time"] > simulated);
		// After two frames, the spectrum and normals shaders have run once per frame and the first
		// FFT shader five times per frame.
		Assert.Equal(2, ocean.m_ShaderSpectrum.mDispatches);
		Assert.Equal(10, ocean.m_ShaderFFT_01.mDispatches);
		Assert.Equal(2, ocean.m_ShaderNormals.mDispatches);

		// Switched off and on again, it makes its materials and buffers anew and draws with them.
		ocean.enabled = false;
		// Disabling destroys the material and releases the buffers at once; re-enabling builds new
		// ones for the next frame.
		Assert.True(material.mDestroyed && displacement.mReleased);
		ocean.enabled = true;
		StandIn.Frame(FrameSeconds);
		material = Graphics.mDrawnMeshes.Single().Value;
		displacement = material.GetBuffer("DisplaceData");
		Assert.False(material.mDestroyed || displacement.mReleased);

		// A device without compute shaders switches the ocean off at its next render.
		StandIn.ComputeShadersSupported = false;
		StandIn.Frame(FrameSeconds);
		Assert.Contains("Error: OnRenderObject(): Compute shaders are not supported!", StandIn.Log);
		Assert.False(ocean.enabled);
		Assert.True(displacement.mReleased);
		Assert.DoesNotContain(StandIn.Log, line => line.StartsWith("Exception"));
	}

	[Fact]
	public void WaterRendersReflectionAndRefractionForTheMainCameraInsideIt()
	{
		Camera camera = Scenes.MainCamera();
		// CameraFollow is switched off so the positions set here stay as they are.
		camera.GetComponent<CameraFollow>().enabled = false;
		camera.transform.position = new Vector3(0, 10, -10);
		var lake = new Material { name = "Lake" };
		var go = new GameObject("Water");
		go.AddComponent<MeshRenderer>().sharedMaterial = lake;
		go.AddComponent<WaterBase>();
		StandIn.Frame(FrameSeconds);
		Assert.IsType<RenderTexture>(lake.GetTexture("_ReflectionTex"));
		Assert.IsType<RenderTexture>(lake.GetTexture("_RefractionTex"));
		// The water's material gets two separate render textures.
		Assert.NotSame(lake.GetTexture("_ReflectionTex"), lake.GetTexture("_RefractionTex"));
		Transform reflection = GameObject.Find("WaterReflectionCamera").transform;
		Assert.True(camera.transform.rotation == GameObject.Find("WaterRefractionCamera").transform.rotation);
		// The water lies at y 0, so the reflection camera mirrors the main camera from y 10 to y
		// −10. The refraction camera copies the main camera's rotation.
		Near(new Vector3(0, -10, -10), reflection.position);

		camera.transform.position = new Vector3(0, 20, 0);
		StandIn.Frame(FrameSeconds);
		// The reflection camera stays where it was, because the camera has not entered the water's
		// trigger.
		Near(new Vector3(0, -10, -10), reflection.position);

		Collider cameraCollider = camera.gameObject.AddComponent<Collider>();
		// While the camera is inside the trigger the reflection follows it: y 20 mirrors to −20,
		// and a pitch of 30° becomes 360 − 30 = 330°.
		go.SendMessage("OnTriggerEnter", cameraCollider);
		camera.transform.rotation = Quaternion.Euler(30, 0, 0);
		StandIn.Frame(FrameSeconds);
		Near(new Vector3(0, -20, 0), reflection.position);
		Assert.Equal(330.0f, reflection.eulerAngles.x, 2);
		// After the camera leaves the trigger, the reflection stops following it.
		go.SendMessage("OnTriggerExit", cameraCollider);
		camera.transform.position = new Vector3(0, 5, 0);
		StandIn.Frame(FrameSeconds);
		Near(new Vector3(0, -20, 0), reflection.position);
	}

	/// <summary>
	/// Exposes the effect's material so the test can read the value passed to it.
	/// </summary>
	private class ColorShiftProbe : ColorShiftEffect
	{
		public Material Material { get { return material; } }
	}

	[Fact]
	public void ColorShiftPassesItsIntensityToItsMaterialEachFrame()
	{
		ColorShiftProbe shift = Make<ColorShiftProbe>("Camera");
		shift.intensity = 1.5f;
		StandIn.Frame(FrameSeconds);
		Assert.Equal(1.5f, shift.Material.GetFloat("_Intensity"));
	}
}
