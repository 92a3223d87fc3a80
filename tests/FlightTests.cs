/*
 * Tests flight. Scenes.PlayerOnPath builds a player plane on a straight path, with a camera and a
 * HUD. Input components write to the static InputParams, which the PlaneController reads one frame
 * later. The tests also cover the speed-boost gauge, pickups, collision damage with crash and
 * respawn, the pre-race intro orbit, and the stopwatches. Each test sets buttons and axes on
 * StandIn, then advances time a whole frame at a time.
 */
using UnityEngine;
using Xunit;

public class FlightTests : TestBase
{
	[Fact]
	public void InputsSpeedTurnClimbCapAndWidenTheView()
	{
		InputGamepad pad = Make<InputGamepad>("Gamepad");
		pad.mBoostGaugeFullGo = new GameObject("GaugeFull");
		PlaneController plane = Scenes.PlayerOnPath();
		Camera.main.GetComponent<CameraFollow>().enabled = false;

		StandIn.SetButton("Accelerate", true);
		Frames(20);
		// The plane reads the input its player controller set in the previous frame: one frame
		// eases toward the middle speed, then 19 frames accelerate.
		float expected = Mathf.Lerp(0.0f, 5.0f, 0.05f) + 19 * plane.mAcceleration * FrameSeconds;
		// Lerp(0,5,0.05) is 0.25, so the expected speed is 0.25 plus 19 steps of mAcceleration
		// times the frame time, compared to three decimal places.
		Assert.Equal(expected, plane.CurrentSpeed, 3);
		Assert.True(plane.transform.position.z > 100.0f);
		Assert.True(Camera.main.fieldOfView > 60.0f);

		StandIn.SetButton("Accelerate", false);
		StandIn.SetButton("Brake", true);
		Frames(3);
		// Because of the one-frame input lag, the first of these three frames still accelerates
		// and the next two brake.
		Assert.Equal(expected + plane.mAcceleration * FrameSeconds - 2 * plane.mBrake * FrameSeconds, plane.CurrentSpeed, 3);
		StandIn.SetButton("Brake", false);

		// The flap finds a bone by name and rotates it about the forward axis, between -20 and 30.
		var flap = new PlaneController.Flap { mBoneName = "Aileron", mRotationAxis = Vector3.forward, mRotationRange = new Vector2(-20, 30) };
		Scenes.Child(plane.gameObject, "Aileron");
		plane.mFlapControllers = new[] { new PlaneController.FlapController { mType = PlaneController.FlapController.eFunctionType.kRoll, mFlaps = new[] { flap } } };
		// Initialize runs after the Aileron child exists; the asserts below then read the flap's
		// mBoneTransform.
		plane.mFlapControllers[0].Initialize(plane.transform);
		StandIn.SetAxis("Horizontal", 1.0f);
		Frames(10);
		// Full right input rolls the plane to a negative angle and turns its heading into the 0 to
		// 180 degree range.
		Assert.True(plane.CurrentRollAngle < -5.0f);
		Assert.True(plane.transform.eulerAngles.y > 0.01f && plane.transform.eulerAngles.y < 180.0f);
		// The flap turns toward range.x for one roll direction and range.y for the other.
		Assert.True(flap.mBoneTransform.localRotation.z < -0.05f);
		// Twenty frames of opposite input are enough to swing the flap from its negative side to
		// its positive side.
		StandIn.SetAxis("Horizontal", -1.0f);
		Frames(20);
		Assert.True(flap.mBoneTransform.localRotation.z > 0.05f);
		StandIn.SetAxis("Horizontal", 0.0f);

		StandIn.SetAxis("Vertical", 1.0f);
		Frames(5);
		Assert.True(plane.CurrentPitchAngle > 1.0f);
		StandIn.SetAxis("Vertical", 0.0f);

		// Placed at height 120, the plane is lower after a single frame.
		plane.transform.position = new Vector3(0, 120, 150);
		StandIn.Frame(FrameSeconds);
		Assert.True(plane.transform.position.y < 120.0f);
	}

