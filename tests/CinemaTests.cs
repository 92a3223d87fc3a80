/*
 * Plays cinematics built from typed clips and checks the state each clip leaves behind. Clip<T>
 * wraps a configured clip of type T in a DerivedCinemaClip, and Cinema puts such clips on a
 * CinemaController. Each test starts the cinema by trigger or PlayCinema and steps frames. It then
 * inspects CinemaManager, time scale, camera effects, and the objects the clips move, spawn,
 * animate or toggle. Further cases cover skipping, pausing from the attract and in-race menus, and
 * the descriptor registry.
 */
using System;
using UnityEngine;
using Xunit;

public class CinemaTests : TestBase
{
	/// <summary>
	/// SetClipType must come before GetClip&lt;T&gt; so the wrapper holds a T; the clip is named
	/// after its type and setup, if any, runs last to fill its own fields.
	/// </summary>
	private static DerivedCinemaClip Clip<T>(int startFrame, int duration, Action<T> setup = null) where T : CinemaClipBase
	{
		var derived = new DerivedCinemaClip();
		derived.SetClipType(typeof(T));
		T clip = derived.GetClip<T>();
		clip.Name = typeof(T).Name;
		clip.StartFrame = startFrame;
		clip.Duration = duration;
		if (setup != null) setup(clip);
		return derived;
	}

	private static CinemaController Cinema(params DerivedCinemaClip[] clips)
	{
		CinemaController cinema = Make<CinemaController>("Cinema");
		cinema.CinemaName = "Intro";
		cinema.Clips = clips;
		return cinema;
	}

	/// <summary>
	/// Wraps a scene object as a clip reference; the follow clip below instead gives a name, since
	/// its target exists only after the spawn clip runs.
	/// </summary>
	private static CinemaObject Ref(GameObject go)
	{
		return new CinemaObject { Object = go };
	}

