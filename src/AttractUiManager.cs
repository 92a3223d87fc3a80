/*
 * Pauses and resumes the attract screen. Escape forwards a click to the pause button, and the
 * button callbacks then freeze or restore the time scale and the cinemas. The main-menu callback
 * resets the cinemas and hands control to Game.
 */
using UnityEngine;

public class AttractUiManager : MonoBehaviour
{
	public GameObject mPauseClickGo;
	
	private float mTimeScaleOnPause = 0f;
	private bool mPauseEnabled = false;
	
	private void Update()
	{
		if( Input.GetKeyUp( KeyCode.Escape ) && !mPauseEnabled )
		{
			mPauseClickGo.SendMessage( "OnClick" );
		}
	}
	
	public void OnResumeButtonFinished()
	{
		if( !mPauseEnabled )
			return;
		
		Time.timeScale = mTimeScaleOnPause;
		mPauseEnabled = false;
		
		CinemaManager.ResumePlayingCinemas();
	}
	
	public void OnPauseButtonFinished()
	{
		if( mPauseEnabled )
			return;
		
		// The previous scale is saved so resume restores it instead of assuming 1.
		mTimeScaleOnPause = Time.timeScale;
		Time.timeScale = 0;
		mPauseEnabled = true;
		
		CinemaManager.PausePlayingCinemas();
	}
	
	public void OnMainMenuButtonFinished()
	{
		if( Game.Instance && enabled )
		{
			CinemaManager.Reset();
			Time.timeScale = 1;
			
			Game.Instance.MainMenu();
			
			// Once this is disabled, the enabled guard turns repeated clicks into no-ops.
			enabled = false;
		}
	}
}
