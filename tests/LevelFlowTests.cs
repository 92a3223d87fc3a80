/*
 * Tests level flow. BuildGame makes a persistent Game whose LevelLoader loads each scene and fills
 * a loading bar as it goes. The tests move from the splash screen through the menu and course
 * select to a track and attract mode, and check that the Game survives each load.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LevelFlowTests : TestBase
{
	/// <summary>
	/// The menu object stays inactive until its fields are assigned, so its activation runs with
	/// them already set.
	/// </summary>
	private static MainMenuManager BuildMainMenu(CourseSelectUiManager courseSelect)
	{
		var menuGo = new GameObject("MainMenu");
		menuGo.SetActive(false);
		MainMenuManager menu = menuGo.AddComponent<MainMenuManager>();
		menu.mIntroFade = Make<TweenAlpha>("IntroFade").gameObject;
		menu.mLaunchRace = Make<TweenAlpha>("LaunchRace").gameObject;
		menu.mLaunchAttractMode = Make<TweenAlpha>("LaunchAttractMode").gameObject;
		menu.mCourseSelectManager = courseSelect;
		menu.gameObject.SetActive(true);
		return menu;
	}

	[Fact]
	public void SplashToMenuToChosenTrackToAttractMode()
	{
		Game game = BuildGame();
		UISprite bar = Make<UISprite>("Bar", game.mLevelLoader.gameObject);
		game.mLevelLoader.mLoadingBarUi = bar;
		RunUntilLoaded();

		// The bar fill is recorded each frame: 0.25 on the first frame of the load and 1 by the
		// tenth.
		Make<SplashScreenManager>("Splash").LaunchMainMenu();
		var fills = new List<float>();
		for (int i = 0; i < 10; ++i)
		{
			StandIn.Frame(FrameSeconds);
			fills.Add(bar.fillAmount);
		}
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal(0.25f, fills[0]);
		Assert.Equal(1.0f, fills[fills.Count - 1]);

		CourseSelectUiManager courseSelect = Make<CourseSelectUiManager>("CourseSelect");
		Assert.Equal("track01", courseSelect.SelectedTrackName);
		// The default track is track01; entering the trigger of a collider named Track02 selects
		// that track instead.
		courseSelect.SendMessage("OnTriggerEnter", Make<Collider>("Track02"));
		MainMenuManager menu = BuildMainMenu(courseSelect);
		Assert.True(menu.mIntroFade.GetComponent<TweenAlpha>().enabled);
		StandIn.Frame(FrameSeconds);
		Assert.Same(game.transform, menu.transform.parent);

		// LaunchRace resets the bar, loads the chosen track and destroys the menu, while the
		// loader survives; the second analytics event is raceStart.
		menu.LaunchRace();
		Assert.Equal(0.0f, bar.fillAmount);
		RunUntilLoaded();
		Assert.Equal("Track02", Application.loadedLevelName);
		Assert.False(menu);
		Assert.True(game.mLevelLoader);
		Assert.Equal("raceStart", StandIn.AnalyticsEvents[1].Key);

		MainMenuManager again = BuildMainMenu(courseSelect);
		StandIn.Frame(FrameSeconds);
		again.LaunchAttractMode();
		RunUntilLoaded();
		// After all the loads the Game keeps a single child, DoNotDestroy, so the menu it had
		// adopted is gone.
		Assert.Equal(new[] { "Splash", "MainMenu", "Track02", "AttractMode" }, StandIn.LoadedLevels);
		Assert.Equal(1, game.transform.childCount);
		Assert.Equal("DoNotDestroy", game.transform.GetChild(0).name);
	}

	[Fact]
	public void LoadByIdUsesTheLevelNameAtThatIndex()
	{
		Game game = BuildGame();
		RunUntilLoaded();
		// Load is a coroutine, so it has to be run on the Game; the Track01 id loads the level
		// named Track01.
		game.StartCoroutine(game.mLevelLoader.Load(LevelLoader.eLevelIds.Track01));
		RunUntilLoaded();
		Assert.Equal("Track01", Application.loadedLevelName);
	}
}
