/*
 * Runs the main menu: each time it is enabled it restarts the intro fade and rewinds both launch
 * tweens, and its button handlers pass a race or attract-mode request to the Game singleton.
 */
using UnityEngine;

public class MainMenuManager : MonoBehaviour {
	public GameObject				mIntroFade;
	public GameObject				mLaunchRace;
	public GameObject				mLaunchAttractMode;
	public CourseSelectUiManager	mCourseSelectManager;

	//-------------------------------------------------------------------
	// Main intro tween orchestration
	private void OnEnable() {
		mIntroFade.GetComponent<TweenAlpha>().ResetToBeginning();
		// Only the intro fade is switched on to play; the two launch tweens below are rewound but
		// left in their current enabled state.
		mIntroFade.GetComponent<TweenAlpha>().enabled = true;

		mLaunchRace.GetComponent<TweenAlpha>().ResetToBeginning();
		mLaunchAttractMode.GetComponent<TweenAlpha>().ResetToBeginning();
	}

	//-------------------------------------------------------------------
	// Parent to game
	void Start () {
		if (Game.Instance) {
			transform.parent = Game.Instance.transform;
		}
	}

	//-------------------------------------------------------------------
	// Launch race button pressed
	public void LaunchRace() {
		// Nothing happens when no Game instance exists or no course select manager is assigned.
		if (Game.Instance && mCourseSelectManager) {
			Game.Instance.Race(mCourseSelectManager.SelectedTrackName);
		}
	}

	//-------------------------------------------------------------------
	// Launch attract mode button pressed
	public void LaunchAttractMode() {
		if (Game.Instance) {
			Game.Instance.AttractMode();
		}
	}
}