	[Fact]
	public void WrongWaySignShowsWhenFacingBackAlongThePath()
	{
		PlaneController plane = Scenes.PlayerOnPath();
		GameObject sign = Helpers.FindTransform("WrongWay", GameObject.Find("Hud").transform).gameObject;
		Frames(2);
		Assert.False(sign.activeSelf);
		// Turning the plane to face back along the path shows the sign within two frames.
		plane.transform.rotation = Quaternion.Euler(0, 180, 0);
		Frames(2);
		Assert.True(sign.activeSelf);
	}

	[Fact]
	public void InputSchemesFillInputParams()
	{
		GameObject gaugeFull = new GameObject("GaugeFull");
		gaugeFull.SetActive(false);

		InputGamepad pad = Make<InputGamepad>("Gamepad");
		pad.mBoostGaugeFullGo = gaugeFull;
		// The axis input of 0.6 is read as 0.72, which is 1.2 times the raw value.
		StandIn.SetAxis("Horizontal", 0.6f);
		StandIn.SetAxis("Vertical", 0.6f);
		StandIn.SetButton("Accelerate", true);
		StandIn.SetButton("Boost", true);
		StandIn.Frame(FrameSeconds);
		Assert.Equal(0.72f, InputParams.Horizontal, 4);
		Assert.Equal(1.0f, InputParams.Acceleration);
		// Boost stays off until the gauge-full object is active, even with the button held.
		Assert.False(InputParams.Boost);
		gaugeFull.SetActive(true);
		StandIn.Frame(FrameSeconds);
		Assert.True(InputParams.Boost);
		// Disabling the scheme clears the value it wrote.
		pad.enabled = false;
		Assert.Equal(0.0f, InputParams.Horizontal);

		// The tilt reading is set once before the component exists and changed again before its
		// first frame, and the asserts fix the result for this pair of readings.
		StandIn.Acceleration = new Vector3(0.1f, 0.7f, 0);
		InputAccelerometer tilt = Make<InputAccelerometer>("Tilt");
		tilt.mAcceleration = Make<UIButton>("Accelerate");
		tilt.mBrake = Make<UIButton>("Brake");
		tilt.mBoost = Make<UIButton>("Boost");
		tilt.mBoostGaugeFullGo = gaugeFull;
		gaugeFull.SetActive(false);
		StandIn.Acceleration = new Vector3(0.2f, 0.5f, 0);
		tilt.mBrake.state = UIButtonColor.State.Pressed;
		StandIn.Frame(FrameSeconds);
		Assert.Equal(0.5f, InputParams.Horizontal, 4);
		Assert.Equal(-1.0f, InputParams.Vertical, 4);
		Assert.Equal(1.0f, InputParams.Brake);
		// While the gauge isn't full the boost button is disabled, so pressing it gives no boost.
		Assert.False(tilt.mBoost.isEnabled);
		tilt.mBoost.state = UIButtonColor.State.Pressed;
		StandIn.Frame(FrameSeconds);
		Assert.False(InputParams.Boost);
		tilt.enabled = false;

		Camera uiCamera = Make<Camera>("UiCamera");
		InputTouch touch = Make<InputTouch>("Touch");
		touch.mUiCamera = uiCamera;
		touch.mDPadNob = Make<UISprite>("Nob");
		touch.mDPadNob.transform.position = new Vector3(0, 0, 10);
		touch.mDPadBackground = Make<UISprite>("Pad");
		touch.mAcceleration = Make<UIButton>("Accelerate");
		touch.mBrake = Make<UIButton>("Brake");
		touch.mBoost = Make<UIButton>("Boost");
		touch.mBoostGaugeFullGo = gaugeFull;
		gaugeFull.SetActive(true);
		// The touch sits 20 pixels right of the screen centre at centre height, so only the
		// horizontal value moves: 0.52, with the nob drawn 26 units along x.
		StandIn.Touches.Add(new Touch { position = new Vector2(Screen.width / 2 + 20, Screen.height / 2) });
		touch.OnDPadPressed();
		touch.mBoost.state = UIButtonColor.State.Pressed;
		StandIn.Frame(FrameSeconds);
		Assert.Equal(0.52f, InputParams.Horizontal, 3);
		Assert.Equal(0.0f, InputParams.Vertical, 3);
		Near(new Vector3(26, 0, 0), touch.mDPadNob.transform.localPosition);
		Assert.True(InputParams.Boost);
		// Releasing the pad centres the nob and clears the horizontal input.
		touch.OnDPadReleased();
		StandIn.Frame(FrameSeconds);
		Assert.Equal(0.0f, InputParams.Horizontal);
		Near(Vector3.zero, touch.mDPadNob.transform.localPosition);
	}

