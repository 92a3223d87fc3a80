/*
 * Drives the race HUD labels and the boost gauge. On enable it activates the UI root for the
 * chosen input mode, then finds the gauge sprite and its charge and full markers under that root.
 * It also starts two coroutines that poll every two seconds until the player's plane carries the
 * gauge or collision controller, then install this class's listeners on it. The Set methods write
 * positions, laps and times into labels, reusing one StringBuilder.
 */
using UnityEngine;
using System.Text;
using System.Collections;

public class RaceHudManager : MonoBehaviour
{
	public delegate void OnRaceStartedCallback();
	/// <summary>
	/// Called by OnRaceStarted when it is set.
	/// </summary>
	public OnRaceStartedCallback OnRaceStartedListener;
	
	public UILabel mUiCurrentPosition;
	public UILabel mUiTotalPositions;
	public UILabel mUiCurrentLap;
	public UILabel mUiTotalLaps;
	public UILabel mUiCurrentLapTime;
	public UILabel mUiTotalTime;
	public GameObject mFinalLapMessageGo;
	
	public GameObject mTouchGo;
	public GameObject mGamepadGo;
	public GameObject mAccelerometerGo;
	
	public string mUiBoostGaugeGoName;
	public string mUiBoostGaugeChargeGoName;
	public string mUiBoostGaugeFullGoName;
	
	private UISprite mUiBoostGauge;
	private GameObject mUiBoostGaugeChargeGo;
	private GameObject mUiBoostGaugeFullGo;
	
	private GameObject mRaceManagerGo;
	
	/// <summary>
	/// Shared by the Set methods; each one resets Length to 0 before appending, so no earlier text
	/// carries over.
	/// </summary>
	private StringBuilder mStringBuilder = new StringBuilder();
	
	/// <summary>
	/// Loops until the player and its gauge controller exist, then ends. The listeners are
	/// assigned, not added, so any earlier listeners are replaced.
	/// </summary>
	private IEnumerator ConnectBoostGaugeHud( float interval )
	{
		while( true )
		{
			if( PlaneManager.Instance && PlaneManager.Instance.Player )
			{
				PlaneSpeedBoostGaugeController gaugeController = PlaneManager.Instance.Player.GetComponent<PlaneSpeedBoostGaugeController>();
				if( gaugeController )
				{
					gaugeController.OnGaugeChangedListener = BoostGaugeChangedListener;
					gaugeController.OnGaugeIdleListener = BoostGaugeIdleListener;
					yield break;
				}
			}
			
			yield return new WaitForSeconds( interval );
		}
	}
	
	#region CollisionControllerHooks
	
	/// <summary>
	/// Same polling pattern as the gauge hookup, but it installs the three collision listeners.
	/// </summary>
	private IEnumerator ConnectToHighDamageWarningHud( float interval )
	{
		while( true )
		{
			if( PlaneManager.Instance && PlaneManager.Instance.Player )
			{
				PlaneCollisionController collisionController = PlaneManager.Instance.Player.GetComponent<PlaneCollisionController>();
				if( collisionController )
				{
					collisionController.OnNoDamageListener = PlaneCollisionNoDamageListener;
					collisionController.OnHighDamageListener = PlaneCollisionHighDamageListener;
					collisionController.OnDestroyedListener = PlaneCollisionDestroyedListener;
					yield break;
				}
			}
			
			yield return new WaitForSeconds( interval );
		}
	}
		
	#endregion // CollisionControllerHooks
	
	/// <summary>
	/// Every enable re-applies the input mode and restarts both hookup coroutines.
	/// </summary>
	private void OnEnable()
	{
		SetInputModeOnEnable();
		StartCoroutine( ConnectBoostGaugeHud( 2.0f ) );
		StartCoroutine( ConnectToHighDamageWarningHud( 2.0f ) );
	}
	
