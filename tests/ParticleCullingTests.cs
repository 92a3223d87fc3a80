/*
 * Tests culling: emitters under a ShurikenParticleSystemManager are switched off far from the main
 * camera, switched on near it, and have their emission rate scaled down with distance.
 */
using UnityEngine;
using Xunit;

public class ParticleCullingTests : TestBase
{
	[Fact]
	public void FarEmittersSwitchOffNearOnesOnAndEmissionFadesWithDistance()
	{
		Camera camera = Make<Camera>("Camera");
		camera.tag = "MainCamera";
		ShurikenParticleSystemManager manager = Make<ShurikenParticleSystemManager>("Level");
		var emitters = new ShurikenOffscreenAutoPause[3];
		// The emitters start 250, 2000 and 100 units from the camera, which sits at the origin.
		float[] distances = { 250.0f, 2000.0f, 100.0f };
		for (int i = 0; i < 3; ++i)
		{
			var go = new GameObject("Emitter" + i);
			go.transform.parent = manager.transform;
			go.transform.position = new Vector3(0, 0, distances[i]);
			go.AddComponent<ParticleSystem>().emissionRate = 100.0f;
			emitters[i] = go.AddComponent<ShurikenOffscreenAutoPause>();
		}
		// The third emitter starts inactive and is moved to 500, and it is still switched on, so
		// inactive emitters are tracked too.
		emitters[2].gameObject.SetActive(false);
		emitters[2].transform.position = new Vector3(0, 0, 500);

		Frames(30);
		Assert.True(emitters[0].gameObject.activeSelf);
		Assert.False(emitters[1].gameObject.activeSelf);
		Assert.True(emitters[2].gameObject.activeSelf);
		// At 250 units the base rate of 100 is scaled to 85.
		Assert.Equal(85.0f, emitters[0].GetComponent<ParticleSystem>().emissionRate, 3);

		// Moving the camera puts the first emitter 2250 units away, so it switches off.
		camera.transform.position = new Vector3(0, 0, -2000);
		Frames(30);
		Assert.False(emitters[0].gameObject.activeSelf);
	}
}
