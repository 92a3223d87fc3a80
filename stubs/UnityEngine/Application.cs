// Stand-in for the Unity engine's Application: platform, language, frame rate, quitting and asynchronous level loading.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Application
	{
		internal static RuntimePlatform mPlatform = RuntimePlatform.LinuxPlayer;
		internal static string mLoadedLevelName = "";
		internal static readonly List<KeyValuePair<string, AsyncOperation>> mLoads = new List<KeyValuePair<string, AsyncOperation>>();
		internal static bool mQuitRequested;

		public static RuntimePlatform platform { get { return mPlatform; } }

		/// <summary>
		/// A settable field starting at English here, while in Unity it is read-only and reports
		/// the device's language.
		/// </summary>
		public static SystemLanguage systemLanguage = SystemLanguage.English;

		public static int targetFrameRate = -1;

		public static string loadedLevelName { get { return mLoadedLevelName; } }

		public static bool isLoadingLevel { get { return mLoads.Count > 0; } }

		/// <summary>
		/// Only logs and sets a flag, while in a built player Unity's Quit closes the application.
		/// </summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			mQuitRequested = true;
		}

		// The level is empty (scenes are not written); its progress rises over the next frames.
		public static AsyncOperation LoadLevelAsync(string name)
		{
			var op = new AsyncOperation();
			mLoads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
			return op;
		}

		internal static void AdvanceLoads()
		{
			foreach (KeyValuePair<string, AsyncOperation> load in mLoads.ToArray())
			{
				load.Value.mProgress = Mathf.Min(1.0f, load.Value.mProgress + 0.25f);
				if (!load.Value.isDone) continue;
				mLoads.Remove(load);
				foreach (GameObject go in GameObject.AllObjects())
					if (!go.mDestroyed && go.transform.parent == null && !go.mDontDestroyOnLoad) go.DestroyNow();
				mLoadedLevelName = load.Key;
				StandIn.mLoadedLevels.Add(load.Key);
			}
		}
	}
}
