// The stand-in engine's own host controls (not Unity API): the player loop and what the device reports.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class StandIn
	{
		internal static readonly List<Coroutine> mCoroutines = new List<Coroutine>();
		internal static readonly List<Object> mPendingDestroys = new List<Object>();
		internal static readonly List<KeyValuePair<string, IDictionary<string, object>>> mAnalyticsEvents = new List<KeyValuePair<string, IDictionary<string, object>>>();
		internal static readonly List<string> mAndroidCalls = new List<string>();
		internal static readonly List<string> mLoadedLevels = new List<string>();
		internal static readonly List<string> mSocialCalls = new List<string>();
		internal static bool mSignInSucceeds;
		private static float mFixedTime;

		// What was logged, the analytics events sent, the Android bridge calls made and the levels loaded.
		public static IList<string> Log { get { return Debug.mLog; } }
		public static IList<KeyValuePair<string, IDictionary<string, object>>> AnalyticsEvents { get { return mAnalyticsEvents; } }
		public static IList<string> AndroidCalls { get { return mAndroidCalls; } }
		public static IList<string> LoadedLevels { get { return mLoadedLevels; } }
		public static IList<string> SocialCalls { get { return mSocialCalls; } }

		// Sign-in stays refused unless a test's own call lets it succeed.
		public static bool SignInSucceeds { set { mSignInSucceeds = value; } }

		// What the device reports.
		public static string GraphicsDeviceName { set { SystemInfo.mGraphicsDeviceName = value; } }
		public static RuntimePlatform Platform { set { Application.mPlatform = value; } }
		public static bool ComputeShadersSupported { set { SystemInfo.mSupportsComputeShaders = value; } }

		// Input as the device would give it; it holds until changed.
		public static void SetKey(KeyCode key, bool held) { Hold(Input.KeyName(key), held); }
		public static void SetButton(string name, bool held) { Hold(Input.ButtonName(name), held); }
		public static void SetMouseButton(int button, bool held) { Hold("mouse:" + button, held); }
		public static void SetAxis(string name, float value) { Input.mAxes[name] = value; }
		public static Vector3 Acceleration { set { Input.mAcceleration = value; } }
		public static IList<Touch> Touches { get { return Input.mTouches; } }

		// The next GUI.Button drawn with this label (or texture name) reports a press.
		public static void PressGuiButton(string label) { GUI.mPressed = label; }

		private static void Hold(string name, bool held)
		{
			if (held) Input.mHeld.Add(name);
			else Input.mHeld.Remove(name);
		}

		// Runs one frame of the given length, in Unity's order.
		public static void Frame(float seconds)
		{
			Time.mFrameCount++;
			Time.mUnscaledDeltaTime = seconds;
			Time.mUnscaledTime += seconds;
			Time.mRealtime += seconds;
			Time.mDeltaTime = seconds * Time.timeScale;
			Time.mTime += Time.mDeltaTime;
			Input.BeginFrame();
			Graphics.mDrawnMeshes.Clear();
			Application.AdvanceLoads();
			RunStarts();
			mFixedTime += Time.mDeltaTime;
			float frameDelta = Time.mDeltaTime;
			Time.mDeltaTime = Time.fixedDeltaTime;
			for (; mFixedTime >= Time.fixedDeltaTime; mFixedTime -= Time.fixedDeltaTime) Broadcast("FixedUpdate");
			Time.mDeltaTime = frameDelta;
			Broadcast("Update");
			foreach (Coroutine co in mCoroutines.ToArray())
				if (!co.mDone && co.Ready) co.Step();
			Broadcast("LateUpdate");
			Render();
			Broadcast("OnGUI");
			while (mPendingDestroys.Count > 0)
			{
				Object target = mPendingDestroys[0];
				mPendingDestroys.RemoveAt(0);
				Object.DestroyImmediate(target);
			}
		}

		// Start runs once, before the first Update, for each enabled behaviour on an active object.
		private static void RunStarts()
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.ReadyToStart) mb.RunStart();
		}

		private static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in GameObject.AllObjects())
				foreach (Component c in go.mComponents)
					if (c is MonoBehaviour mb) list.Add(mb);
			return list;
		}

		private static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (Running(mb)) mb.CallMessage(message);
		}

		private static bool Running(MonoBehaviour mb) { return mb.mLifeLive && mb.mLifeStarted && !mb.mDestroyed; }

		// The render messages (meshes drawn this frame were queued since the frame began): objects with a
		// renderer are told before rendering, every behaviour after it,
		// and behaviours on enabled cameras get the post-render and image-effect calls. Nothing is drawn.
		private static void Render()
		{
			List<MonoBehaviour> behaviours = Behaviours();
			foreach (MonoBehaviour mb in behaviours)
			{
				Renderer renderer = mb.GetComponent<Renderer>();
				if (renderer != null && renderer.enabled && Running(mb)) mb.CallMessage("OnWillRenderObject");
			}
			foreach (MonoBehaviour mb in behaviours)
				if (Running(mb)) mb.CallMessage("OnRenderObject");
			foreach (MonoBehaviour mb in behaviours)
			{
				Camera camera = mb.GetComponent<Camera>();
				if (camera == null || !camera.enabled || !Running(mb)) continue;
				mb.CallMessage("OnPostRender");
				mb.CallMessageWithTwo("OnRenderImage", new RenderTexture(Screen.width, Screen.height, 24), new RenderTexture(Screen.width, Screen.height, 24));
			}
		}

		// Destroys every object and clears time, input, PlayerPrefs and what was recorded.
		public static void Reset()
		{
			foreach (GameObject go in GameObject.AllObjects())
				if (!go.mDestroyed && go.transform.parent == null) go.DestroyNow();
			GameObject.ForgetAll();
			mCoroutines.Clear();
			mPendingDestroys.Clear();
			mAnalyticsEvents.Clear();
			mAndroidCalls.Clear();
			mLoadedLevels.Clear();
			mSocialCalls.Clear();
			mSignInSucceeds = false;
			Social.Reset();
			Debug.mLog.Clear();
			PlayerPrefs.DeleteAll();
			Time.Reset();
			Input.Reset();
			GUI.mPressed = null;
			AudioListener.volume = 1.0f;
			mFixedTime = 0.0f;
			Application.mLoads.Clear();
			Application.mLoadedLevelName = "";
			Application.mPlatform = RuntimePlatform.LinuxPlayer;
			Application.mQuitRequested = false;
			SystemInfo.mGraphicsDeviceName = "";
			SystemInfo.mSupportsComputeShaders = true;
			Random.InitState(0);
		}
	}
}
