/*
 * Tests the effect pool. An EffectManager turns each EffectRecord into a pool of instances,
 * parents them to a named attach point, and plays them through Emit, EmitDetached and Stop.
 * Animation-event messages sent to a BaseEventHandler on a child object reach the manager on its
 * parent. EffectInstanceManager and LegacyActivateableEffectAdapter drive legacy ParticleEmitter
 * effects. Each test advances time with StandIn.Frame and checks errors by reading StandIn.Log.
 */
using UnityEngine;
using Xunit;

public class EffectsTests : TestBase
{
	/// <summary>
	/// Gives the prefab a ParticleSystem on its root and another on a child named Sparks, so a test
	/// can check the root system and the child system separately.
	/// </summary>
	private static GameObject ShurikenPrefab(string name)
	{
		var prefab = new GameObject(name);
		prefab.AddComponent<ParticleSystem>();
		Make<ParticleSystem>("Sparks", prefab);
		return prefab;
	}

	[Fact]
	public void PooledEffectsEmitAtAttachPointRecycleStopAndAnswerAnimationEvents()
	{
		var plane = new GameObject("Plane");
		plane.transform.position = new Vector3(10, 0, 0);
		GameObject exhaust = Make<Transform>("Exhaust", plane).gameObject;
		exhaust.transform.localPosition = new Vector3(0, 0, -2);
		EffectManager effects = plane.AddComponent<EffectManager>();
		// The pool holds two instances on the Exhaust child, each raised by Offset when emitted.
		effects.Effects = new[] { new EffectRecord { Name = "Boost", EffectGoPrefab = ShurikenPrefab("BoostFx"), NumEffectsInPool = 2, AttachPointName = "Exhaust", Offset = new Vector3(0, 1, 0) } };
		BaseEventHandler handler = Make<BaseEventHandler>("Model", plane);
		// This first frame lets the manager build its pools and stop each instance, and every
		// assert below depends on that.
		StandIn.Frame(FrameSeconds);

		// GetEffectGo returns the instance the next Emit will use, so the test can inspect it
		// before it plays.
		GameObject first = effects.GetEffectGo("Boost");
		Assert.Same(exhaust.transform, first.transform.parent);
		Assert.True(first.GetComponent<ParticleSystem>().isStopped);

		effects.Emit("Boost");
		// The plane at (10,0,0) plus Exhaust's local (0,0,-2) gives (10,0,-2), and the (0,1,0)
		// offset lifts this to (10,1,-2).
		Assert.Equal(new Vector3(10, 1, -2), first.transform.position);
		Assert.False(first.GetComponent<ParticleSystem>().isStopped);
		Assert.False(first.GetComponent<ParticleSystem>().loop);
		// After one Emit the next instance comes up; with a pool of two, the following Emit wraps
		// back to the first.
		GameObject second = effects.GetEffectGo("Boost");
		Assert.NotSame(first, second);
		effects.Emit("Boost", true);
		Assert.Same(first, effects.GetEffectGo("Boost"));

		// Passing true stops every instance in the pool, not only the current one, and also
		// switches off emission.
		effects.Stop("Boost", true);
		foreach (GameObject go in new[] { first, second })
		{
			Assert.True(go.GetComponent<ParticleSystem>().isStopped);
			Assert.False(go.GetComponent<ParticleSystem>().enableEmission);
		}

		// The start event plays the effect looping, and the loop flag reaches the child Sparks
		// system as well.
		handler.SendMessage("OnEffectStartEvent", "Boost");
		Assert.False(first.GetComponent<ParticleSystem>().isStopped);
		Assert.True(first.transform.GetChild(0).GetComponent<ParticleSystem>().loop);
		handler.SendMessage("OnEffectDetachEvent", "Boost");
		Assert.Null(first.transform.parent);
	}

