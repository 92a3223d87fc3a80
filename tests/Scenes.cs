/*
 * Objects are made inactive, given their fields and only then activated, so their components start
 * with those fields set. Plane leaves activation to its caller, and PlayerOnPath combines the
 * other builders into the usual race setup.
 */
using UnityEngine;

// Builds objects as the race scenes hold them: the main camera, the path, the plane manager and planes.
public static class Scenes
{
	public static Camera MainCamera()
	{
		var go = new GameObject("Main Camera");
		// Tagged MainCamera, and it carries the follow and effect components that the scenes hold.
		go.tag = "MainCamera";
		Camera camera = go.AddComponent<Camera>();
		go.AddComponent<CameraFollow>();
		go.AddComponent<ColorShiftEffect>();
		go.AddComponent<CameraEffectsMgr>();
		return camera;
	}

	// Straight curves along +z through the given z values, with control points at thirds.
	public static PathController StraightPath(params float[] z)
	{
		var go = new GameObject("Path");
		go.SetActive(false);
		go.tag = "Path";
		PathController path = go.AddComponent<PathController>();
		// Needs at least two z values; a single value gives an empty curve array. For 0, 300 and
		// 600, the first curve runs from 0 to 300 with control points at 100 and 200.
		path.mCurves = new PathController.Bezier[z.Length - 1];
		for (int i = 0; i + 1 < z.Length; ++i)
		{
			float third = (z[i + 1] - z[i]) / 3.0f;
			// Bezier takes the start, then the end, then the two control points.
			path.mCurves[i] = new PathController.Bezier(new Vector3(0, 0, z[i]), new Vector3(0, 0, z[i + 1]), new Vector3(0, 0, z[i] + third), new Vector3(0, 0, z[i] + 2 * third));
		}
		go.SetActive(true);
		return path;
	}

	public static PlaneManager PlaneManager()
	{
		PlaneManager manager = new GameObject("PlaneManager").AddComponent<PlaneManager>();
		manager.tag = "PlaneManager";
		return manager;
	}

	private static GameObject EffectPrefab(string name)
	{
		var prefab = new GameObject(name + "Prefab");
		prefab.AddComponent<ParticleSystem>();
		return prefab;
	}

	private static EffectRecord Effect(string name)
	{
		// Each effect gets its own prefab with a ParticleSystem and an empty attach-point name.
		return new EffectRecord { Name = name, EffectGoPrefab = EffectPrefab(name), AttachPointName = "" };
	}

	// An inactive plane with its models, effects, sounds and controllers; the caller activates it.
	public static GameObject Plane(string name, string tag)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		go.tag = tag;
		go.AddComponent<Rigidbody>();
		go.AddComponent<BoxCollider>();
		// The boost sound clips are named by PlaneController's constants.
		go.AddComponent<AudioManager>().mClips = new[] { new AudioClip { name = PlaneController.BoostActivationSoundShortName }, new AudioClip { name = PlaneController.BoostActivationSoundLongName } };
		// Six effects, FireWorks among them, which the race test expects to be playing on the
		// player's plane at the finish.
		go.AddComponent<EffectManager>().Effects = new[] { Effect("BoostCharge"), Effect("BoostFull"), Effect("BoostDischarge"), Effect("Explosion"), Effect("ExplosionSplash"), Effect("FireWorks") };

		PlaneController plane = go.AddComponent<PlaneController>();
		plane.mFlapControllers = new PlaneController.FlapController[0];
		plane.mAccelerateTrailParticleSystems = plane.mBoostTrailParticleSystems = new ParticleSystem[0];
		plane.mAccelerateParticleSystems = plane.mBoostParticleSystems = new ParticleSystem[0];
		plane.mEffectsGo = Child(go, "Effects");

		Child(go, "Body");
		// The damaged and destroyed bodies start hidden; the wreck's MainDebris has a Rigidbody to
		// take the explosion force.
		Child(go, "BodyDamaged1").SetActive(false);
		Child(go, "BodyDamaged2").SetActive(false);
		GameObject wreck = Child(go, "BodyDestroyed");
		wreck.SetActive(false);
		Child(wreck, "MainDebris").AddComponent<Rigidbody>();
		PlaneCollisionController collisions = go.AddComponent<PlaneCollisionController>();
		collisions.mPlaneGoName = "Body";
		collisions.mPlaneGoDamage1Name = "BodyDamaged1";
		collisions.mPlaneGoDamage2Name = "BodyDamaged2";
		collisions.mPlaneGoDestroyedName = "BodyDestroyed";
		collisions.mPlaneGoMainBodyDebrisName = "MainDebris";
		collisions.mExplosionForce = 10.0f;
		collisions.mDisableOnCollision = new[] { plane.mEffectsGo };

		go.AddComponent<PathNavigator>();
		go.AddComponent<PlaneSpeedBoostGaugeController>();
		// This location points at the Hud/WrongWay object that PlayerOnPath creates.
		go.AddComponent<PlayerPlaneController>().mWrongWayUiGoLocation = new Helpers.TransformLocationInfo { TransformRootActiveName = "Hud", TransformToFindName = "WrongWay" };
		go.AddComponent<AIPlaneController>();
		// Only a Player-tagged plane starts with the player controller on; any other tag starts
		// with the AI controller.
		go.GetComponent<PlayerPlaneController>().enabled = tag == "Player";
		go.GetComponent<AIPlaneController>().enabled = tag != "Player";
		return go;
	}

	public static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		// As a child, the new object follows its parent's active state.
		go.transform.parent = parent.transform;
		return go;
	}

	// The camera, a 600-unit straight path, the manager, a HUD with a wrong-way sign and the player's plane on the path.
	public static PlaneController PlayerOnPath()
	{
		MainCamera();
		StraightPath(0, 300, 600);
		PlaneManager();
		// The wrong-way sign starts hidden.
		Child(new GameObject("Hud"), "WrongWay").SetActive(false);
		GameObject player = Plane("Aircraft01", "Player");
		// The player starts 100 units along the 600-unit path.
		player.transform.position = new Vector3(0, 10, 100);
		player.SetActive(true);
		return player.GetComponent<PlaneController>();
	}
}