	[Fact]
	public void GaugePickupsFillTheGaugeAndATriggerBoostsForTwoSecondsTimesChargeSquared()
	{
		PlaneController plane = Scenes.PlayerOnPath();
		PlaneSpeedBoostGaugeController gauge = plane.GetComponent<PlaneSpeedBoostGaugeController>();
		CameraEffectsMgr effects = Camera.main.GetComponent<CameraEffectsMgr>();
		Collider player = plane.GetComponent<Collider>();
		PickableController pickup = Make<PickableController>("GaugePickup");
		pickup.mType = PickableController.eType.kSpeedGaugePickUp;
		StandIn.Frame(FrameSeconds);

		// One pickup fills the gauge over several frames: the charge effect plays while it fills,
		// and by frame 30 the meter is between 0.35 and 0.4 and the effect has stopped.
		pickup.SendMessage("OnTriggerEnter", player);
		Frames(3);
		Assert.False(plane.EffectManager.GetEffectGo("BoostCharge").GetComponent<ParticleSystem>().isStopped);
		Frames(27);
		Assert.True(gauge.Meter > 0.35f && gauge.Meter < 0.4f);
		Assert.True(plane.EffectManager.GetEffectGo("BoostCharge").GetComponent<ParticleSystem>().isStopped);
		// Three pickups fill the gauge, and the full-gauge effect then plays.
		pickup.SendMessage("OnTriggerEnter", player);
		pickup.SendMessage("OnTriggerEnter", player);
		Frames(30);
		Assert.True(gauge.MeterFull);
		Assert.False(plane.EffectManager.GetEffectGo("BoostFull").GetComponent<ParticleSystem>().isStopped);

		// Triggering a full gauge starts the boost with the long sound and the discharge effect,
		// raises the camera blur and colour shift, and drains the meter.
		gauge.Trigger();
		StandIn.Frame(FrameSeconds);
		Assert.True(plane.IsSpeedBoostActive);
		Assert.False(plane.EffectManager.GetEffectGo("BoostDischarge").GetComponent<ParticleSystem>().isStopped);
		Assert.Equal(PlaneController.BoostActivationSoundLongName, plane.GetComponent<AudioSource>().clip.name);
		Frames(5);
		Assert.True(effects.MotionBlur > 0.3f && effects.MotionBlur < 0.65f);
		Assert.True(Camera.main.GetComponent<ColorShiftEffect>().intensity > 1.0f);
		Assert.True(gauge.Meter < 0.8f);
		// At a full charge of 1 the boost lasts 2 * 1 * 1 = 2 seconds: it is still on after 20
		// frames in total and off after 22.
		Frames(14);
		Assert.True(plane.IsSpeedBoostActive);
		Frames(2);
		Assert.False(plane.IsSpeedBoostActive);
		Frames(10);
		Assert.Equal(0.0f, effects.MotionBlur, 3);
		Assert.Equal(0.0f, Camera.main.GetComponent<ColorShiftEffect>().intensity, 3);

		// Half a gauge boosts for a quarter of the time, with the short sound.
		pickup.SendMessage("OnTriggerEnter", player);
		Frames(30);
		float charge = gauge.Meter;
		gauge.Trigger();
		Frames(1);
		Assert.Equal(PlaneController.BoostActivationSoundShortName, plane.GetComponent<AudioSource>().clip.name);
		// This is the frame after Trigger plus floor(2*charge*charge / frame time) - 1 more
		// frames, which is still inside the boost; the two frames after pass its end.
		Frames((int)Mathf.Floor(2.0f * charge * charge / FrameSeconds) - 1);
		Assert.True(plane.IsSpeedBoostActive);
		Frames(2);
		Assert.False(plane.IsSpeedBoostActive);

		// A charge too small to last one frame drains the gauge at once.
		pickup.SendMessage("OnTriggerEnter", player);
		// After only 2 frames of filling the meter is just above zero.
		Frames(2);
		Assert.True(gauge.Meter > 0.0f);
		gauge.Trigger();
		StandIn.Frame(FrameSeconds);
		Assert.Equal(0.0f, gauge.Meter);
		Assert.DoesNotContain(StandIn.Log, line => line.Contains("out of range"));

		// A second boost restarts the boost time: the first one's end does not cut it short.
		Frames(2);
		// The second message arrives 5 frames after the first; the boost is still on 8 frames
		// after the second and off 3 frames later.
		plane.SendMessage("SpeedBoostMessageDurationBased", 1.0f);
		Frames(5);
		plane.SendMessage("SpeedBoostMessageDurationBased", 1.0f);
		Frames(8);
		Assert.True(plane.IsSpeedBoostActive);
		Frames(3);
		Assert.False(plane.IsSpeedBoostActive);

		// A plane switched off mid-boost comes back unboosted, and the camera effects fall.
		plane.SendMessage("SpeedBoostMessageDurationBased", 1.0f);
		Frames(5);
		// Deactivating and reactivating the object clears the boost, and the camera blur falls
		// back to 0 within 12 frames.
		plane.gameObject.SetActive(false);
		plane.gameObject.SetActive(true);
		Assert.False(plane.IsSpeedBoostActive);
		Frames(12);
		Assert.Equal(0.0f, effects.MotionBlur, 3);
	}

