/*
 * Keeps a static handle to the latest instance and hands its AudioSource to Options while it
 * lives. Both are cleared on destruction.
 */
using UnityEngine;

public class BackgroundMusicController : MonoBehaviour {

    private static BackgroundMusicController mInstance = null;

    void Awake() {
        mInstance = this;
    }

	//  Use this for initialization
	void Start () {
        // Music volume is then not scaled by the AudioListener's global volume.
        GetComponent<AudioSource>().ignoreListenerVolume = true;

        if ( Options.Instance ) {
            Options.Instance.BackgroundMusic = GetComponent<AudioSource>();
        }
    }

    public void Play() {
        GetComponent<AudioSource>().Play();
    }

    public void Stop() {
        GetComponent<AudioSource>().Stop();
    }

    void OnDestroy() {
        if ( Options.Instance ) {
            Options.Instance.BackgroundMusic = null;
        }
        mInstance = null;
    }

    public static BackgroundMusicController Instance {
        get { return mInstance; }
    }
}
