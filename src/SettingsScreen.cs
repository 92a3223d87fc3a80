/*
 * Lets the player edit Options. Start copies the current input mode and volumes into the toggles
 * and sliders, then registers handlers. Those handlers write changes back to Options.Instance, and
 * the back button saves them.
 */
using UnityEngine;

public class SettingsScreen : MonoBehaviour
{
	public UIToggle mTouch;
	public UIToggle mAccelerometer;
	public UIToggle mGamepad;
	public UISlider mSoundFxVolume;
	public UISlider mMusicVolume;
	public UIButton mBackButton;
	public UILabel mVersionLabel;
	
	void Start()
	{
		if( !Options.Instance )
		{
			Debug.LogError( "Options instance not found!" );
		}

		// Each value is set before its handler is added, so loading the current settings does not
		// write them back.
		if( mTouch )
		{
			mTouch.value = ( Options.Instance.InputMode == Options.eInputMode.kTouch );
			EventDelegate.Add( mTouch.onChange, OnTouchChange );
		}
		
		if( mAccelerometer )
		{
			mAccelerometer.value = ( Options.Instance.InputMode == Options.eInputMode.kAccelerometer );
			EventDelegate.Add( mAccelerometer.onChange, OnAccelerometerChange );
		}

		if( mGamepad )
		{
			mGamepad.value = ( Options.Instance.InputMode == Options.eInputMode.kGamepad );
			EventDelegate.Add( mGamepad.onChange, OnGamepadChange );
		}
		
		if( mSoundFxVolume )
		{
			mSoundFxVolume.value = Options.Instance.SoundFxVolume;	
			EventDelegate.Add( mSoundFxVolume.onChange, OnSoundFxVolumeChange );
		}

		if( mMusicVolume )
		{
			mMusicVolume.value = Options.Instance.MusicVolume;
			EventDelegate.Add( mMusicVolume.onChange, OnMusicVolumeChange );
		}

		if( mBackButton )
		{
			EventDelegate.Add( mBackButton.onClick, OnBackButtonClick );
		}

		if( mVersionLabel )
		{
			mVersionLabel.text = JavaUtil.getVersion();
		}
	}

	void OnTouchChange()
	{
		if( !Options.Instance )
		{
			Debug.LogError( "Options instance not found!" );
		}
		
		// Only a toggle switching on sets the mode; a toggle switching off changes nothing.
		if( mTouch.value )
		{
			Options.Instance.InputMode = Options.eInputMode.kTouch;
		}
	}

	/// <summary>
	/// Sets the three toggles so that only the gamepad one is on.
	/// </summary>
	void ForceGamepad()
	{
		mTouch.value = false;
		mAccelerometer.value = false;
		mGamepad.value = true;
	}

	void OnAccelerometerChange()
	{
		if( !Options.Instance )
		{
			Debug.LogError( "Options instance not found!" );
		}
		
		if( mAccelerometer.value )
		{
			Options.Instance.InputMode = Options.eInputMode.kAccelerometer;
		}
	}
	
	void OnGamepadChange()
	{
		if( !Options.Instance )
		{
			Debug.LogError( "Options instance not found!" );
		}
		
		if( mGamepad.value )
		{
			Options.Instance.InputMode = Options.eInputMode.kGamepad;
		}
	}
	
	void OnSoundFxVolumeChange()
	{
		if( !Options.Instance )
		{
			Debug.LogError( "Options instance not found!" );
		}
		
		// This changes Options in memory; it is written out only by Save in OnBackButtonClick.
		Options.Instance.SoundFxVolume = mSoundFxVolume.value;
	}
	
	void OnMusicVolumeChange()
	{
		if( !Options.Instance )
		{
			Debug.LogError( "Options instance not found!" );
		}
		
		Options.Instance.MusicVolume = mMusicVolume.value;
	}

	void OnBackButtonClick()
	{
		Options.Instance.Save();
	}
}
