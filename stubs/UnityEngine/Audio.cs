// Stand-in for the Unity engine's audio: AudioSource and AudioListener keep their state; nothing is heard.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public float volume = 1.0f;
	}

	public static class AudioListener
	{
		public static float volume = 1.0f;
	}
}
