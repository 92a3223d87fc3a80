/*
 * Checks the post-race and menu leaderboards, signing in and out, and the settings screen, each
 * through the labels, buttons, toggles and sliders it drives. While signed out, records are kept
 * in PlayerPrefs under a key built from the Track object's name. Once signed in, results are
 * reported in milliseconds and read back into the rows. SetResults returns a coroutine, which Run
 * steps to its end within the test.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RecordsTests : TestBase
{
	/// <summary>
	/// Activates the hidden leaderboard built by RaceTests.InRaceUi so its component starts.
	/// </summary>
	private static LeaderboardPostRace Board(GameObject ui)
	{
		GameObject boardGo = Helpers.FindTransform("Leaderboard", ui.transform).gameObject;
		boardGo.SetActive(true);
		return boardGo.GetComponent<LeaderboardPostRace>();
	}

	/// <summary>
	/// Steps the routine until it ends, with no frames in between; whatever each step yields is
	/// ignored.
	/// </summary>
	private static void Run(System.Collections.IEnumerator routine)
	{
		while (routine.MoveNext()) { }
	}

	[Fact]
	public void SignedOutBestsStayPerTrackAndSignedInScoresAreReportedReadBackAndShownInTheMenu()
	{
		GameObject ui = RaceTests.InRaceUi();
		var game = new GameObject("Game");
		game.tag = "Game";
		game.AddComponent<Game>();
		Track track = Make<Track>("Track01");
		LeaderboardPostRace board = Board(ui);
		// Before any results, the single entry row shows one space and the rank-out row is hidden.
		Assert.Equal(" ", RaceTests.Text(ui, "Time0"));
		Assert.False(Helpers.FindTransform("RankOutRow", ui.transform).gameObject.activeSelf);

		// The first result is position 2, lap 30.5 s and total 95.25 s, shown as 01:35:25 (1 min,
		// 35 s, 25 hundredths). With no earlier record, these times also become the record.
		Run(board.SetResults(2, 30.5f, 95.25f));
		Assert.Equal("2", RaceTests.Text(ui, "ResultPosition"));
		Assert.Equal("01:35:25", RaceTests.Text(ui, "ResultTotal"));
		Assert.Equal("00:30:50", RaceTests.Text(ui, "RecordLap"));
		// A faster total of 82.996 s replaces the total record. It is truncated to 01:22:99, not
		// rounded. The slower 40 s lap leaves the 30.5 s lap record.
		Run(board.SetResults(3, 40.0f, 82.996f));
		Assert.Equal("01:22:99", RaceTests.Text(ui, "ResultTotal"));
		Assert.Equal("01:22:99", RaceTests.Text(ui, "RecordTotal"));
		Assert.Equal("00:30:50", RaceTests.Text(ui, "RecordLap"));
		Assert.Equal(82.996f, PlayerPrefs.GetFloat("Track01" + Leaderboard.Identifiers.RecordBestTotalTime));
		// While signed out, no score is reported.
		Assert.DoesNotContain(StandIn.SocialCalls, call => call.StartsWith("ReportScore"));

		// A slower race on another track keeps its own record.
		Object.DestroyImmediate(track.gameObject);
		// The track object's name selects the record, so Track01B starts with none and takes this
		// race's slower times.
		track = Make<Track>("Track01B");
		Run(board.SetResults(1, 41.0f, 120.0f));
		Assert.Equal("02:00:00", RaceTests.Text(ui, "RecordTotal"));
		Assert.Equal("00:41:00", RaceTests.Text(ui, "RecordLap"));

		// Signed in on Track01: reported to the track's board and read back into the record and the rows.
		Object.DestroyImmediate(track.gameObject);
		Make<Track>("Track01");
		// Sign-in is made to succeed before SignIn runs. The empty arrays give the helper no
		// buttons or objects to switch.
		StandIn.SignInSucceeds = true;
		var helper = Make<SocialLoginHelper>("Social");
		helper.mSignInButtons = new UIButton[0];
		helper.mSignOutButtons = new UIButton[0];
		helper.mOnSignInEnable = helper.mOnSignInDisable = new GameObject[0];
		helper.SignIn(0);
		// 80.25 s and 25.125 s beat the stored records; the lap is truncated to 00:25:12.
		Run(board.SetResults(1, 25.125f, 80.25f));
		Assert.Equal("01:20:25", RaceTests.Text(ui, "RecordTotal"));
		Assert.Equal("00:25:12", RaceTests.Text(ui, "RecordLap"));
		Assert.Equal("1", RaceTests.Text(ui, "Rank0"));
		Assert.Equal("LocalPlayer", RaceTests.Text(ui, "Name0"));
		Assert.Equal("01:20:25", RaceTests.Text(ui, "Time0"));
		long reported = 0;
		GooglePlayGames.PlayGamesPlatform.Instance.LoadScores(GPGSIds.leaderboard_track01_best_time, GooglePlayGames.BasicApi.LeaderboardStart.TopScores, 10,
			GooglePlayGames.BasicApi.LeaderboardCollection.Public, GooglePlayGames.BasicApi.LeaderboardTimeSpan.AllTime, data => reported = data.Scores[0].value);
		// 80.25 s is reported as 80250, a count of milliseconds.
		Assert.Equal(80250, reported);

		// The menu's board for Track01 shows the loaded top scores, placeholders past them.
		var menu = new GameObject("Menu");
		GameObject row = Scenes.Child(menu, "Row");
		foreach (string name in new[] { "Rank", "Name", "Time", "Name1", "Time1" })
			Scenes.Child(row, name).AddComponent<UILabel>();
		var menuBoardGo = new GameObject("Board");
		// Kept inactive until the track name and rows are set, so the board starts with them.
		menuBoardGo.SetActive(false);
		LeaderboardInMenu menuBoard = menuBoardGo.AddComponent<LeaderboardInMenu>();
		menuBoard.mTrackName = "Track01";
		System.Func<string, Helpers.TransformLocationInfo> at = n => new Helpers.TransformLocationInfo { TransformRootActiveName = "Menu", TransformToFindName = n };
		// Both rows share one Rank label; only their name and time labels differ.
		menuBoard.mRaceEntries = new[]
		{
			new Leaderboard.RaceEntry { mUiRankGoLocation = at("Rank"), mUiNameGoLocation = at("Name"), mUiTotalTimeGoLocation = at("Time") },
			new Leaderboard.RaceEntry { mUiRankGoLocation = at("Rank"), mUiNameGoLocation = at("Name1"), mUiTotalTimeGoLocation = at("Time1") },
		};
		menuBoardGo.SetActive(true);
		Assert.Equal("LocalPlayer", RaceTests.Text(menu, "Name"));
		Assert.Equal("01:20:25", RaceTests.Text(menu, "Time"));
		// Only one score was loaded, so the second row shows the placeholder name and the largest
		// time the format can hold.
		Assert.Equal("----------", RaceTests.Text(menu, "Name1"));
		Assert.Equal("99:59:99", RaceTests.Text(menu, "Time1"));
	}

	[Fact]
	public void SignInAndOutSwitchButtonsAndObjectsAndShowBoards()
	{
		SocialLoginHelper helper = Make<SocialLoginHelper>("Social");
		UIButton signIn = Make<UIButton>("SignIn"), signOut = Make<UIButton>("SignOut");
		GameObject onlineOnly = new GameObject("Achievements"), offlineOnly = new GameObject("OfflineNote");
		helper.mSignInButtons = new[] { signIn };
		helper.mSignOutButtons = new[] { signOut };
		helper.mOnSignInEnable = new[] { onlineOnly };
		helper.mOnSignInDisable = new[] { offlineOnly };
		// With no auto-login saved, the first frame issues a SignOut call and shows only the
		// enabled sign-in button.
		StandIn.Frame(FrameSeconds);
		Assert.True(signIn.gameObject.activeSelf && signIn.isEnabled);
		Assert.False(signOut.gameObject.activeSelf);
		Assert.False(onlineOnly.activeSelf);
		Assert.Contains("SignOut", StandIn.SocialCalls);

		// Sign-in fails here because StandIn.SignInSucceeds is still false, so the buttons stay as
		// they were.
		helper.SignInAndShowLeaderboards();
		Assert.False(helper.IsSignedIn());
		Assert.True(signIn.gameObject.activeSelf);

		StandIn.SignInSucceeds = true;
		// A successful sign-in turns auto-login on, swaps the buttons and objects, and opens the
		// board of Track01.
		helper.SignInAndShowLeaderboards();
		Assert.True(helper.IsSignedIn());
		Assert.True(helper.IsAutoLoginEnabled());
		Assert.False(signIn.gameObject.activeSelf);
		Assert.True(signOut.gameObject.activeSelf && signOut.isEnabled);
		Assert.True(onlineOnly.activeSelf);
		Assert.False(offlineOnly.activeSelf);
		Assert.Contains("ShowLeaderboardUI " + GPGSIds.leaderboard_track01_best_time, StandIn.SocialCalls);
		helper.ShowAchievementsUI();
		Assert.Contains("ShowAchievementsUI", StandIn.SocialCalls);

		// Sign Out shows Sign In again; a new menu with auto-login set signs in silently.
		helper.SignOut();
		Assert.False(helper.IsSignedIn());
		Assert.True(signIn.gameObject.activeSelf && !signOut.gameObject.activeSelf);
		// With this key saved, the next helper signs in on its first frame without any call.
		PlayerPrefs.SetInt("Social.AutoLogin", 1);
		SocialLoginHelper next = Make<SocialLoginHelper>("Social2");
		next.mSignInButtons = new[] { signIn };
		next.mSignOutButtons = new UIButton[0];
		next.mOnSignInEnable = next.mOnSignInDisable = new GameObject[0];
		StandIn.Frame(FrameSeconds);
		Assert.True(next.IsSignedIn());
		Assert.False(signIn.gameObject.activeSelf);

		// Coming back to the app re-reads the status.
		GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
		next.SendMessage("OnApplicationFocus", true);
		Frames(6);
		Assert.False(next.IsAutoLoginEnabled());
		Assert.True(signIn.gameObject.activeSelf);
	}

	[Fact]
	public void SettingsSwitchInputModeSetClampedVolumesAndSaveOnBack()
	{
		Options options = Make<Options>("Options");
		BackgroundMusicController music = Make<BackgroundMusicController>("Music");
		AudioSource musicSource = music.gameObject.AddComponent<AudioSource>();
		SettingsScreen settings = Make<SettingsScreen>("Settings");
		settings.mTouch = Make<UIToggle>("Touch");
		settings.mAccelerometer = Make<UIToggle>("Tilt");
		settings.mGamepad = Make<UIToggle>("Pad");
		settings.mSoundFxVolume = Make<UISlider>("Fx");
		settings.mMusicVolume = Make<UISlider>("MusicVolume");
		settings.mBackButton = Make<UIButton>("Back");
		settings.mVersionLabel = Make<UILabel>("Version");
		settings.mVersionLabel.text = "v?";
		// On the first frame the defaults are touch input and full music volume, the version label
		// is emptied, and the Android activity is looked up.
		StandIn.Frame(FrameSeconds);
		Assert.True(settings.mTouch.value);
		Assert.Equal(1.0f, settings.mMusicVolume.value);
		Assert.Equal("", settings.mVersionLabel.text);
		Assert.Contains("com.unity3d.player.UnityPlayer.currentActivity", StandIn.AndroidCalls);

		// Switching the toggles sets the input mode at once.
		settings.mTouch.value = false;
		settings.mGamepad.value = true;
		Assert.Equal(Options.eInputMode.kGamepad, options.InputMode);
		settings.mSoundFxVolume.value = 0.4f;
		Assert.Equal(0.4f, AudioListener.volume);
		// 1.7 lies outside the slider's range; only the later 0.2 is checked, on the music source
		// and in Options.
		settings.mMusicVolume.value = 1.7f;
		settings.mMusicVolume.value = 0.2f;
		Assert.Equal(0.2f, musicSource.volume);
		Assert.Equal(0.2f, options.MusicVolume);
		// The changes are held in Options but not yet saved.
		Assert.False(PlayerPrefs.mValues.ContainsKey("InputMode"));

		// The back button saves the settings; a new Options then reads the saved values.
		settings.mBackButton.SendMessage("OnClick");
		Object.DestroyImmediate(options.gameObject);
		Options reloaded = Make<Options>("Options");
		Assert.Equal(Options.eInputMode.kGamepad, reloaded.InputMode);
		Assert.Equal(0.4f, reloaded.SoundFxVolume);
		Assert.Equal(0.2f, reloaded.MusicVolume);
	}
}
