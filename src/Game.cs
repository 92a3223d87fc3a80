/*
 * Acts as the persistent root object that starts the game and switches levels. Start sets the
 * localization language from the system language and sends a hardware-dependent analytics event on
 * first run only. On incompatible hardware it shows a toast and stops; otherwise it keeps itself
 * across scene loads, adjusts the resolution on Android and loads the splash level. Race,
 * AttractMode and MainMenu all go through LoadLevel, which first destroys the current level's
 * children and then runs the level loader's coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Analytics;

[RequireComponent(typeof(Options))]
public class Game : MonoBehaviour
{
	public LevelLoader mLevelLoader;

    private const string ANALYTICS_EVENT_NAME_MAIN = "AirDerby";
    private const string ANALYTICS_EVENT_NAME_INCOMPATIBLE_HARDWARE = "NA";

	/// <summary>
	/// Filled lazily by the Instance getter and reused after that.
	/// </summary>
	private static Game mInstance = null;

	public static Game Instance
	{
		get
		{
			// The tag lookup runs only while the cache is empty; if the tag or component is
			// missing it logs an error and returns null, so the lookup is tried again on the next
			// access.
			if (mInstance == null)
			{
				GameObject go = GameObject.FindGameObjectWithTag("Game");
				if (go)
				{
					mInstance = go.GetComponent<Game>();
                    if (mInstance == null)
                        Debug.LogError("Game component not found!");
                }
                else
                    Debug.LogError("GameObject with tag 'Game' not found!");
            }

            return mInstance;
        }
    }
    /// <summary>
    /// Start is a coroutine so the splash level loads only after SetResolution has finished
    /// waiting.
    /// </summary>
    private IEnumerator Start()
    {
        Debug.Log("Language = " + Application.systemLanguage.ToString());
        Localization.language = Application.systemLanguage.ToString();

        string eventName = ANALYTICS_EVENT_NAME_MAIN;

        bool bIsCompatible = Utils.IsCompatibleHardware(SystemInfo.graphicsDeviceName);

        if (!bIsCompatible)
        {
            eventName = ANALYTICS_EVENT_NAME_INCOMPATIBLE_HARDWARE;
        }

        // The "one" preference starts at 0, so the event is sent only on a run where the key is
        // still unset or 0; after that it is set to 1.
        if (PlayerPrefs.GetInt("one", 0) == 0)
        {
            Analytics.CustomEvent(eventName, new Dictionary<string, object>
            {
                { "gpuname", SystemInfo.graphicsDeviceName },
                { "locale", Application.systemLanguage.ToString() }
            });

            PlayerPrefs.SetInt("one", 1);
        }

        // Returning here skips DontDestroyOnLoad and every level load, so nothing more happens on
        // this device.
        if (!bIsCompatible)
        {
            Utils.Toast("Sorry, this game isn't compatible with this device.");
            
            Debug.Log("Exiting...");
            yield break;
        }

        Debug.Log("Launching Game...");

	    // Keeps this object, and with it the children that survive DestroyCurrentLevel, alive
	    // through scene changes.
	    DontDestroyOnLoad(this);

        yield return StartCoroutine(SetResolution());

        LoadLevel(LevelLoader.eLevelIds.Splash);
    }

	private void LoadLevel(LevelLoader.eLevelIds level)
	{
		if (!mLevelLoader)
		{
			Debug.LogError("Level loader does not exist!");
			return;
		}

		// The old level is cleared before the loader coroutine starts, so the two levels never
		// exist side by side under this object.
		DestroyCurrentLevel();

		StartCoroutine(mLevelLoader.Load(level));
	}

    private void LoadLevel(string level)
    {
        if (!mLevelLoader)
        {
            Debug.LogError("Level loader does not exist!");
            return;
        }

        DestroyCurrentLevel();

        StartCoroutine(mLevelLoader.Load(level));
    }

    public void Race(string trackName)
    {
        Analytics.CustomEvent("raceStart", null);
        LoadLevel(trackName);
    }

    public void AttractMode()
    {
        LoadLevel(LevelLoader.eLevelIds.AttractMode);
    }

    public void MainMenu()
    {
        LoadLevel(LevelLoader.eLevelIds.MainMenu);
    }

	private void DestroyCurrentLevel()
	{
		// Unity defers Destroy to the end of the frame, so indexing the children while destroying
		// them does not shift later indices; only children named "DoNotDestroy" survive.
		for (int i = 0; i < transform.childCount; ++i)
		{
			var go = transform.GetChild(i).gameObject;

			if (go.name != "DoNotDestroy")
				Destroy(go);
		}
	}

	private IEnumerator SetResolution()
	{
		Debug.Log("Platform detected: " + Application.platform.ToString());

		// On any platform other than Android the coroutine ends at once and the resolution is left
		// unchanged.
		if (Application.platform != RuntimePlatform.Android)
			yield break;

        Texture2D black = new Texture2D(1, 1);
        black.SetPixel(0, 0, Color.black);

		Screen.SetResolution(GameSettings.ScreenWidth, GameSettings.ScreenHeight, true);
        Graphics.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), black);

        // The one-second wait gives the full-screen resolution change time to settle before the
        // new size is logged and Start goes on.
        yield return new WaitForSeconds(1.0f);

		Debug.Log("Resolution changed to: " + Screen.width + " x " + Screen.height);
	}

    public static class GameSettings
    {
        public static int ScreenWidth = 1280;
        public static int ScreenHeight = 720;
    }
}

public static class CollectableParams {
    public static class SpeedBooster {
        public static float mSpeedMultiplier = 1.3f;
        public static float mDuration = 1.0f;//In Seconds
    }
}
