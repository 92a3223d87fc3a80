/*
 * Runs the in-race pause menu. Escape, when no cinema is playing and the HUD is shown, clicks the
 * pause button, hides the HUD and sets the time scale to 0. Resume shows the HUD and sets the
 * scale back to 1. Main menu and restart reset the cinemas, restore time, hand off to Game and
 * disable this component.
 */
using UnityEngine;

public class InRaceUiManager : MonoBehaviour 
{
	public GameObject mPauseClickGo;
	public GameObject mRaceHudGo;
	
	private bool mPauseEnabled = false;
	
	void Update()
	{
		if( !CinemaManager.IsCinemaPlaying )
		{
			if( mRaceHudGo.activeSelf )
			{
				if( Input.GetKeyDown( KeyCode.Escape ) && !mPauseEnabled )
				{
					mPauseClickGo.SendMessage("OnClick");
			
					mRaceHudGo.SetActive( false );
					// This flag blocks a second pause until OnResumeButtonFinished clears it.
					mPauseEnabled = true;
					Time.timeScale = 0;
				}
			}
		}
	}
	
	public void OnResumeButtonFinished()
	{
		mRaceHudGo.SetActive( true );
		// Resume always sets the scale to 1 rather than a saved value.
		Time.timeScale = 1;
		mPauseEnabled = false;
	}
	
	public void OnMainMenuButtonFinished()
	{
		if( Game.Instance && enabled )
		{
			CinemaManager.Reset();
			Time.timeScale = 1;
			
			Game.Instance.MainMenu();
			
			enabled = false;
		}
	}

	public void ShowLeaderboardUI()
	{
		// The raced track's best-time board, by its mapped name.
		LeaderboardMappings.Initialize();
		GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(LeaderboardMappings.GetBestTimeLeaderboardName(Track.Instance.name), GooglePlayGames.BasicApi.LeaderboardTimeSpan.AllTime, null);

	}
	
	public void ShowAchievementsUI()
	{
		Social.Active.ShowAchievementsUI();
	}
	
	public void OnRestartButtonFinished()
	{
		// Disabling after the hand-off makes repeated clicks no-ops.
		if( Game.Instance && enabled )
		{
			CinemaManager.Reset();
			Time.timeScale = 1;
			
			Game.Instance.Race( Track.Instance.name );
			
			enabled = false;
		}
	}
}
