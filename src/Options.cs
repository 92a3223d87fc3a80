/*
 * Keeps the input mode and the sound effect and music volumes in one shared component, loads them
 * from PlayerPrefs when the first instance wakes, and writes them back on Save. Both volumes are
 * clamped to 0..1. The sound effect volume drives the global AudioListener volume. The music
 * volume goes to whichever AudioSource was last assigned to BackgroundMusic, both when the source
 * is assigned and whenever the volume changes.
 */
using UnityEngine;

public class Options : MonoBehaviour
{
	public enum eInputMode
	{
		kTouch,
		kAccelerometer,
		kGamepad,
	}
	// Private Properties
	private static Options	mInstance 			= null;
	
	private AudioSource     mBackgroundMusic;
    private float           mSoundFxVolume;
    private float           mMusicVolume;
    private eInputMode      mInputMode;
		
	// Public Properties
	public static Options Instance
	{
		get { return mInstance; }
	}
	
	public AudioSource BackgroundMusic
	{
		set
		{
			mBackgroundMusic = value;
			// A null source is stored but left alone. Assigning a source later still picks up the
			// current music volume, so MusicVolume can be set before BackgroundMusic.
			if (mBackgroundMusic)
			{
                mBackgroundMusic.volume = mMusicVolume;
			}
		}
	}

    public eInputMode InputMode
    {
        get { return mInputMode; }
        set { mInputMode = value; }
    }
	
	public float SoundFxVolume
	{
		get { return mSoundFxVolume; }
		set 
		{ 
            mSoundFxVolume = Mathf.Clamp(value, 0.0f, 1.0f); 
            // The listener volume scales everything heard, music included.
            AudioListener.volume = mSoundFxVolume;
		}
	}
	
	public float MusicVolume
	{
		get { return mMusicVolume; }
		set 
		{ 
            mMusicVolume = Mathf.Clamp(value, 0.0f, 1.0f);
            if (mBackgroundMusic)
            {
                mBackgroundMusic.volume = mMusicVolume;
            }
		}
	}

	// Private Methods
	void Awake()
	{
		// Enforce singleton
		if (Instance != null)
		{
			// A second instance removes only this component and skips Load, so mInstance and its
			// values stay with the first.
			DestroyImmediate(this);
			return;
		}

        mInstance = this;
        Load();
	}
	
	// Public Methods
	public void Load()
	{
        // Goes through the property setters, so loaded volumes are clamped and applied at once.
        // Missing keys default to touch input and full volume.
        InputMode = (eInputMode)PlayerPrefs.GetInt("InputMode", (int)eInputMode.kTouch);
        SoundFxVolume = PlayerPrefs.GetFloat("SoundFxVolume", 1.0f);
        MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 1.0f);
	}
	
	public void Save()
	{
        PlayerPrefs.SetInt("InputMode", (int)mInputMode);
        PlayerPrefs.SetFloat("SoundFxVolume", mSoundFxVolume);
        PlayerPrefs.SetFloat("MusicVolume", mMusicVolume);
        PlayerPrefs.Save();
	}
}
