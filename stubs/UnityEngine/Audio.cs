// Stand-in for the Unity engine's audio: AudioSource, AudioClip and AudioListener keep their state; nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1.0f;
		public float pitch = 1.0f;
		public bool loop;
		public bool ignoreListenerVolume;
		private bool mPlaying;
		private float mStartTime;

		public bool isPlaying { get { return mPlaying; } }

		// The playback position: 0 until a delayed start has passed, then the time since it.
		public float time { get { return mPlaying ? Mathf.Max(0.0f, Time.time - mStartTime) : 0.0f; } }

		public void Play() { PlayDelayed(0.0f); }

		public void PlayDelayed(float delay) { mPlaying = true; mStartTime = Time.time + delay; }

		public void PlayOneShot(AudioClip oneShot, float volumeScale = 1.0f) { mPlaying = true; }

		public void Stop() { mPlaying = false; }
	}

	public static class AudioListener
	{
		public static float volume = 1.0f;
	}
}
