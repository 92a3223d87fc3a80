using UnityEngine;

public class LevelLoader : MonoBehaviour {
	public UISprite mLoadingBarUi;

	private AsyncOperation	mAsyncLoading;
	/// <summary>
	/// Entries must stay in eLevelIds order, since Load indexes this array by the enum's integer
	/// value; for example, Track01 is 3.
	/// </summary>
	private string[]		mLevelNames = new string[]{"Splash", "MainMenu", "Hangar", "Track01", "track01_integrate", "Track01b", "Track02", "AttractMode"};

	public enum eLevelIds {
		Splash = 0,
		MainMenu,
		Hangar,
		Track01,
		track01_integrate,
		Track01b,
		track02,
		AttractMode,
	}

	//-------------------------------------------------------------------
	// UI bar sets to 0 when enabled
	private void OnEnable() {
		SetLoadingBarProgress(0.0f);
	}

	//-------------------------------------------------------------------
	// Update loading bar ui
	private void Update() {
		SetLoadingBarProgress(mAsyncLoading.progress);
	}

	//-------------------------------------------------------------------
	// Load level based on level ID
	public System.Collections.IEnumerator Load(eLevelIds level) {
		// Toggle loading screen
		gameObject.SetActive(true);
		// StartCoroutine needs this object active, so the screen is shown first. Its OnEnable also
		// resets the bar to 0.
		yield return StartCoroutine(LoadInternal(mLevelNames[(int)level]));
		gameObject.SetActive(false);
	}

	//-------------------------------------------------------------------
	// Load level base on level name
	public System.Collections.IEnumerator Load(string level) {
		// Toggle loading screen
		gameObject.SetActive(true);
		yield return StartCoroutine(LoadInternal(level));
		gameObject.SetActive(false);
	}

	//-------------------------------------------------------------------
	// Set loading bar progress ui
	private void SetLoadingBarProgress(float progress) {
		if (mLoadingBarUi) {
			mLoadingBarUi.fillAmount = progress;
		}
	}

	//-------------------------------------------------------------------
	// Load level
	private System.Collections.IEnumerator LoadInternal(string levelName) {
		mAsyncLoading = Application.LoadLevelAsync(levelName);
		// Yielding the operation resumes only when the level has finished loading.
		yield return mAsyncLoading;
	}
}