	[Fact]
	public void DetachedEmitsUnknownNamesAndChildManagers()
	{
		// Each record covers one edge case: a prefab with no particle system, attach-point names
		// that are empty or missing, a record with no prefab, and a negative pool size.
		EffectManager child = Make<EffectManager>("Child");
		child.Effects = new[]
		{
			new EffectRecord { Name = "Bare", EffectGoPrefab = new GameObject("BareFx"), AttachPointName = "Child", DetachFromPointAtEmit = true },
			new EffectRecord { Name = "Smoke", EffectGoPrefab = ShurikenPrefab("SmokeFx"), AttachPointName = "" },
			new EffectRecord { Name = "Broken", AttachPointName = "" },
			new EffectRecord { Name = "Spark", EffectGoPrefab = ShurikenPrefab("SparkFx"), NumEffectsInPool = -1, AttachPointName = "" },
		};
		EffectManager parent = Make<EffectManager>("Parent");
		// PlayAutomatically starts Hit once setup is done, even though its attach point can't be
		// found.
		parent.Effects = new[] { new EffectRecord { Name = "Hit", EffectGoPrefab = ShurikenPrefab("HitFx"), AttachPointName = "Missing", PlayAutomatically = true } };
		// Names the parent doesn't have are passed on to this child manager, as the Smoke and
		// Nothing emits below show.
		parent.Child = child;
		StandIn.Frame(FrameSeconds);

		Assert.Contains("Error: Couldn't locate effect attach point 'Missing", StandIn.Log);
		// A record without a prefab is logged once and left out; the records after it are still
		// stopped, and a pool below 1 holds one effect.
		Assert.Single(StandIn.Log, line => line.Contains("Prefab missing for effect: Broken"));
		// With a pool size of -1 the pool holds a single instance, so Emit keeps returning the
		// same object.
		GameObject spark = child.GetEffectGo("Spark");
		Assert.True(spark.GetComponent<ParticleSystem>().isStopped);
		child.Emit("Spark");
		Assert.False(spark.GetComponent<ParticleSystem>().isStopped);
		Assert.Same(spark, child.GetEffectGo("Spark"));
		// Broken was left out of the pool, so emitting it is reported as an unknown name.
		child.Emit("Broken");
		Assert.Contains("Error: Effect with name Broken not found!", StandIn.Log);
		Assert.False(parent.GetEffectGo("Hit").GetComponent<ParticleSystem>().isStopped);

		parent.Emit("Smoke", true);
		Assert.False(child.GetEffectGo("Smoke").GetComponent<ParticleSystem>().isStopped);
		Assert.True(child.GetEffectGo("Smoke").GetComponent<ParticleSystem>().loop);
		child.Stop("Smoke");
		parent.Emit("Nothing");
		Assert.Contains("Error: Effect with name Nothing not found!", StandIn.Log);

		// EmitDetached places the instance at the given world position instead of at an attach
		// point.
		child.EmitDetached("Smoke", new Vector3(1, 2, 3), Quaternion.identity);
		Assert.Equal(new Vector3(1, 2, 3), child.GetEffectGo("Smoke").transform.position);

		// A prefab with no effect component is pooled, stopped and emitted to detach without failing.
		Assert.Contains(StandIn.Log, line => line.Contains("IActivateable Effect component not found for effect gameobject BareFx"));
		child.Emit("Bare");
		Assert.DoesNotContain(StandIn.Log, line => line.StartsWith("Exception"));

		// Disabling the manager stops Hit, which was started automatically, and enabling it starts
		// Hit again.
		parent.enabled = false;
		Assert.True(parent.GetEffectGo("Hit").GetComponent<ParticleSystem>().isStopped);
		parent.enabled = true;
		Assert.False(parent.GetEffectGo("Hit").GetComponent<ParticleSystem>().isStopped);

		GameObject smoke = child.GetEffectGo("Smoke");
		// Destroying the child's object takes its pooled instances with it once a frame has
		// passed; a destroyed Unity object then converts to false.
		Object.Destroy(child.gameObject);
		StandIn.Frame(FrameSeconds);
		Assert.False(smoke);
	}

	[Fact]
	public void EffectInstanceManagerActivatesLegacyEmittersAndClearsItselfWhenDone()
	{
		// The prefab starts inactive, so Activate must switch it on as well as start its emitter.
		var prefab = new GameObject("Flash");
		prefab.SetActive(false);
		EffectInstanceManager effect = prefab.AddComponent<EffectInstanceManager>();
		ParticleEmitter emitter = Make<ParticleEmitter>("Emitter", prefab);
		int deactivated = 0;
		effect.OnDeactivateListener = e => ++deactivated;

		effect.Activate();
		Assert.True(emitter.emit);
		Assert.True(effect.IsActive);
		// The effect is still live after 5 frames and has switched itself off by 11, disabling
		// itself and its emitter and calling the listener exactly once.
		Frames(5);
		Assert.True(prefab.activeSelf);
		Frames(6);
		Assert.False(prefab.activeSelf);
		Assert.False(effect.enabled);
		Assert.Equal(1, deactivated);
		Assert.False(emitter.enabled);

		// A pooled instance is made from this prefab and driven by the manager, not activated
		// directly.
		var fresh = new GameObject("Glow");
		fresh.AddComponent<EffectInstanceManager>();
		Make<ParticleEmitter>("Emitter", fresh);
		EffectManager manager = Make<EffectManager>("Manager");
		manager.Effects = new[] { new EffectRecord { Name = "Flash", EffectGoPrefab = fresh, AttachPointName = "" } };
		BaseEventHandler handler = Make<BaseEventHandler>("Model", manager.gameObject);
		StandIn.Frame(FrameSeconds);
		manager.Emit("Flash");
		GameObject pooled = manager.GetEffectGo("Flash");
		Assert.True(pooled.activeSelf);
		Assert.True(pooled.GetComponent<EffectInstanceManager>().IsActive);

		// Started looping by an animation event, it plays until the end event stops it.
		handler.SendMessage("OnEffectStartEvent", "Flash");
		// A looped instance stays active well past a single play's lifetime.
		Frames(20);
		Assert.True(pooled.activeSelf && pooled.GetComponent<EffectInstanceManager>().IsActive);
		handler.SendMessage("OnEffectEndEvent", "Flash");
		StandIn.Frame(FrameSeconds);
		Assert.False(pooled.activeSelf);
	}

	[Fact]
	public void LegacyAdapterEmitsLoopsAndStops()
	{
		// The child emitter starts disabled and the root isn't emitting, so Activate(true) has to
		// switch on both.
		ParticleEmitter root = Make<ParticleEmitter>("Root");
		ParticleEmitter child = Make<ParticleEmitter>("Child", root.gameObject);
		child.enabled = false;
		root.emit = false;
		var adapter = new LegacyActivateableEffectAdapter(root);

		adapter.Activate(true);
		Assert.True(root.emit && child.emit && child.enabled);
		adapter.Deactivate(true);
		Assert.False(root.emit || child.emit);
		root.transform.parent = new GameObject("Holder").transform;
		adapter.Detach();
		Assert.Null(root.transform.parent);
	}
}
