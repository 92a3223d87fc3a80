/*
 * Checks start-up behaviour through StandIn: BuildGame sets the GPU name and builds the Game
 * object, RunUntilLoaded steps frames until level loading ends, and the tests read StandIn's
 * recorded levels, analytics events, Android calls and log. It also checks which GPU names count
 * as compatible and how Options clamps volumes.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StartTests : TestBase
{
	[Fact]
	public void SupportedGpuLoadsSplashKeepsGameAndSendsFirstRunEventOnce()
	{
		Game game = BuildGame("Adreno (TM) 540");
		// A loose scene object; loading Splash must destroy it while the Game object survives.
		var stray = new GameObject("LevelObject");
		RunUntilLoaded();

		Assert.Equal(new[] { "Splash" }, StandIn.LoadedLevels);
		Assert.True(game);
		Assert.False(stray);
		Assert.Same(game, Game.Instance);
		Assert.False(game.mLevelLoader.gameObject.activeSelf);
		Assert.Single(StandIn.AnalyticsEvents);
		Assert.Equal("AirDerby", StandIn.AnalyticsEvents[0].Key);
		Assert.Equal("Adreno (TM) 540", StandIn.AnalyticsEvents[0].Value["gpuname"]);

		// A second launch with the same saved prefs sends no launch event again.
		Object.DestroyImmediate(game.gameObject);
		// StandIn is reset only in the constructor, so saved prefs and recorded events carry over
		// to this second launch.
		BuildGame("Adreno (TM) 540");
		RunUntilLoaded();
		Assert.Single(StandIn.AnalyticsEvents);
		Assert.Equal(new[] { "Splash", "Splash" }, StandIn.LoadedLevels);
	}

	[Fact]
	public void UnsupportedGpuShowsIncompatibleMessageAndLoadsNothing()
	{
		Game game = BuildGame("Adreno (TM) 430");
		RunUntilLoaded();

		Assert.Empty(StandIn.LoadedLevels);
		// An unsupported GPU still sends one event, keyed NA instead of AirDerby.
		Assert.Equal("NA", StandIn.AnalyticsEvents[0].Key);
		Assert.Contains(StandIn.AndroidCalls, call => call.Contains("showIncompatibleMessage"));
		Assert.DoesNotContain("Launching Game...", StandIn.Log);
	}

	[Theory]
	[InlineData("Adreno (TM) 529", false)]
	[InlineData("Adreno (TM) 530", true)]
	[InlineData("Mali-G72", false)]
	[InlineData("", false)]
	public void CompatibleHardwareStartsAtAdreno530(string gpu, bool compatible)
	{
		// The boundary is 530: 529 fails and 530 passes, while a non-Adreno name or an empty
		// string fails.
		Assert.Equal(compatible, Utils.IsCompatibleHardware(gpu));
	}

	[Fact]
	public void OptionsDefaultClampAndStaySingle()
	{
		Options options = Make<Options>("Options");
		Assert.Same(options, Options.Instance);
		Assert.Equal(Options.eInputMode.kTouch, options.InputMode);
		Assert.Equal(1.0f, options.SoundFxVolume);
		Assert.Equal(1.0f, options.MusicVolume);

		// 1.5 is clamped to 1.0 before it reaches AudioListener.volume; the -2 below is clamped to
		// 0.
		options.SoundFxVolume = 1.5f;
		Assert.Equal(1.0f, AudioListener.volume);
		options.SoundFxVolume = 0.25f;
		Assert.Equal(0.25f, AudioListener.volume);
		AudioSource music = Make<AudioSource>("Music");
		options.BackgroundMusic = music;
		options.MusicVolume = -2.0f;
		Assert.Equal(0.0f, music.volume);

		Options second = Make<Options>("Second");
		// A second Options destroys itself, so Instance keeps the first.
		Assert.False(second);
		Assert.Same(options, Options.Instance);
	}
}
