/*
 * Drives a whole race and the lap counter through message calls and frame steps, then checks the
 * HUD, markers, sounds, leaderboard and the player's hand-over to AI control at the finish.
 * InRaceUi, Laps and Sounds set every field while an object is inactive, so its components start
 * with those fields in place. LapTests reuses Laps and Lap from RaceTests. Lap passes the two
 * checkpoints in order, lets frames pass and then crosses the start line, which is the order the
 * lap manager needs before it counts a lap. Times are shown as minutes, seconds and hundredths.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RaceTests : TestBase
{
	/// <summary>
	/// Adds a UILabel on a new child with the given name; Text later finds labels by that name.
	/// </summary>
	private static UILabel Label(GameObject parent, string name)
	{
		return Scenes.Child(parent, name).AddComponent<UILabel>();
	}

	/// <summary>
	/// Points at a child, found by name, under the root named InRaceUi, which is the name InRaceUi
	/// gives its root object.
	/// </summary>
	private static Helpers.TransformLocationInfo At(string name)
	{
		return new Helpers.TransformLocationInfo { TransformRootActiveName = "InRaceUi", TransformToFindName = name };
	}

	/// <summary>
	/// The object stays inactive while the clips are assigned, so the AudioManager's activation
	/// callbacks already see them. Each clip carries only a name, which the tests compare against
	/// the AudioSource's current clip.
	/// </summary>
	private static AudioManager Sounds(string name, params string[] clips)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		AudioManager audio = go.AddComponent<AudioManager>();
		audio.mClips = System.Array.ConvertAll(clips, c => new AudioClip { name = c });
		go.SetActive(true);
		return audio;
	}

	// The in-race UI as the track scene holds it: the HUD and the (hidden) post-race leaderboard.
	internal static GameObject InRaceUi()
	{
		var ui = new GameObject("InRaceUi");
		// This tag is the value the race test gives RaceManager.mInRaceUiGoTag.
		ui.tag = "InRaceUi";
		GameObject hudGo = Scenes.Child(ui, "RaceHud");
		// Kept inactive until every label and object field is set, so the HUD's start-up code
		// finds them all.
		hudGo.SetActive(false);
		RaceHudManager hud = hudGo.AddComponent<RaceHudManager>();
		hud.mUiCurrentPosition = Label(hudGo, "Position");
		hud.mUiTotalPositions = Label(hudGo, "Positions");
		hud.mUiCurrentLap = Label(hudGo, "Lap");
		hud.mUiTotalLaps = Label(hudGo, "Laps");
		hud.mUiCurrentLapTime = Label(hudGo, "LapTime");
		hud.mUiTotalTime = Label(hudGo, "TotalTime");
		hud.mFinalLapMessageGo = Scenes.Child(hudGo, "FinalLap");
		hud.mFinalLapMessageGo.AddComponent<UIButton>();
		// The gauge parts are looked up by these names under each input's object, so each input
		// child below gets Gauge, GaugeCharge and GaugeFull. Only Gauge has a UISprite, and the
		// race test reads its fillAmount.
		hud.mUiBoostGaugeGoName = "Gauge";
		hud.mUiBoostGaugeChargeGoName = "GaugeCharge";
		hud.mUiBoostGaugeFullGoName = "GaugeFull";
		foreach (string input in new[] { "Touch", "Gamepad", "Accelerometer" })
		{
			GameObject inputGo = Scenes.Child(hudGo, input);
			Scenes.Child(inputGo, "Gauge").AddComponent<UISprite>();
			Scenes.Child(inputGo, "GaugeCharge");
			Scenes.Child(inputGo, "GaugeFull");
		}
		hud.mTouchGo = Helpers.FindTransform("Touch", hudGo.transform).gameObject;
		hud.mGamepadGo = Helpers.FindTransform("Gamepad", hudGo.transform).gameObject;
		hud.mAccelerometerGo = Helpers.FindTransform("Accelerometer", hudGo.transform).gameObject;
		hudGo.SetActive(true);

		GameObject boardGo = Scenes.Child(ui, "Leaderboard");
		// The leaderboard stays inactive here because it is hidden during the race;
		// RecordsTests.Board activates it.
		boardGo.SetActive(false);
		foreach (string name in new[] { "RecordLap", "RecordTotal", "ResultPosition", "ResultLap", "ResultTotal" })
			Label(boardGo, name);
		// RankOutRow feeds mRankOut and EntryRow feeds the one race entry, so the board can show
		// only one score row.
		GameObject rankOutRow = Scenes.Child(boardGo, "RankOutRow");
		foreach (string name in new[] { "OutRank", "OutName", "OutTime" })
			Label(rankOutRow, name);
		GameObject entryRow = Scenes.Child(boardGo, "EntryRow");
		foreach (string name in new[] { "Rank0", "Name0", "Time0" })
			Label(entryRow, name);
		LeaderboardPostRace board = boardGo.AddComponent<LeaderboardPostRace>();
		board.mRecord = new Leaderboard.Record { mUiBestLapGoLocation = At("RecordLap"), mUiBestTotalTimeGoLocation = At("RecordTotal") };
		board.mResults = new Leaderboard.Results { mUiPositionGoLocation = At("ResultPosition"), mUiBestLapGoLocation = At("ResultLap"), mUiTotalTimeGoLocation = At("ResultTotal") };
		board.mRaceEntries = new[] { new Leaderboard.RaceEntry { mUiRankGoLocation = At("Rank0"), mUiNameGoLocation = At("Name0"), mUiTotalTimeGoLocation = At("Time0") } };
		board.mRankOut = new Leaderboard.RaceEntry { mUiRankGoLocation = At("OutRank"), mUiNameGoLocation = At("OutName"), mUiTotalTimeGoLocation = At("OutTime") };
		return ui;
	}

	/// <summary>
	/// Searches inactive children too, since the leaderboard is usually inactive; First throws when
	/// no label has that name.
	/// </summary>
	internal static string Text(GameObject ui, string name)
	{
		return ui.GetComponentsInChildren<UILabel>(true).First(l => l.name == name).text;
	}

	/// <summary>
	/// The second checkpoint names the first as its predecessor, so they must be passed first, then
	/// second. The lap sounds hold the two clips the tests expect to hear.
	/// </summary>
	internal static LapManager Laps(out LapCheckPoint first, out LapCheckPoint second)
	{
		LapManager laps = Make<LapManager>("StartLine");
		laps.mAudioManager = Sounds("LapSounds", "LapFinish3", "RaceFinish1");
		laps.mRaceStartMarkerGo = new GameObject("StartMarker");
		laps.mRaceLapMarkerGo = new GameObject("LapMarker");
		laps.mRaceFinishMarkerGo = new GameObject("FinishMarker");
		first = Make<LapCheckPoint>("CheckPoint1");
		second = Make<LapCheckPoint>("CheckPoint2");
		second.mPrevCheckPoint = first;
		laps.mLapCheckPoints = new[] { first, second };
		return laps;
	}

	/// <summary>
	/// Frames advance the lap clock of every racing plane, so each waited frame adds 0.1 s to this
	/// lap; a lap that waits 20 frames after its last crossing lasts 2.0 s.
	/// </summary>
	internal static void Lap(LapManager laps, LapCheckPoint first, LapCheckPoint second, Collider plane, int frames)
	{
		first.SendMessage("OnTriggerEnter", plane);
		second.SendMessage("OnTriggerEnter", plane);
		Frames(frames);
		laps.SendMessage("OnTriggerEnter", plane);
	}

	[Fact]
	public void RaceStartsOnTheHudSignalRanksByProgressAndHandsThePlayerToTheAiAtTheEnd()
	{
		// Options is made first so its defaults, such as touch input, are in place. The music is
		// started so the test can see that the race end stops it.
		Make<Options>("Options");
		Make<BackgroundMusicController>("Music").gameObject.AddComponent<AudioSource>().Play();
		PlaneController player = Scenes.PlayerOnPath();
		// The NPC starts ahead of the player (z 250 against 100), so the player ranks second once
		// both have crossed the line.
		GameObject npcGo = Scenes.Plane("Aircraft01AI", "Npc");
		npcGo.transform.position = new Vector3(0, 10, 250);
		npcGo.SetActive(true);
		// A third plane that has not crossed the start line yet ranks last.
		GameObject lateGo = Scenes.Plane("Aircraft02AI", "Npc");
		lateGo.transform.position = new Vector3(0, 10, 5);
		lateGo.SetActive(true);
		GameObject ui = InRaceUi();
		LapCheckPoint first, second;
		LapManager laps = Laps(out first, out second);
		RaceManager race = Make<RaceManager>("RaceManager");
		race.mInRaceUiGoTag = "InRaceUi";
		race.mRaceHudGoName = "RaceHud";
		race.mLeaderboardGoName = "Leaderboard";
		race.mLapManager = laps;
		race.mAudioManager = Sounds("RaceSounds", "SuccessMusic", "ConsolationMusic");
		RaceHudManager hud = ui.GetComponentInChildren<RaceHudManager>();
		var finalLap = new List<string>();
		EventDelegate.Add(hud.mFinalLapMessageGo.GetComponent<UIButton>().onClick, () => finalLap.Add("shown"));
		// Before the HUD signals the start, no plane is under control, and the totals show three
		// planes and three laps.
		StandIn.Frame(FrameSeconds);

		Assert.False(player.enabled);
		Assert.False(npcGo.GetComponent<PlaneController>().enabled);
		Assert.Equal("3", hud.mUiTotalPositions.text);
		Assert.Equal("3", hud.mUiTotalLaps.text);
		Assert.True(laps.mRaceStartMarkerGo.activeSelf);

		// OnRaceStarted is the signal that hands control to the planes.
		hud.SendMessage("OnRaceStarted");
		Assert.True(player.enabled);
		Collider playerCollider = player.GetComponent<Collider>();
		// The NPC crosses before the player. The late plane never crosses, so it stays last.
		laps.SendMessage("OnTriggerEnter", npcGo.GetComponent<Collider>());
		laps.SendMessage("OnTriggerEnter", playerCollider);
		Assert.Equal("1", hud.mUiCurrentLap.text);
		StandIn.Frame(FrameSeconds);
		Assert.Equal("2", hud.mUiCurrentPosition.text);
		// Moving the player past the NPC (350 against 250) changes the ranking on the next frame.
		player.transform.position = new Vector3(0, 10, 350);
		StandIn.Frame(FrameSeconds);
		Assert.Equal("1", hud.mUiCurrentPosition.text);

		// Fills the boost gauge so that, after the lap, the HUD's touch gauge can be compared with
		// the plane's meter.
		player.SendMessage("SpeedGaugeFillUpMessage");
		// Lap 1 closes at about 2.2 s: the two single frames after the crossing plus 20 more.
		Lap(laps, first, second, playerCollider, 20);
		Assert.Equal("2", hud.mUiCurrentLap.text);
		Assert.True(hud.mTouchGo.activeSelf && !hud.mGamepadGo.activeSelf);
		Assert.Equal(player.GetComponent<PlaneSpeedBoostGaugeController>().Meter, Helpers.FindTransform("Gauge", hud.mTouchGo.transform).GetComponent<UISprite>().fillAmount);
		Assert.True(Helpers.FindTransform("Gauge", hud.mTouchGo.transform).GetComponent<UISprite>().fillAmount > 0.3f);
		Assert.True(laps.mRaceLapMarkerGo.activeSelf);
		Assert.Empty(finalLap);
		// Lap 2 takes 1.5 s. Entering the final lap shows the finish marker and runs the delegate
		// on the final-lap message's UIButton once.
		Lap(laps, first, second, playerCollider, 15);
		Assert.Equal("3", hud.mUiCurrentLap.text);
		Assert.True(laps.mRaceFinishMarkerGo.activeSelf);
		Assert.Equal(new[] { "shown" }, finalLap);
		// Two frames into lap 3 the lap clock reads 0.2 s, shown as 00:00:20.
		Frames(2);
		Assert.Equal("00:00:20", hud.mUiCurrentLapTime.text);
		// Lap 3 ends at 0.2 + 2.3 = 2.5 s and finishes the race. The total is 2.2 + 1.5 + 2.5 =
		// 6.2 s and the best lap is 1.5 s.
		Lap(laps, first, second, playerCollider, 23);
		Assert.Equal("RaceFinish1", laps.mAudioManager.GetComponent<AudioSource>().clip.name);
		Frames(2);

		Assert.False(laps.enabled);
		Assert.False(hud.gameObject.activeSelf);
		// After the finish the player's plane keeps flying, steered by its AI controller instead
		// of the player controller.
		Assert.False(player.GetComponent<PlayerPlaneController>().enabled);
		Assert.True(player.GetComponent<AIPlaneController>().enabled);
		Assert.True(player.enabled);
		// With the player first, the background music stops and the race plays its success clip.
		Assert.False(BackgroundMusicController.Instance.GetComponent<AudioSource>().isPlaying);
		Assert.Equal("SuccessMusic", race.mAudioManager.GetComponent<AudioSource>().clip.name);
		Assert.False(player.EffectManager.GetEffectGo("FireWorks").GetComponent<ParticleSystem>().isStopped);
		Assert.True(Helpers.FindTransform("Leaderboard", ui.transform).gameObject.activeSelf);
		Assert.Equal("1", Text(ui, "ResultPosition"));
		// Times summed from 0.1 s frames fall just under 1.5 s and 6.2 s, and hundredths are truncated.
		Assert.Equal("00:01:49", Text(ui, "ResultLap"));
		Assert.Equal("00:06:19", Text(ui, "ResultTotal"));
		Assert.Contains(StandIn.AnalyticsEvents, e => e.Key == "raceEnd");
	}
}

public class LapTests : TestBase
{
	[Fact]
	public void CheckpointsInOrderCountLapsTimesAndOnlyThePlayerMovesMarkers()
	{
		LapCheckPoint first, second;
		LapManager laps = RaceTests.Laps(out first, out second);
		// With two laps, the second lap is the final one.
		laps.mLapsTotal = 2;
		var changes = new List<int>();
		int finals = 0, completes = 0;
		laps.OnLapChangedListener = lap => changes.Add(lap);
		laps.OnFinalLapListener = () => ++finals;
		laps.OnCompleteListener = () => ++completes;
		// The camera, path and plane manager are built as the race scene holds them, before the
		// planes are activated.
		Scenes.MainCamera();
		Scenes.StraightPath(0, 300, 600);
		Scenes.PlaneManager();
		GameObject playerGo = Scenes.Plane("Aircraft01", "Player");
		playerGo.SetActive(true);
		GameObject npcGo = Scenes.Plane("Aircraft01AI", "Npc");
		npcGo.SetActive(true);
		Collider player = playerGo.GetComponent<Collider>(), npc = npcGo.GetComponent<Collider>();
		int playerId = playerGo.GetComponent<PlaneController>().PlaneId;
		// The first frame reports lap 0 to the lap-changed listener.
		StandIn.Frame(FrameSeconds);
		Assert.Equal(new[] { 0 }, changes);

		int lap;
		// GetCurrentLap returns false for a plane until that plane crosses the start line.
		Assert.False(laps.GetCurrentLap(playerId, out lap));
		laps.SendMessage("OnTriggerEnter", player);
		laps.SendMessage("OnTriggerEnter", npc);
		Assert.True(laps.GetCurrentLap(playerId, out lap));
		Assert.Equal(0, lap);
		Assert.True(laps.mRaceLapMarkerGo.activeSelf);

		// Out of order, or only part of the way round, counts no lap.
		second.SendMessage("OnTriggerEnter", player);
		first.SendMessage("OnTriggerEnter", player);
		// These ten frames put 1.0 s on the lap clock, which keeps running even though no lap is
		// counted.
		Frames(10);
		laps.SendMessage("OnTriggerEnter", player);
		laps.GetCurrentLap(playerId, out lap);
		Assert.Equal(0, lap);
		Assert.Equal(1.0f, laps.CurrentLapTime, 3);

		// Now that the first and then the second checkpoint have been passed, the next crossing
		// counts lap 1 at 1.0 s and resets the lap clock.
		second.SendMessage("OnTriggerEnter", player);
		laps.SendMessage("OnTriggerEnter", player);
		laps.GetCurrentLap(playerId, out lap);
		Assert.Equal(1, lap);
		Assert.Equal(0.0f, laps.CurrentLapTime);
		Assert.Equal("LapFinish3", laps.mAudioManager.GetComponent<AudioSource>().clip.name);
		// Entering the second and last lap shows the finish marker and fires the final-lap
		// listener once.
		Assert.True(laps.mRaceFinishMarkerGo.activeSelf);
		Assert.Equal(new[] { 0, 1, 2 }, changes);
		Assert.Equal(1, finals);

		// An NPC's laps count but move no marker and play no sound.
		laps.mAudioManager.GetComponent<AudioSource>().Stop();
		RaceTests.Lap(laps, first, second, npc, 3);
		Assert.False(laps.mAudioManager.GetComponent<AudioSource>().isPlaying);
		Assert.True(laps.GetCurrentLap(npcGo.GetComponent<PlaneController>().PlaneId, out lap));
		Assert.Equal(1, lap);
		Assert.Equal(new[] { 0, 1, 2 }, changes);

		// The player's last lap lasts 0.3 s from the NPC's lap plus 0.5 s here. Best is min(1.0,
		// 0.8) = 0.8 s and total is 1.0 + 0.8 = 1.8 s.
		RaceTests.Lap(laps, first, second, player, 5);
		float best, total;
		Assert.True(laps.GetPlaneBestLapTime(playerId, out best));
		Assert.True(laps.GetPlaneTotalTime(playerId, out total));
		Assert.Equal(0.8f, best, 3);
		Assert.Equal(1.8f, total, 3);
		Assert.Equal("RaceFinish1", laps.mAudioManager.GetComponent<AudioSource>().clip.name);
		// The complete listener runs only after these frames. The manager then disables itself, so
		// a further crossing leaves the lap at 2.
		Frames(2);
		Assert.Equal(1, completes);
		Assert.False(laps.enabled);
		laps.SendMessage("OnTriggerEnter", player);
		laps.GetCurrentLap(playerId, out lap);
		Assert.Equal(2, lap);
		// The three lap ends match the laps counted above: two by the player and one by the NPC.
		Assert.Equal(3, StandIn.AnalyticsEvents.Count(e => e.Key == "lapEnd"));
	}
}
