/*
 * Keeps a boost meter in [0, 1] on the plane's GameObject. SpeedGaugeFillUpMessage queues 0.35 of
 * fill, and Update pours queued fill in at an accelerating per-frame rate. Trigger spends the
 * meter on a boost whose length grows with the square of the fill, starting it in PlaneController
 * by sending SpeedBoostMessageDurationBased; Update then drains the meter and does no filling
 * until the boost time passes. Listeners hear level changes and idle frames, and named effects on
 * the plane's EffectManager mark charging, full and discharging. While the PlaneController is
 * disabled, the gauge is emptied every frame.
 */
using U = UnityEngine;

// -----------------------------------------------------------------------------
public class PlaneSpeedBoostGaugeController : U.MonoBehaviour
{
	private const float kFillUpAmount = 0.35f;
	
	public delegate void OnGaugeChangedCallback(float gaugeLevel);
	public delegate void OnGaugeIdleCallback();
	
	public OnGaugeChangedCallback OnGaugeChangedListener = null;
	public OnGaugeIdleCallback OnGaugeIdleListener = null;
	
	public string mUiMeterPath = "";
	
    private float mMeterAmount = 0.0f;
    private bool  mTriggered = false;
    /// <summary>
    /// Seconds of boost from a full meter; see Trigger.
    /// </summary>
    private float mSpeedBoostDurationMaxInSec = 2.0f;
	private UISprite mUiMeter = null;
	private float mSpeedBoostTimeLapsed = 0.0f;
    private float mSpeedBoostTimeTotal = 0.0f;
    private float mMeterAmountOnTriggered = 0.0f;
    private bool mIsGaugeStarted = false;

    // ---
    private float mFillUpAmountRequested = 0.0f;
    /// <summary>
    /// Fill speed grows by mFillAcceleration per second and is capped at mFillSpeedMax per second,
    /// applied as a per-frame amount.
    /// </summary>
    private float mFillAcceleration = 0.05f;
    private float mFillSpeedMax = 0.5f;
    private float mFillCurrentSpeed = 0.0f;
    
    private PlaneController mPlaneController = null;
    
    public float Meter
    {
        get{ return mMeterAmount; }
    }
    
    public bool MeterFull
    {
        get{ return mMeterAmount >= 1.0f; }
    }

	void Start()
	{
        // Update and the effect helpers depend on this PlaneController on the same object.
        mPlaneController = GetComponent<PlaneController>();
	}

	void Update()
	{
        if(mPlaneController.enabled)
        {
            // Currently speed boosting
            if(mTriggered)
            {
                if(mSpeedBoostTimeLapsed <= mSpeedBoostTimeTotal)
                {
                    // Drains 1/total of the gauge per second, so the meter empties over the boost
                    // time; a boost shorter than the frame drains the whole gauge at once.
                    Deplete(U.Mathf.Min(U.Time.deltaTime/ mSpeedBoostTimeTotal, 1.0f)); // Deplete
                    mSpeedBoostTimeLapsed += U.Time.deltaTime;
                }
                else
                {
                    // The discharge effect stops once the boost time has passed; filling resumes
                    // on the next frame.
                    mTriggered = false;
					StopBoostDischargeEffect();
                }
            }
            // Not full yet
            else if(!MeterFull)
            { 
                // Remembered so the charge effect starts on the frame filling begins.
                float oldSpeed = mFillCurrentSpeed;

                if(mFillUpAmountRequested > 0.0f)
                {
                    mFillCurrentSpeed += mFillAcceleration* U.Time.deltaTime;
                    // E.g. at 0.02 s frames the step grows by 0.001 a frame up to 0.01, half the
                    // gauge per second, after ten frames. The last step can overshoot and leave
                    // the request negative, which the next frame treats as empty.
                    mFillCurrentSpeed = U.Mathf.Clamp(mFillCurrentSpeed, 0.0f, mFillSpeedMax* U.Time.deltaTime );
                    mFillUpAmountRequested -= mFillCurrentSpeed;
                }
                else{
                    mFillCurrentSpeed = 0.0f;
                }
            
                // Called even with zero, which fires the idle listener.
                Fill(mFillCurrentSpeed); // Fill Up
            
                if(oldSpeed == 0 && mFillCurrentSpeed > 0 && !MeterFull)
                    PlayBoostChargeEffect();
                
                if(oldSpeed == 0 && mFillCurrentSpeed == 0 )
                    StopBoostChargeEffect();
                
                // A full meter ends charging and drops any remaining request, so surplus fill is
                // lost.
                if(MeterFull)
                {
                    StopBoostChargeEffect();
                    PlayBoostFullEffect();
                    mFillUpAmountRequested = 0.0f;
                }
            }
        }
        else
            Reset();
	}
	
