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

		public bool isPlaying { get { return mPlaying; } }

		public void Play() { mPlaying = true; }

		public void PlayDelayed(float delay) { mPlaying = true; }

		public void PlayOneShot(AudioClip oneShot, float volumeScale = 1.0f) { mPlaying = true; }

		public void Stop() { mPlaying = false; }
	}

	public static class AudioListener
	{
		public static float volume = 1.0f;
	}
}
