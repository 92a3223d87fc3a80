// Stand-in for the Unity engine's UnityEngine.SceneManagement namespace, which ScreenResolution names; no member is called.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager { }
}
