/*
 * Checks the audio components by stepping frames. AudioManager plays, loops and stops clips picked
 * by name from mClips, and it logs unknown names. Clips sent through OnAudioEvent play at a varied
 * pitch. BackgroundMusicController ties its volume to Options.MusicVolume while it is the live
 * instance. AmbientAudioController plays only while a Player-tagged collider is inside.
 * AudioSyncWithPS starts its sound after its particle system's start delay.
 */
using UnityEngine;
using Xunit;

public class AudioTests : TestBase
{
	private static AudioClip Clip(string name)
	{
		return new AudioClip { name = name };
	}

	[Fact]
	public void NamedSoundsPlayAndStopAndOneShotsVary()
	{
		AudioManager audio = Make<AudioManager>("LapManager");
		audio.mClips = new[] { Clip("LapFinish"), Clip("LapFinish3") };
		AudioSource source = audio.GetComponent<AudioSource>();

		// Play puts the named clip on the one AudioSource, so only a Stop naming that same clip
		// stops it; stopping LapFinish leaves LapFinish3 playing.
		audio.Play("LapFinish3", true);
		Assert.Equal("LapFinish3", source.clip.name);
		Assert.True(source.loop && source.isPlaying);
		audio.Stop("LapFinish");
		Assert.True(source.isPlaying);
		audio.Stop("LapFinish3");
		Assert.False(source.isPlaying);

		// An unknown name logs an error naming the sound and the owner and leaves the source's
		// clip and state unchanged.
		audio.Play("Missing", false);
		Assert.Contains("Error: Sound Missing not found on LapManager!", StandIn.Log);
		Assert.False(source.isPlaying);
		Assert.Equal("LapFinish3", source.clip.name);

		BaseEventHandler handler = Make<BaseEventHandler>("Model", audio.gameObject);
		StandIn.Frame(FrameSeconds);
		handler.SendMessage("OnAudioEvent", Clip("Step"));
		Assert.True(source.isPlaying);
		Assert.InRange(source.pitch, audio.mMinPitch, audio.mMaxPitch);
	}

	[Fact]
	public void MusicFollowsMusicVolumeAndAmbientPlaysWhilePlayerInside()
	{
		Options options = Make<Options>("Options");
		options.MusicVolume = 0.3f;
		BackgroundMusicController music = Make<BackgroundMusicController>("Music");
		AudioSource musicSource = music.gameObject.AddComponent<AudioSource>();
		StandIn.Frame(FrameSeconds);
		Assert.Same(music, BackgroundMusicController.Instance);
		Assert.True(musicSource.ignoreListenerVolume);
		Assert.Equal(0.3f, musicSource.volume);
		options.MusicVolume = 0.6f;
		Assert.Equal(0.6f, musicSource.volume);
		music.Play();
		Assert.True(musicSource.isPlaying);
		music.Stop();
		Assert.False(musicSource.isPlaying);
		// Destroying the controller clears the static Instance, so later option changes no longer
		// reach the old source, which keeps 0.6.
		Object.DestroyImmediate(music.gameObject);
		Assert.Null(BackgroundMusicController.Instance);
		options.MusicVolume = 0.1f;
		Assert.Equal(0.6f, musicSource.volume);

		AudioSource zoneSource = Make<AudioSource>("Waterfall");
		AmbientAudioController zone = zoneSource.gameObject.AddComponent<AmbientAudioController>();
		zone.mAmbientClip = Clip("Water");
		StandIn.Frame(FrameSeconds);
		Collider npc = Make<Collider>("Npc");
		npc.tag = "Npc";
		Collider player = Make<Collider>("Player");
		player.tag = "Player";
		// The Npc tag is ignored and only the Player tag starts the zone; Reset through IMustReset
		// stops it even with the player still inside.
		zone.SendMessage("OnTriggerEnter", npc);
		Assert.False(zoneSource.isPlaying);
		zone.SendMessage("OnTriggerEnter", player);
		Assert.True(zoneSource.isPlaying);
		zone.SendMessage("OnTriggerExit", player);
		Assert.False(zoneSource.isPlaying);
		zone.SendMessage("OnTriggerEnter", player);
		((IMustReset)zone).Reset();
		Assert.False(zoneSource.isPlaying);

		var burst = new GameObject("Burst");
		burst.SetActive(false);
		burst.AddComponent<ParticleSystem>().startDelay = 0.5f;
		AudioSource burstSource = burst.AddComponent<AudioSource>();
		burst.AddComponent<AudioSyncWithPS>();
		burst.SetActive(true);
		Assert.True(burstSource.isPlaying);
		Assert.InRange(burstSource.pitch, -2.5f, 2.5f);
		// The sound starts with the particles, after the effect's 0.5 s start delay.
		Frames(3, 0.25f);
		// Three frames of 0.25 s make 0.75 s; less the 0.5 s start delay, the clip has played 0.25
		// s.
		Assert.Equal(0.25f, burstSource.time, 3);
	}
}