	void Reset()
    {
        // Runs every frame while the PlaneController is disabled, emptying the meter and stopping
        // all three effects.
        Deplete(1.0f);
	    mTriggered = false;
	    mFillCurrentSpeed = 0.0f;
		StopBoostChargeEffect();
		StopBoostFullEffect();
		StopBoostDischargeEffect();
    }
    
    void SpeedGaugeFillUpMessage()
    {
		if(!MeterFull)
        	mFillUpAmountRequested += PlaneSpeedBoostGaugeController.kFillUpAmount;
    }
    
    void Fill(float value)
    {
        if(value < 0 || value > 1)    
        {
            U.Debug.LogError("Value : " + value + " is out of range. Value must be within range [0, 1]");
            return;
        }
        
        mMeterAmount = U.Mathf.Clamp(mMeterAmount + value, 0.0f, 1.0f);
        
        // Callback
        if(value > 0 && value < 1)
        {
            if(OnGaugeChangedListener != null)
                OnGaugeChangedListener(mMeterAmount);
        }
        else
        {
			if(OnGaugeIdleListener != null)
                OnGaugeIdleListener ();
        }
    }

	void PlayBoostChargeEffect()
	{
		mPlaneController.EffectManager.Emit("BoostCharge", true);
	}

	void StopBoostChargeEffect()
	{
		mPlaneController.EffectManager.Stop("BoostCharge", false);
	}
	
	void PlayBoostFullEffect()
	{
		mPlaneController.EffectManager.Emit("BoostFull", true);
	}
	
	void StopBoostFullEffect()
	{
		mPlaneController.EffectManager.Stop("BoostFull", false);
	}
	
	void PlayBoostDischargeEffect()
	{
		mPlaneController.EffectManager.Emit("BoostDischarge", false);
	}
	
	void StopBoostDischargeEffect()
	{
		mPlaneController.EffectManager.Stop("BoostDischarge", false);
	}

    void Deplete(float value)
    {
        if(value < 0 || value > 1)    
        {
            U.Debug.LogError("Value : " + value + " is out of range. Value must be within range [0, 1]");
            U.Debug.DebugBreak();
            return;
        }

        mMeterAmount = U.Mathf.Clamp(mMeterAmount - value, 0.0f, 1.0f);

        // Only a real drain notifies listeners.
        if(OnGaugeChangedListener != null && value > 0.0f)
            OnGaugeChangedListener(mMeterAmount);
    }
    
    public void Trigger()
    {
	    // Needs some charge, no gauge boost in progress, and no boost already active on the plane.
	    if(mMeterAmount > 0 && !mTriggered && !mPlaneController.IsSpeedBoostActive)
	    {
		    mTriggered = true;
		    mSpeedBoostTimeLapsed = 0.0f;
            mMeterAmountOnTriggered = mMeterAmount;
			// Duration grows with the square of the charge: a full meter gives 2 s, half gives 0.5
			// s.
			mSpeedBoostTimeTotal = mSpeedBoostDurationMaxInSec* U.Mathf.Pow(mMeterAmountOnTriggered, 2);
			
			// Sfx
			StopBoostFullEffect();
			// With RequireReceiver, Unity reports an error if no component on the object handles
			// the message.
			PlayBoostDischargeEffect();
			
			// Send msg to plane controller
		    SendMessage("SpeedBoostMessageDurationBased", mSpeedBoostTimeTotal, U.SendMessageOptions.RequireReceiver);
	    }
    }
}