	private void SetInputModeOnEnable()
	{
		GameObject activeUiGo = null;
		// Only the chosen root is activated, and the other two are deactivated. An unknown mode
		// changes nothing and passes null on.
		switch( Options.Instance.InputMode )
		{
		case Options.eInputMode.kGamepad:
			{
				mGamepadGo.SetActive( true );
				mTouchGo.SetActive( false );
				mAccelerometerGo.SetActive( false );
				activeUiGo = mGamepadGo;
			}
			break;
		case Options.eInputMode.kAccelerometer:
			{
				mAccelerometerGo.SetActive( true );
				mGamepadGo.SetActive( false );
				mTouchGo.SetActive( false );
				activeUiGo = mAccelerometerGo;
			}
			break;
		case Options.eInputMode.kTouch:
			{
				mTouchGo.SetActive( true );
				mGamepadGo.SetActive( false );
				mAccelerometerGo.SetActive( false );
				activeUiGo = mTouchGo;
			}
			break;
		
		default:
			break;
		}
		
		AcquireComponents( activeUiGo );
	}
	
	private void AcquireComponents( GameObject activeUiGo )
	{
		//store stored values (also used when input mode changed so we want to make sure these are stored but not lost during transition to another ui)
		float prevBoostValue = 0.0f; //backup the boost gauge value
		// Carries the gauge fill over to the new root's sprite; with no previous sprite it starts
		// from 0.
		if( mUiBoostGauge )
		{
			prevBoostValue = mUiBoostGauge.fillAmount;
		}
		
		// store new gameobjects and components
		if( activeUiGo != null )
		{
			mUiBoostGauge = Helpers.FindComponent<UISprite>( mUiBoostGaugeGoName, activeUiGo.transform, true );
			mUiBoostGaugeChargeGo = Helpers.FindGameObject( mUiBoostGaugeChargeGoName, activeUiGo.transform, true );
			mUiBoostGaugeFullGo = Helpers.FindGameObject( mUiBoostGaugeFullGoName, activeUiGo.transform, true );
		}
	
		//Initialize stuff
		if( mUiBoostGauge )
		{
			mUiBoostGauge.fillAmount = prevBoostValue;
		}
		if( mUiBoostGaugeChargeGo )
		{
			mUiBoostGaugeChargeGo.SetActive( false );
		}
		if( mUiBoostGaugeFullGo )
		{
			mUiBoostGaugeFullGo.SetActive( false );
		}
		
		// Both markers are hidden first, then this call re-shows the right one. For example, 1
		// shows the full marker and 0.4 shows the charge marker.
		BoostGaugeChangedListener( prevBoostValue );
	}
	
	public void SetCurrentPosition( int pos )
	{
		if( mUiCurrentPosition )
		{
			string newPos = pos.ToString();
			// The OnClick message is sent only when the position actually changes, before the new
			// text is assigned.
			if( mUiCurrentPosition.text != newPos )
				mUiCurrentPosition.SendMessage("OnClick");
			
			mUiCurrentPosition.text = newPos;
		}
	}
	
	public void SetTotalPositions( int total )
	{
		mStringBuilder.Length = 0;
		mStringBuilder.Append( total );
		
		if( mUiTotalPositions )
			mUiTotalPositions.text = mStringBuilder.ToString();
	}
	
	public void SetCurrentLap( int lap )
	{
		mStringBuilder.Length = 0;
		mStringBuilder.Append( lap );
		
		if( mUiCurrentLap )
		{
			string newLap = mStringBuilder.ToString();
			if( mUiCurrentLap.text != newLap )
				mUiCurrentLap.SendMessage("OnClick");
			
			mUiCurrentLap.text = newLap;
		}
	}
	
	public void SetTotalLaps( int total )
	{
		mStringBuilder.Length = 0;
		mStringBuilder.Append( total );
		
		if( mUiTotalLaps )
			mUiTotalLaps.text = mStringBuilder.ToString();
	}
	
