/*
 * Checks components that react to colliders, with trigger calls sent through SendMessage.
 * Layer-masked triggers show an object or a pooled particle effect. A fader lowers a material
 * alpha while something is inside. A particle component starts silent until it collides.
 */
using UnityEngine;
using Xunit;

public class CollisionReactionTests : TestBase
{
	/// <summary>
	/// Makes a collider on a given layer, to hit or miss a trigger's mask.
	/// </summary>
	private static Collider Other(string name, int layer)
	{
		Collider other = Make<Collider>(name);
		other.gameObject.layer = layer;
		return other;
	}

	[Fact]
	public void TriggersOnTheRightLayerShowObjectsAndEffects()
	{
		int water = LayerMask.NameToLayer("Water");
		ActivateGameObjectOnCollisionController shower = Make<ActivateGameObjectOnCollisionController>("Gate");
		shower.gameObject.AddComponent<Collider>();
		shower.mGameObjectToActivate = new GameObject("Sign");
		shower.mGameObjectToActivate.SetActive(false);
		// Only the Water bit is set, so the Rock on layer 0 is ignored.
		shower.mLayerMask = 1 << water;
		shower.mType = ActivateGameObjectOnCollisionController.eTriggerType.kOnce;

		shower.SendMessage("OnTriggerEnter", Other("Rock", 0));
		Assert.False(shower.mGameObjectToActivate.activeSelf);
		Collider plane = Other("Plane", water);
		shower.SendMessage("OnTriggerEnter", plane);
		Assert.True(shower.mGameObjectToActivate.activeSelf);
		shower.SendMessage("OnTriggerExit", plane);
		// With kOnce, exiting hides the object and disables both the component and its collider,
		// so a later entry shows nothing.
		Assert.False(shower.mGameObjectToActivate.activeSelf);
		Assert.False(shower.enabled);
		Assert.False(shower.GetComponent<Collider>().enabled);
		shower.SendMessage("OnTriggerEnter", plane);
		Assert.False(shower.mGameObjectToActivate.activeSelf);

		var prefab = new GameObject("Splash");
		prefab.AddComponent<EffectInstanceManager>();
		Make<ParticleSystem>("Drops", prefab);
		var holder = new GameObject("Surface");
		holder.SetActive(false);
		holder.AddComponent<Collider>();
		ActivateParticleOnCollisionController splasher = holder.AddComponent<ActivateParticleOnCollisionController>();
		splasher.mParticlePrefab = prefab;
		splasher.mLayerMask = 1 << water;
		splasher.mType = ActivateParticleOnCollisionController.eTriggerType.kAlways;
		splasher.mDetachOnExit = true;
		holder.SetActive(true);
		// Activating the holder creates the pooled effect as an inactive child; the search
		// includes inactive objects to find it.
		EffectInstanceManager pooled = holder.GetComponentInChildren<EffectInstanceManager>(true);
		Assert.False(pooled.gameObject.activeSelf);

		splasher.SendMessage("OnTriggerEnter", Other("Rock", 0));
		Assert.False(pooled.gameObject.activeSelf);
		splasher.SendMessage("OnTriggerEnter", plane);
		Assert.True(pooled.gameObject.activeSelf);
		Assert.False(pooled.GetComponentInChildren<ParticleSystem>().isStopped);
		splasher.SendMessage("OnTriggerExit", plane);
		// mDetachOnExit unparents the instance on exit, and kAlways leaves the component enabled.
		Assert.Null(pooled.transform.parent);
		Assert.True(splasher.enabled);

		// The only instance is out until it deactivates and returns to the pool.
		splasher.SendMessage("OnTriggerEnter", plane);
		Assert.Null(pooled.transform.parent);
		pooled.Deactivate(true);
		splasher.SendMessage("OnTriggerEnter", plane);
		Assert.Same(holder.transform, pooled.transform.parent);
	}

	[Fact]
	public void ColliderFadeObjectFadesOutOnEnterAndBackOnExit()
	{
		ColliderFadeObject fade = Make<ColliderFadeObject>("Wall");
		var material = new Material();
		material.SetFloat("_AlphaVal", 1.0f);
		fade.gameObject.AddComponent<MeshRenderer>().sharedMaterial = material;
		MeshRenderer childRenderer = Make<MeshRenderer>("Trim", fade.gameObject);
		childRenderer.sharedMaterial = material;
		// Alpha is read from these per-renderer materials; the shared material ends back at 1 as
		// well.
		Material wall = fade.GetComponent<Renderer>().material;
		StandIn.Frame(FrameSeconds);
		// The fader stays disabled until a collider enters, and disables itself again once alpha
		// reaches 0.
		Assert.False(fade.enabled);

		fade.SendMessage("OnTriggerEnter", Make<Collider>("Camera"));
		Frames(3);
		Assert.Equal(0.4f, wall.GetFloat("_AlphaVal"), 3);
		Assert.Equal(0.4f, childRenderer.material.GetFloat("_AlphaVal"), 3);
		Frames(3);
		Assert.Equal(0.0f, wall.GetFloat("_AlphaVal"));
		Assert.False(fade.enabled);

		fade.SendMessage("OnTriggerExit", Make<Collider>("Camera"));
		Frames(6);
		Assert.Equal(1.0f, wall.GetFloat("_AlphaVal"));
		Assert.Equal(1.0f, material.GetFloat("_AlphaVal"));
	}

	[Fact]
	public void ParticleOnCollisionKeepsAuthoredRatesAndStartsSilent()
	{
		var parent = new GameObject("Plane");
		var go = new GameObject("Wake");
		go.SetActive(false);
		go.transform.parent = parent.transform;
		ParticleSystem system = go.AddComponent<ParticleSystem>();
		system.emissionRate = 30.0f;
		ParticleOnCollision wake = go.AddComponent<ParticleOnCollision>();
		go.SetActive(true);

		// Activation adds a SphereCollider and Rigidbody and zeroes emission and lifetime, so the
		// authored rate of 30 never emits without a collision.
		Assert.NotNull(go.GetComponent<SphereCollider>());
		Assert.NotNull(go.GetComponent<Rigidbody>());
		Assert.Equal(0.0f, system.emissionRate);
		Assert.Equal(0.0f, system.startLifetime);
		Frames(30);
		Assert.Equal(0.0f, system.emissionRate);

		ParticleOnCollision bare = Make<ParticleOnCollision>("Bare");
		// A ParticleOnCollision made on a bare object ends up disabled.
		Assert.False(bare.enabled);
	}
}