	[Fact]
	public void PickupsBoostRepairFillOnlyForPlanesAndHideForAWhile()
	{
		PlaneController plane = Scenes.PlayerOnPath();
		Collider player = plane.GetComponent<Collider>();
		PickableController ring = Make<PickableController>("Ring");
		ring.mOnCollectActivate = new GameObject("Sparkle");
		ring.mOnCollectActivate.SetActive(false);
		ring.mOnCollectDeactivate = Scenes.Child(ring.gameObject, "RingModel");
		// On collection, mOnCollectActivate is shown, mOnCollectDeactivate is hidden and the
		// collider is disabled for this long; 11 frames later all three are restored.
		ring.mDeActivateForSecs = 1.0f;
		StandIn.Frame(FrameSeconds);

		Collider rock = Make<Collider>("Rock");
		// A collider with no plane on it leaves the pickup untouched.
		ring.SendMessage("OnTriggerEnter", rock);
		Assert.False(ring.mOnCollectActivate.activeSelf);
		Assert.False(plane.IsSpeedBoostActive);

		ring.SendMessage("OnTriggerEnter", player);
		Assert.True(plane.IsSpeedBoostActive);
		Assert.True(ring.mOnCollectActivate.activeSelf);
		Assert.False(ring.mOnCollectDeactivate.activeSelf);
		Assert.False(ring.GetComponent<Collider>().enabled);
		Frames(11);
		Assert.True(ring.mOnCollectDeactivate.activeSelf);
		Assert.True(ring.GetComponent<Collider>().enabled);
		Assert.False(plane.IsSpeedBoostActive);

		// An NPC plane placed ahead and facing the opposite way gives a head-on hit, which damages
		// the player to BodyDamaged1.
		GameObject other = Scenes.Plane("Aircraft01AI", "Npc");
		other.transform.position = new Vector3(0, 10, 110);
		other.transform.rotation = Quaternion.Euler(0, 180, 0);
		other.SetActive(true);
		PlaneCollisionController collisions = plane.GetComponent<PlaneCollisionController>();
		collisions.SendMessage("OnCollisionEnter", new Collision(other, plane.transform.position, Vector3.zero));
		Assert.True(Helpers.FindTransform("BodyDamaged1", plane.transform).gameObject.activeSelf);
		PickableController repair = Make<PickableController>("Repair");
		repair.mType = PickableController.eType.kRepairPickUp;
		// The repair pickup swaps the damaged model back to Body.
		repair.SendMessage("OnTriggerEnter", player);
		Assert.True(Helpers.FindTransform("Body", plane.transform).gameObject.activeSelf);
		Assert.False(Helpers.FindTransform("BodyDamaged1", plane.transform).gameObject.activeSelf);

		// A plane with no damage models shows its intact model when damaged and when repaired.
		GameObject plain = Scenes.Plane("Aircraft02AI", "Npc");
		PlaneCollisionController plainCollisions = plain.GetComponent<PlaneCollisionController>();
		// With empty damage-model names, hits and repairs both leave the intact Body showing.
		plainCollisions.mPlaneGoDamage1Name = plainCollisions.mPlaneGoDamage2Name = "";
		plain.SetActive(true);
		plainCollisions.SendMessage("OnCollisionEnter", new Collision(other, plain.transform.position, Vector3.zero));
		Assert.True(Helpers.FindTransform("Body", plain.transform).gameObject.activeSelf);
		repair = Make<PickableController>("Repair2");
		repair.mType = PickableController.eType.kRepairPickUp;
		repair.SendMessage("OnTriggerEnter", plain.GetComponent<Collider>());
		Assert.True(Helpers.FindTransform("Body", plain.transform).gameObject.activeSelf);
	}