	public void SetCurrentLapTime( float time )
	{
		if( mUiCurrentLapTime )
		{
			// Format is MM:SS:hh. For example, 75.347 gives hundredths (int)7534.7 % 100 = 34,
			// seconds 15 and minutes 1, producing "01:15:34". Minutes of 100 or more print in
			// full.
			int hundredths = ( int )( time * 100 ) % 100;
			int seconds = ( int ) ( time % 60 );
			int minutes = ( int ) ( time / 60 );
			
			mStringBuilder.Length = 0;
			if( minutes < 10 )
			{
				mStringBuilder.Append( '0' );
			}
			mStringBuilder.Append( minutes );
			
			mStringBuilder.Append( ':' );
			
			if( seconds < 10 )
			{
				mStringBuilder.Append( '0' );
			}
			mStringBuilder.Append( seconds );
			
			mStringBuilder.Append( ':' );
			if( hundredths < 10 )
			{
				mStringBuilder.Append( '0' );
			}
			mStringBuilder.Append( hundredths );
			
			mUiCurrentLapTime.text = mStringBuilder.ToString();
		}
	}
	
	public void SetTotalTime( float time )
	{
		if( mUiTotalTime )
		{
			// Same MM:SS:hh formatting as the lap time.
			int hundredths = ( int )( time * 100 ) % 100;
			int seconds = ( int ) ( time % 60 );
			int minutes = ( int ) ( time / 60 );
			
			mStringBuilder.Length = 0;
			if( minutes < 10 )
			{
				mStringBuilder.Append( '0' );
			}
			mStringBuilder.Append( minutes );
			
			mStringBuilder.Append( ':' );
			
			if( seconds < 10 )
			{
				mStringBuilder.Append( '0' );
			}
			mStringBuilder.Append( seconds );
			
			mStringBuilder.Append( ':' );
			if( hundredths < 10 )
			{
				mStringBuilder.Append( '0' );
			}
			mStringBuilder.Append( hundredths );
			
			mUiTotalTime.text = mStringBuilder.ToString();
		}
	}
	
	public void ShowFinalLapMessage()
	{
		if( mFinalLapMessageGo )
		{
			mFinalLapMessageGo.SendMessage( "OnClick" );
		}
	}
	
	private void BoostGaugeChangedListener( float value )
	{
		// Values outside [0,1] are logged and leave the gauge unchanged.
		if( value < 0 || value > 1 )
		{
			Debug.LogError( "Value : " + value + " is out of range. Value must be within range [0, 1]" );
			return;
		}
		
		if( mUiBoostGauge )
		{
			mUiBoostGauge.fillAmount = value;
			
			// Below 1, the charge marker shows and the full marker hides; exactly 1 swaps them.
			if( mUiBoostGauge.fillAmount < 1 )
			{	
				if( mUiBoostGaugeChargeGo )
				{
					mUiBoostGaugeChargeGo.SetActive( true );
				}
				
				if( mUiBoostGaugeFullGo )
				{
					mUiBoostGaugeFullGo.SetActive( false );
				}
			}
			else
			{
				if( mUiBoostGaugeChargeGo )
				{
					mUiBoostGaugeChargeGo.SetActive( false );
				}
				
				if( mUiBoostGaugeFullGo )
				{
					mUiBoostGaugeFullGo.SetActive( true );
				}
			}
		}
	}
	
	private void BoostGaugeIdleListener()
	{
		// Hides only the charge marker; the full marker keeps its state.
		if( mUiBoostGaugeChargeGo )
		{
			mUiBoostGaugeChargeGo.SetActive( false );
		}
	}
	
	/// <summary>
	/// Installed as collision listeners; these three handlers do nothing.
	/// </summary>
	private void PlaneCollisionNoDamageListener()
	{
	}
	
	private void PlaneCollisionHighDamageListener()
	{
	}
	
	void PlaneCollisionDestroyedListener()
	{
	}
	
	public void OnRaceStarted()
	{
		if( OnRaceStartedListener != null )
		{	
			OnRaceStartedListener();
		}
	}
}
