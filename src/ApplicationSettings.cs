using UnityEngine;

public class ApplicationSettings : MonoBehaviour {

    public int mTargetFrameRate = 30;

	//  Use this for initialization.
	void Awake () {
		// Set in Awake so the cap is in place before any Start runs.
		Application.targetFrameRate = mTargetFrameRate;
	}
}