	[Fact]
	public void BumpsDamageAHardHitCrashesAndThePlaneRespawnsRepaired()
	{
		PlaneController plane = Scenes.PlayerOnPath();
		CameraFollow follow = Camera.main.GetComponent<CameraFollow>();
		PlaneCollisionController collisions = plane.GetComponent<PlaneCollisionController>();
		GameObject other = Scenes.Plane("Aircraft01AI", "Npc");
		other.transform.position = new Vector3(0, 10, 110);
		other.transform.rotation = Quaternion.Euler(0, 180, 0);
		other.SetActive(true);
		StandIn.SetButton("Accelerate", true);
		Frames(10);
		plane.transform.position = new Vector3(0, 10, 250);
		// This Collision is reused for every hit, so each result depends on the NPC's rotation at
		// the moment the message is sent.
		Collision headOn = new Collision(other, plane.transform.position, Vector3.zero);

		// Two planes flying alongside only brush past each other.
		other.transform.rotation = plane.transform.rotation;
		collisions.SendMessage("OnCollisionEnter", headOn);
		Assert.True(Helpers.FindTransform("Body", plane.transform).gameObject.activeSelf);
		other.transform.rotation = Quaternion.Euler(0, 180, 0);

		// The first head-on hit shows BodyDamaged1 and leaves the plane moving forward; the second
		// shows BodyDamaged2 and still doesn't crash.
		collisions.SendMessage("OnCollisionEnter", headOn);
		Assert.True(Helpers.FindTransform("BodyDamaged1", plane.transform).gameObject.activeSelf);
		Assert.True(plane.GetComponent<Rigidbody>().velocity.z > 0.0f);
		collisions.SendMessage("OnCollisionEnter", headOn);
		Assert.True(Helpers.FindTransform("BodyDamaged2", plane.transform).gameObject.activeSelf);
		Assert.False(plane.Crashed);

		// The third hit crashes the plane: speed drops to 0, the destroyed model shows, effects
		// and collider are switched off, the explosion plays, and the camera switches to crash
		// mode looking at MainDebris with a non-kinematic rigidbody.
		collisions.SendMessage("OnCollisionEnter", headOn);
		Assert.True(plane.Crashed);
		Assert.Equal(0.0f, plane.CurrentSpeed);
		Assert.True(Helpers.FindTransform("BodyDestroyed", plane.transform).gameObject.activeSelf);
		Assert.False(plane.mEffectsGo.activeSelf);
		Assert.False(plane.GetComponent<Collider>().enabled);
		Assert.False(plane.EffectManager.GetEffectGo("Explosion").GetComponent<ParticleSystem>().isStopped);
		Assert.Equal(CameraFollow.eMode.Crash, follow.Mode);
		Assert.Null(follow.FollowTarget);
		Assert.Equal("MainDebris", follow.LookAtTarget.name);
		Assert.False(follow.GetComponent<Rigidbody>().isKinematic);

		// The plane is still crashed 10 frames later; 28 frames after that it has respawned intact
		// at x and y zero, with the camera following it again.
		Frames(10);
		Assert.True(plane.Crashed);
		Assert.Equal(0.0f, plane.CurrentSpeed);
		Frames(28);
		Assert.False(plane.Crashed);
		Assert.True(Helpers.FindTransform("Body", plane.transform).gameObject.activeSelf);
		Assert.True(plane.GetComponent<Collider>().enabled);
		Assert.Equal(CameraFollow.eMode.Normal, follow.Mode);
		Assert.Same(plane.transform, follow.FollowTarget);
		Assert.Equal(0.0f, plane.transform.position.x, 2);
		Assert.Equal(0.0f, plane.transform.position.y, 2);

		// A hit from anything that is not a plane crashes at once; water gets the splash.
		GameObject lake = new GameObject("Lake");
		lake.layer = LayerMask.NameToLayer("Water");
		// The Water layer on the hit object picks the splash explosion instead of the plain one.
		collisions.SendMessage("OnCollisionEnter", new Collision(lake, plane.transform.position, Vector3.zero));
		Assert.True(plane.Crashed);
		Assert.False(plane.EffectManager.GetEffectGo("ExplosionSplash").GetComponent<ParticleSystem>().isStopped);
	}