	[Fact]
	public void ATriggeredCinemaRunsItsClipsInTime()
	{
		CameraEffectsMgr effects = Scenes.MainCamera().GetComponent<CameraEffectsMgr>();
		GameObject actor = new GameObject("Actor");
		CinemaController cinema = Cinema(
			Clip<CinemaFadeScreenClip>(0, 60, c => c.FadeMode = CinemaFadeScreenClip.FadeType.FadeTo),
			Clip<CinemaWarpToTransformClip>(30, 1, c => { c.Actor = Ref(actor); c.TargetPosition = new Vector3(5, 6, 7); c.TargetRotation = new Vector3(0, 90, 0); }),
			Clip<CinemaScaleTimeClip>(0, 60, c => c.TimeScaleCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0.5f))));
		CinemaTriggerController trigger = Make<CinemaTriggerController>("Trigger");
		trigger.mCinematic = cinema;
		StandIn.Frame(FrameSeconds);
		Assert.False(CinemaManager.IsCinemaPlaying);

		// A collider named Player entering starts the cinema at once, before any frame passes.
		trigger.SendMessage("OnTriggerEnter", Make<Collider>("Player"));
		Assert.True(CinemaManager.IsCinemaPlaying);
		Frames(9);
		// The warp clip starts at cinema frame 30, so the actor is still at the origin here.
		Assert.Equal(Vector3.zero, actor.transform.position);
		StandIn.Frame(FrameSeconds);
		GUITexture overlay = cinema.GetComponentInChildren<GUITexture>();
		Assert.Same(CinemaManager.GetFadeTexture(), overlay.texture);
		Assert.Equal(0.25f, overlay.color.a, 2);
		// A time scale of 0.75 lies halfway along the curve from 1 to 0.5, with the fade overlay
		// partly drawn and the vignette on.
		Assert.Equal(0.75f, Time.timeScale, 2);
		Assert.True(effects.VignetteEnabled);
		StandIn.Frame(FrameSeconds);
		Near(new Vector3(5, 6, 7), actor.transform.position);
		Assert.Equal(90.0f, actor.transform.eulerAngles.y, 2);

		Frames(10);
		// After the clips end, the overlay is removed, the cinema stops, time scale returns to 1
		// and the vignette turns off.
		Assert.False(cinema.GetComponentInChildren<GUITexture>());
		Assert.False(CinemaManager.IsCinemaPlaying);
		Assert.Equal(1.0f, Time.timeScale);
		Assert.False(effects.VignetteEnabled);

		// Entered again while it plays, the cinema restarts with one overlay, gone at its end.
		trigger.SendMessage("OnTriggerEnter", Make<Collider>("Player"));
		Frames(5);
		trigger.SendMessage("OnTriggerEnter", Make<Collider>("Player"));
		StandIn.Frame(FrameSeconds);
		Assert.Single(cinema.GetComponentsInChildren<GUITexture>());
		Frames(70);
		Assert.False(CinemaManager.IsCinemaPlaying);
		Assert.Empty(cinema.GetComponentsInChildren<GUITexture>());

		// Aborted halfway, as the menus do, the cinema gives back normal time and no vignette.
		trigger.SendMessage("OnTriggerEnter", Make<Collider>("Player"));
		Frames(10);
		Assert.True(Time.timeScale < 1.0f && effects.VignetteEnabled);
		CinemaManager.Reset();
		Assert.Equal(1.0f, Time.timeScale);
		Assert.False(effects.VignetteEnabled);
	}

	[Fact]
	public void TheSkipKeyEndsTheCinemaWithEveryClipAtItsEndState()
	{
		GameObject mover = new GameObject("Mover"), follower = new GameObject("Follower"), target = new GameObject("Target"), door = new GameObject("Door");
		target.transform.position = new Vector3(10, 0, 0);
		target.transform.localScale = new Vector3(2, 2, 2);
		AudioSource speaker = Make<AudioSource>("Speaker");
		var prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		GameObject prefab = Scenes.Child(prefabs, "Balloon");
		RenderSettings.fog = false;
		var skipTexture = new Texture2D(64, 32) { name = "Skip" };
		Animation waver = Make<Animation>("Waver");
		// The 900-frame skip clip is live throughout, while most other clips, starting up to frame
		// 150, have not begun when skip is pressed.
		CinemaController cinema = Cinema(
			Clip<CinemaSkipCinemaClip>(0, 900, c => c.SkipButtonTexture = skipTexture),
			Clip<CinemaPlayAnimationClip>(0, 45, c => { c.Actor = Ref(waver.gameObject); c.AnimClip = new AnimationClip { name = "Wave", length = 1.5f }; c.AnimEndAction = CinemaPlayAnimationClip.EndAction.HoldLastFrame; }),
			Clip<CinemaGoToObjectClip>(0, 60, c => { c.Actor = Ref(mover); c.Target = Ref(target); }),
			Clip<CinemaPlaySoundClip>(60, 30, c => { c.Actor = Ref(speaker.gameObject); c.SoundClip = new AudioClip { name = "Cheer" }; }),
			Clip<CinemaSpawnObjectClip>(90, 1, c => { c.PrefabSource = prefab; c.Rename = true; c.NewName = "SpawnedBalloon"; c.Parent = Ref(target); c.Position = Vector3.up; }),
			Clip<CinemaFollowObjectClip>(100, 60, c => { c.Actor = Ref(follower); c.Target = new CinemaObject { Name = "SpawnedBalloon" }; c.Offset = new Vector3(0, 0, -5); }),
			Clip<CinemaObjectCommandClip>(120, 1, c => { c.Actor = Ref(door); c.Command = CinemaObjectCommandClip.CommandType.Deactivate; }),
			Clip<CinemaChangeRenderSettingsClip>(150, 1, c => { c.Fog = true; c.FogColor = Color.red; c.AmbientLight = Color.blue; }));
		cinema.PlayCinema();
		Frames(10);
		AnimationState wave = waver["Wave"];
		// The mover is halfway to the target: x is 5 of 10 and scale 1.5 between 1 and 2.
		Assert.Equal(5.0f, mover.transform.position.x, 2);
		Assert.Equal(1.5f, mover.transform.localScale.x, 2);

		// Holding A for one frame skips: every clip, started or not, jumps to its end state and
		// the cinema stops.
		StandIn.SetKey(KeyCode.A, true);
		StandIn.Frame(FrameSeconds);
		Assert.False(CinemaManager.IsCinemaPlaying);
		Assert.Equal(1.5f, wave.time);
		Near(new Vector3(10, 0, 0), mover.transform.position);
		Assert.Equal(2.0f, mover.transform.localScale.x, 3);
		Assert.False(speaker.isPlaying);
		// The balloon spawns under the target at local Vector3.up; with the target at (10, 0, 0)
		// and scale 2 that is world (10, 2, 0), and the follower sits 5 behind, facing forward.
		Transform balloon = Helpers.FindTransform("SpawnedBalloon", target.transform);
		Near(new Vector3(10, 2, 0), balloon.position);
		Near(new Vector3(10, 2, -5), follower.transform.position);
		Near(Vector3.forward, follower.transform.forward);
		Assert.False(door.activeSelf);
		Assert.True(RenderSettings.fog);
		Assert.Equal(Color.red, RenderSettings.fogColor);
		Assert.Equal(Color.blue, RenderSettings.ambientLight);
	}

	[Fact]
	public void ClipsChangeGameStatePlayAnimationsAndSoundsAndObjects()
	{
		PlaneController player = Scenes.PlayerOnPath();
		GameObject npc = Scenes.Plane("Aircraft01AI", "Npc");
		npc.SetActive(true);
		var game = new GameObject("Game");
		game.tag = "Game";
		game.AddComponent<Game>();
		GameObject hud = Scenes.Child(game, "Hud");
		hud.tag = "HudRace";
		CameraFollow follow = Camera.main.GetComponent<CameraFollow>();

		GameObject dancer = new GameObject("Dancer");
		Animation animation = dancer.AddComponent<Animation>();
		var dance = new AnimationClip { name = "Dance", length = 2.0f };
		Animation waver = Make<Animation>("Waver");
		AudioSource speaker = Make<AudioSource>("Speaker");
		GameObject cube = new GameObject("Cube"), spot = new GameObject("Spot");
		spot.transform.position = new Vector3(1, 2, 3);
		// Makes a one-frame game-state clip for a change at a frame; disables run at frame 0 and
		// the matching enables at 100.
		Func<CinemaChangeGameStateClip.ChangeType, int, DerivedCinemaClip> state = (change, frame) => Clip<CinemaChangeGameStateClip>(frame, 1, c => c.ChangeAction = change);
		CinemaController cinema = Cinema(
			state(CinemaChangeGameStateClip.ChangeType.DisableGameCameraControl, 0),
			state(CinemaChangeGameStateClip.ChangeType.DisableRaceHud, 0),
			state(CinemaChangeGameStateClip.ChangeType.DisablePlayerControl, 0),
			state(CinemaChangeGameStateClip.ChangeType.DisableNpcAI, 0),
			Clip<CinemaPlayAnimationClip>(0, 90, c => { c.Actor = Ref(dancer); c.AnimClip = dance; c.AnimStartAction = CinemaPlayAnimationClip.StartAction.Play; c.AnimEndAction = CinemaPlayAnimationClip.EndAction.HoldLastFrame; }),
			Clip<CinemaPlayAnimationClip>(0, 45, c => { c.Actor = Ref(waver.gameObject); c.AnimClip = new AnimationClip { name = "Wave", length = 1.5f }; c.AnimEndAction = CinemaPlayAnimationClip.EndAction.HoldLastFrame; }),
			Clip<CinemaPlaySoundClip>(0, 30, c => { c.Actor = Ref(speaker.gameObject); c.SoundClip = new AudioClip { name = "Horn" }; }),
			Clip<CinemaGUITextureClip>(0, 30, c => c.texture = new Texture2D(8, 8)),
			Clip<CinemaWarpToObjectClip>(0, 1, c => { c.Actor = Ref(cube); c.Target = Ref(spot); }),
			state(CinemaChangeGameStateClip.ChangeType.EnableGameCameraControl, 100),
			state(CinemaChangeGameStateClip.ChangeType.EnableRaceHud, 100),
			state(CinemaChangeGameStateClip.ChangeType.EnablePlayerControl, 100),
			state(CinemaChangeGameStateClip.ChangeType.EnableNpcAI, 100));
		cinema.PlayCinema();
		StandIn.Frame(FrameSeconds);
		Assert.False(follow.enabled);
		Assert.False(hud.activeSelf);
		Assert.False(player.GetComponent<PlayerPlaneController>().enabled);
		Assert.False(npc.GetComponent<AIPlaneController>().enabled);
		// One frame in, every frame-0 clip has acted: controls and HUD off, Dance playing, the
		// horn sounding, the cube warped to the spot.
		Assert.True(animation.IsPlaying("Dance"));
		Assert.Equal("Horn", speaker.clip.name);
		Assert.True(speaker.isPlaying);
		Near(new Vector3(1, 2, 3), cube.transform.position);

		AnimationState danceState = animation["Dance"], wave = waver["Wave"];
		Frames(24);
		Assert.Equal(0.5f, danceState.time, 2);
		Assert.Equal(1.5f, wave.time);
		Frames(6);
		// When the 90-frame dance clip ends with HoldLastFrame, its state has speed 0 and the
		// Animation no longer returns the Dance clip.
		Assert.Equal(0.0f, danceState.speed);
		Assert.Null(animation.GetClip("Dance"));

		Frames(5);
		Assert.True(follow.enabled);
		Assert.True(hud.activeSelf);
		Assert.True(player.GetComponent<PlayerPlaneController>().enabled);
		Assert.True(npc.GetComponent<AIPlaneController>().enabled);
		Assert.False(CinemaManager.IsCinemaPlaying);
		// The registry finds descriptors by clip type, and a wrapper named only by type name
		// reports that clip's UI name.
		Assert.NotNull(CinemaClipRegistry.FindDescriptorByType(typeof(CinemaGoToTransformClip)));
		Assert.Equal("Fade Screen", new DerivedCinemaClip { ClipTypeName = "CinemaFadeScreenClip" }.GetDescriptor().UiName);
	}

	[Fact]
	public void PauseMenusFreezeTimeAndCinemasResumeRestartAndLeave()
	{
		Game game = BuildGame();
		RunUntilLoaded();
		CinemaController cinema = Cinema(Clip<CinemaGoToTransformClip>(0, 60, c => { c.Actor = Ref(new GameObject("Actor")); c.TargetPosition = new Vector3(20, 0, 0); }));
		GameObject actor = GameObject.Find("Actor");
		AttractUiManager attract = Make<AttractUiManager>("AttractUi");
		attract.mPauseClickGo = Make<UIButton>("Pause").gameObject;
		EventDelegate.Add(attract.mPauseClickGo.GetComponent<UIButton>().onClick, attract.OnPauseButtonFinished);
		cinema.PlayCinema();
		Frames(5);
		Assert.True(actor.transform.position.x > 0.0f);

		// Escape is held for one frame, then released; by the next frame time scale is 0 and the
		// cinema is paused, so the actor stays still.
		StandIn.SetKey(KeyCode.Escape, true);
		StandIn.Frame(FrameSeconds);
		StandIn.SetKey(KeyCode.Escape, false);
		StandIn.Frame(FrameSeconds);
		Assert.Equal(0.0f, Time.timeScale);
		Assert.True(cinema.Paused);
		float x = actor.transform.position.x;
		Frames(5);
		Assert.Equal(x, actor.transform.position.x, 4);
		attract.OnResumeButtonFinished();
		Assert.Equal(1.0f, Time.timeScale);
		Assert.False(cinema.Paused);
		Frames(3);
		Assert.True(actor.transform.position.x > x);

		// Going to the main menu stops the cinema, disables the attract UI and loads MainMenu.
		attract.OnMainMenuButtonFinished();
		Assert.False(CinemaManager.IsCinemaPlaying);
		Assert.False(attract.enabled);
		RunUntilLoaded();
		Assert.Equal("MainMenu", Application.loadedLevelName);

		// In a race, Escape hides the HUD and freezes time, unless a cinema plays.
		Make<Track>("Track01");
		InRaceUiManager inRace = Make<InRaceUiManager>("InRaceUi");
		inRace.mPauseClickGo = Make<UIButton>("RacePause").gameObject;
		inRace.mRaceHudGo = new GameObject("RaceHud");
		Cinema(Clip<CinemaGoToTransformClip>(0, 30, c => c.Actor = Ref(actor))).PlayCinema();
		StandIn.SetKey(KeyCode.Escape, true);
		// The later press, with no cinema playing, hides the HUD and sets time scale 0.
		StandIn.Frame(FrameSeconds);
		Assert.True(inRace.mRaceHudGo.activeSelf);
		StandIn.SetKey(KeyCode.Escape, false);
		Frames(12);
		StandIn.SetKey(KeyCode.Escape, true);
		StandIn.Frame(FrameSeconds);
		Assert.False(inRace.mRaceHudGo.activeSelf);
		Assert.Equal(0.0f, Time.timeScale);
		inRace.OnResumeButtonFinished();
		Assert.True(inRace.mRaceHudGo.activeSelf);
		Assert.Equal(1.0f, Time.timeScale);
		StandIn.SignInSucceeds = true;
		Social.localUser.Authenticate(null);
		inRace.ShowAchievementsUI();
		Assert.Contains("ShowAchievementsUI", StandIn.SocialCalls);
		inRace.ShowLeaderboardUI();
		// After sign-in, both UI calls reach Social, and the leaderboard call carries the Track01
		// best-time id.
		Assert.Contains("ShowLeaderboardUI " + GPGSIds.leaderboard_track01_best_time, StandIn.SocialCalls);
		inRace.OnRestartButtonFinished();
		RunUntilLoaded();
		Assert.Equal("Track01", Application.loadedLevelName);
		// Restart reloads Track01 and destroys the in-race manager, so it compares as false.
		Assert.False(inRace);
	}
}