	[Fact]
	public void IntroOrbitsUntilStartThenFlightCollisionsCameraAndTimersRun()
	{
		PlaneController plane = Scenes.PlayerOnPath();
		UILabel raceLabel = Make<UILabel>("RaceTime");
		StopWatch raceTimer = raceLabel.gameObject.AddComponent<StopWatch>();
		StopWatch lapTimer = Make<UILabel>("LapTime").gameObject.AddComponent<StopWatch>();
		// Both timers start disabled; the intro switches them on when the race starts.
		raceTimer.enabled = lapTimer.enabled = false;
		RaceIntroController intro = Make<RaceIntroController>("Intro");
		intro.mRaceTimer = raceTimer;
		intro.mLapTimer = lapTimer;
		CameraFollow follow = Camera.main.GetComponent<CameraFollow>();
		Frames(3);

		Assert.False(plane.enabled);
		Assert.False(plane.GetComponent<PlaneCollisionController>().enabled);
		Assert.False(follow.enabled);
		// During the intro the plane, its collisions and the follow camera are off, and the camera
		// orbits at distance 10; holding Accelerate for 5 frames brings it in to 7.
		Assert.Equal(10.0f, (Camera.main.transform.position - plane.transform.position).magnitude, 2);
		StandIn.SetButton("Accelerate", true);
		Frames(5);
		Assert.Equal(7.0f, (Camera.main.transform.position - plane.transform.position).magnitude, 2);
		StandIn.SetButton("Accelerate", false);

		// Pressing Start ends the intro and turns flight, collisions and the follow camera back
		// on.
		StandIn.SetButton("Start", true);
		StandIn.Frame(FrameSeconds);
		Assert.False(intro.enabled);
		Assert.True(plane.enabled);
		Assert.True(plane.GetComponent<PlaneCollisionController>().enabled);
		Assert.True(follow.enabled);
		Frames(12);
		Assert.True(Camera.main.transform.position.z < plane.transform.position.z);
		Assert.True(Camera.main.transform.position.y > plane.transform.position.y);
		// After 12 frames the race timer reads 1.2 and its label shows "00:01:20".
		Assert.Equal(1.2f, raceTimer.Lap(), 3);
		Assert.Equal("00:01:20", raceLabel.text);
		raceTimer.StopTimer();
		Frames(5);
		// Once stopped, the race timer holds 1.2, while the lap timer keeps running to 1.7.
		Assert.Equal(1.2f, raceTimer.Lap(), 3);
		Assert.Equal(1.7f, lapTimer.Lap(), 3);
	}
}
