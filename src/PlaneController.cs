/*
 * Flies a plane from per-frame inputs that another component writes through the setter properties.
 * Each Update runs ProcessInput, which adjusts speed, applies smoothed pitch and roll plus a yaw
 * derived from bank, and moves along the forward axis under a height ceiling. It then zeroes the
 * inputs, so they must be set again every frame. Objects tagged Player also drive flap bones
 * through FlapController and Flap, particle trails and the main camera's field of view. Speed
 * boosts run as coroutines started by name; they raise the speed cap by the collectable multiplier
 * and clear it when their wait ends or when Reset runs from OnEnable.
 */
using U = UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlaneController : U.MonoBehaviour
{
	/// <summary>
	/// Drives a group of flaps from the one control signal chosen by mType; the other three
	/// arguments passed to Update are ignored.
	/// </summary>
	[System.Serializable]
	public class FlapController
	{
		public enum eFunctionType
		{
			kPitch,
			kYaw,
			kRoll,
			kBrake
		}
		
		public eFunctionType mType = eFunctionType.kPitch;
		public PlaneController.Flap[]       mFlaps;
		
		
		/// <summary>
		/// Must run before Update because it binds each flap's bone and idle rotation;
		/// PlaneController does this from Awake.
		/// </summary>
		public void Initialize(U.Transform root)
		{
			for(int i = 0; i < mFlaps.Length; ++i)
				mFlaps[i].Initialize(root);
		}
		
		/// <summary>
		/// Every flap in the group gets the same value, in [-1, 1] as PlaneController passes it;
		/// for kBrake that value is 0 or 1.
		/// </summary>
		public void Update(float pitchAngleAppliedNormalized, float yawAngleAppliedNormalized, float rollAngleAppliedNormalized, float brakeAppliedNormalized)
		{
			for(int i = 0; i < mFlaps.Length; ++i)
			{
				if(mType == eFunctionType.kPitch)
					mFlaps[i].Update(pitchAngleAppliedNormalized);
				
				if(mType == eFunctionType.kYaw)
					mFlaps[i].Update(yawAngleAppliedNormalized);
				
				if(mType == eFunctionType.kRoll)
					mFlaps[i].Update(rollAngleAppliedNormalized);
				
				if(mType == eFunctionType.kBrake)
					mFlaps[i].Update(brakeAppliedNormalized);
			}
		}
	}
	
	/// <summary>
	/// One bone found by name under the plane, rotated about mRotationAxis away from its idle local
	/// rotation by an angle bounded by mRotationRange, in degrees.
	/// </summary>
	[System.Serializable]
	public class Flap
	{
		public string 	mBoneName;
		public U.Vector3 	mRotationAxis;
		public U.Vector2 	mRotationRange;
		
		[U.HideInInspector] 
		public U.Transform mBoneTransform;
		
		[U.HideInInspector] 
		public U.Quaternion mIdleBoneRotation;
		
		// ------------------------------------------------------------------------
		public void Initialize(U.Transform root)
		{
			// Searched by name under root; a miss is logged and leaves mBoneTransform null and the
			// idle rotation unset.
			mBoneTransform = Helpers.FindTransform(mBoneName, root, true);
			
			if(mBoneTransform == null)
			{
				U.Debug.LogError("Flap transform " + mBoneName + " not found!");
				return;
			}
			
			// The rest pose is captured once; Update always rotates relative to it rather than the
			// current pose, so deflections do not accumulate.
			mIdleBoneRotation = mBoneTransform.localRotation;
		}
		
		/// <summary>
		/// Input in [-1, 1] scales mRotationRange.y; e.g. range (-20, 30) and input 0.5 gives 15
		/// degrees. The clamp keeps the result inside range.x and range.y.
		/// </summary>
		public void Update(float inputNormalized)
		{
			// Clamp angle
			float degrees = U.Mathf.Clamp(inputNormalized* mRotationRange.y, mRotationRange.x, mRotationRange.y);
			
			// Calculate rotation
			U.Quaternion rotation = mIdleBoneRotation* U.Quaternion.AngleAxis(degrees, mRotationAxis);
			
			// Apply to bone
			mBoneTransform.localRotation = U.Quaternion.Lerp(mBoneTransform.localRotation, rotation, U.Time.deltaTime* 3.0f);									
		}
	}
	
    /// <summary>
    /// Speeds are world units per second; mSpeedMax is the normal cap that boosts multiply, and
    /// with no input the plane eases toward the midpoint of min and max.
    /// </summary>
    public float mSpeedMin = 0.0f;
    public float mSpeedMax = 10.0f;
    public float mAcceleration = 2f;
    /// <summary>
    /// Deceleration per second at full brake input; braking never takes speed below mSpeedMin.
    /// </summary>
    public float mBrake = 3f;
    public float mDrag = 1.0f;
    
    /// <summary>
    /// mRollSpeed and mPitchSpeed cap the step PlaneSmoothDamp may take toward a target angle and
    /// also divide the flap normalization; mYawSpeed is degrees per second of turn at full bank.
    /// </summary>
    public float mRollSpeed = 8.0f;
    public float mYawSpeed = 2.0f;
    public float mPitchSpeed = 8.0f;
	/// <summary>
	/// Scales both the pull back down toward mHeightLimit and the nose correction applied above it.
	/// </summary>
	public float mSelfCorrectSpeed = 8.0f;
    
    /// <summary>
    /// Bank and pitch targets at full input, in degrees; they are also the divisors for the
    /// normalized angle properties.
    /// </summary>
    public float mRollAngleMax = 90.0f;
    public float mPitchAngleMax = 45.0f;
    
    /// <summary>
    /// Field of view at minimum speed, at maximum speed and at full boost; mFovSpeedBoostSpeed
    /// multiplies how fast the view eases toward its target while boosting.
    /// </summary>
    public float mFovSpeedIdle = 60.0f;
    public float mFovSpeedMax = 90.0f;
    public float mFovSpeedBoost = 110.0f;
    public float mFovSpeedBoostSpeed = 3.0f;
    
    public FlapController[] mFlapControllers;
    
	/// <summary>
	/// UpdateEffects ramps the emission rate of the non-trail systems and the start lifetime of the
	/// trail systems each frame; EnableEffects(true) zeroes them.
	/// </summary>
	public U.ParticleSystem[] mAccelerateTrailParticleSystems;
	public U.ParticleSystem[] mBoostTrailParticleSystems;
	public U.ParticleSystem[] mAccelerateParticleSystems;
	public U.ParticleSystem[] mBoostParticleSystems;
	
	public static string BoostActivationSoundShortName = "Player Activated Boost short";
	public static string BoostActivationSoundLongName = "Player Activated Boost long";
	
	/// <summary>
	/// Parent object that EnableEffects switches on and off.
	/// </summary>
	public U.GameObject mEffectsGo;
	
	private U.Transform mTransform;
    
    private float	mCurrentSpeed 			= 0.0f;
    /// <summary>
    /// Running velocities that PlaneSmoothDamp carries between frames through its ref parameter,
    /// one per axis.
    /// </summary>
    private float   mCurrentRollVelocity 	= 0.0f;
    private float   mCurrentPitchVelocity 	= 0.0f;
    /// <summary>
    /// Set to the collectable multiplier while a boost coroutine runs, and back to 1 when it ends
    /// or on Reset.
    /// </summary>
    private float	mSpeedBoostMultiplier 	= 1.0f;
    private bool	mSpeedBoostEnabled 		= false;

    /// <summary>
    /// World height above which ProcessInput pulls the plane back down; settable through
    /// HeightLimit.
    /// </summary>
    private float 	mHeightLimit 			= 75.0f;
    
    // -------------------------------------------------------------------------
    // Inputs
    // -------------------------------------------------------------------------
    
    private float	mHorizontalInput = 0.0f;
    private float	mVerticalInput = 0.0f;	
    private float	mAccelerationInput = 0.0f;
    private float	mBrakeInput = 0.0f;
    
    private int 	mPlaneId = 0;
    
    private EffectManager mEffectManager;
    private AudioManager mAudioManager;
    
    private bool mCrashed = false;

    // -------------------------------------------------------------------------
    
    public float HorizontalInput
    {
        // The input setters only store values; ProcessInput reads them once and zeroes them, so a
        // controller has to write them every frame.
        set{ mHorizontalInput = value;}
    }

    public float VerticalInput
    {
        set{ mVerticalInput = value;}
    }
    
    public float AccelerationInput
    {
        set{ mAccelerationInput = value;}
    }
    
    public float BrakeInput
    {
        set{ mBrakeInput = value;}
    }
    
    public float CurrentSpeed
    {
        get{ return mCurrentSpeed; }
    }
    
    public float CurrentRollAngle
    {
        // eulerAngles.z lies in [0, 360); values over 180 map to negative, e.g. 350 becomes -10,
        // so the bank is signed around level.
        get{ return mTransform.eulerAngles.z > 180.0f ? -1.0f* (360 - mTransform.eulerAngles.z) : mTransform.eulerAngles.z; }
    }
    
    public float CurrentRollAngleNormalized
    {
        get{ return CurrentRollAngle/ mRollAngleMax; }
    }
    
    public float CurrentRollAngleVelocity
	{
		get { return mCurrentRollVelocity; }
	}
	
    public float CurrentPitchAngle
    {
        // Same signed mapping for pitch, e.g. 330 becomes -30.
        get{ return mTransform.eulerAngles.x > 180.0f ? -1.0f* (360 - mTransform.eulerAngles.x) : mTransform.eulerAngles.x; }
    }
    
	public float CurrentPitchAngleNormalized
    {
        get{ return CurrentPitchAngle/ mPitchAngleMax; }
    }
    
    public float CurrentPitchAngleVelocity
    {
        get{ return mCurrentPitchVelocity; }
    }
    
    public float CurrentTurnAmount
    {
    	// Reduces to CurrentRollAngle times the frame time, e.g. a 30 degree bank over a 0.02 s
    	// frame gives 0.6.
    	get{ return CurrentRollAngleNormalized* mRollAngleMax* U.Time.deltaTime; }
    }
	
	public float HeightLimit
    {
        set{ mHeightLimit = value; }
    }
    
    public EffectManager EffectManager
    {
		get{ return mEffectManager;}
	}

    public bool IsSpeedBoostActive
    {
        get{ return mSpeedBoostEnabled; }
    }
    
    public bool Crashed 
    {
		get{ return mCrashed; }
		// Setting true runs OnCrashed on every set; setting false only clears the flag, so the
		// plane resumes from zero speed.
		set {
			mCrashed = value;
			
			if(mCrashed)
				OnCrashed ();
		}
	}
    
    public int PlaneId
    {
	    get
	    {
		    // Computed from the object's name on first read and cached; 0 means not computed yet.
		    if(mPlaneId == 0)
		    {
			    mPlaneId = this.name.GetHashCode();
		    }
		    
		    return mPlaneId;
	    }
	}
	
	void Awake()
    {
		Initialize();
	}

    void Update()
	{
		// While time is paused nothing runs, so inputs set during the pause stay pending until
		// play resumes.
		if(U.Time.timeScale < U.Mathf.Epsilon)
			return;
		
		OnUpdate();
    }
	
	void OnEnable()
	{
		// Re-enabling the plane clears crash, speed, inputs and any boost state.
		Reset();
	}
	
	void OnDisable()
	{
        EnableEffects(false);
	}
	
	void OnCrashed()
	{
		// Zeroing speed and pending inputs stops movement; ProcessInput is skipped while crashed,
		// but OnUpdate still updates the camera.
		mCurrentSpeed = 0.0f;
		mAccelerationInput = 0.0f;
		mBrakeInput = 0.0f;
		
		EnableEffects(false);
	}
	
	void EnableEffects(bool value)
	{
		mEffectsGo.SetActive(value);
		
		// Disabling only deactivates mEffectsGo; enabling also activates every particle object and
		// starts it from zero emission or zero trail lifetime for UpdateEffects to ramp up.
		if(!value)
			return;
		
		for(int i=0;i<mAccelerateParticleSystems.Length;i++)
		{
			mAccelerateParticleSystems[i].gameObject.SetActive(value);
			mAccelerateParticleSystems[i].emissionRate = 0.0f;
		}
		
		for(int i=0;i<mBoostParticleSystems.Length;i++)
		{
			mBoostParticleSystems[i].gameObject.SetActive(value);
			mBoostParticleSystems[i].emissionRate = 0.0f;
		}
		
		for(int i=0;i<mAccelerateTrailParticleSystems.Length;i++)
		{
			mAccelerateTrailParticleSystems[i].gameObject.SetActive(value);
			mAccelerateTrailParticleSystems[i].startLifetime = 0.0f;
		}
		
		for(int i=0;i<mBoostTrailParticleSystems.Length;i++)
		{
			mBoostTrailParticleSystems[i].gameObject.SetActive(value);
			mBoostTrailParticleSystems[i].startLifetime = 0.0f;
		}
	}
	

	public void Reset()
	{
		mCrashed = false;
		
		mCurrentSpeed = 0.0f;
		mAccelerationInput = 0.0f;
		mBrakeInput = 0.0f;
		
		// Only the Player gets its effects switched on.
		if(CompareTag("Player"))
			EnableEffects(true);
		
		// A boost whose coroutine was stopped by switching the plane off ends here, as it would
		// have at its own end.
		if(mSpeedBoostEnabled && CompareTag("Player"))
		{
			U.Camera.main.GetComponent<CameraEffectsMgr>().SetColorShift(0.0f, 1.0f);
			U.Camera.main.GetComponent<CameraEffectsMgr>().SetMotionBlur(0.0f, 1.0f);
			U.Camera.main.GetComponent<CameraEffectsMgr>().SetVignette(0.0f, 1.0f);
		}
		mSpeedBoostMultiplier = 1.0f;
		mSpeedBoostEnabled = false;
	}
	
	void Initialize()
	{
		mTransform = transform;
		mEffectManager = GetComponent<EffectManager>();
		mAudioManager = GetComponent<AudioManager>();
		
		// The Rigidbody is put to sleep; ProcessInput moves the transform directly.
		GetComponent<U.Rigidbody>().Sleep();
		
		InitializeFlapControllers();

		// The manager must already exist when Awake runs; otherwise the plane is logged as an
		// error and never added.
		if(PlaneManager.Instance)
			PlaneManager.Instance.Add(this);
		else
			U.Debug.LogError("Plane Manager does not exist!");
	}
	
	void InitializeFlapControllers()
	{
		for(var i = 0; i < mFlapControllers.Length; ++i)
			mFlapControllers[i].Initialize(transform);
	}

    void OnUpdate()
	{
		if(!mCrashed)
			ProcessInput();
		
        if(CompareTag("Player"))
        	UpdateCameraFieldOfView();
	}
	
	void ProcessInput()
    {	
    	bool brakeCondition = false;
    	bool accelerateCondition = false;
    	
    	// A running boost counts as full acceleration even with no input.
    	if(mAccelerationInput > 0.0f || mSpeedBoostEnabled)
        {	
        	accelerateCondition = true;
        	
			mAccelerationInput = mSpeedBoostEnabled ? 1.0f : mAccelerationInput;
			
			// The speed cap: mSpeedMax normally, and mSpeedMax times the collectable multiplier
			// during a boost.
			float speed = mSpeedBoostMultiplier* mSpeedMax;
            
            // Below the cap, speed rises by mAcceleration times input per second; above it, as
            // after a boost ends, speed falls at mAcceleration per second without dropping under
            // the cap.
            if(mCurrentSpeed < speed)
            {
                mCurrentSpeed += mAccelerationInput* mAcceleration* U.Time.deltaTime;
                mCurrentSpeed = U.Mathf.Clamp(mCurrentSpeed, 0.0f, speed);
            }			
            else if(mCurrentSpeed > speed)
            {
                mCurrentSpeed -= mAcceleration* U.Time.deltaTime;
                mCurrentSpeed = U.Mathf.Max(mCurrentSpeed, speed);
            }
        }
        else if(mBrakeInput > 0.0f && mCurrentSpeed >= mSpeedMin )
        {	
        	brakeCondition = true;
        	
            mCurrentSpeed -= mBrakeInput* mBrake* U.Time.deltaTime;
            mCurrentSpeed = U.Mathf.Max(mCurrentSpeed, mSpeedMin);
        } 
		else
        {
			// With no input, speed eases toward the midpoint of min and max, 5 for the defaults 0
			// and 10, closing deltaTime times 0.5 of the gap each frame.
			mCurrentSpeed = U.Mathf.Lerp(mCurrentSpeed, (mSpeedMax+mSpeedMin)*.5f, U.Time.deltaTime*.5f);
        }
        
        // Each returns this frame's angle change in degrees, not an absolute angle.
        float roll = CalculateRollAngle(mHorizontalInput);
        float pitch = CalculatePitchAngle(mVerticalInput, mTransform.position.y);
        float yaw = CalculateYawAngle();  
        
		// Pitch and roll turn about the plane's own axes; yaw turns about world up so the heading
		// changes without adding bank.
		mTransform.Rotate(pitch, 0.0f, roll);
		mTransform.Rotate(U.Vector3.up, yaw, U.Space.World );
        
        // Speed is applied along the forward axis after this frame's rotation.
        var new_pos = mTransform.position + mTransform.forward* mCurrentSpeed* U.Time.deltaTime;
         
		// Above the ceiling, height is pulled toward mHeightLimit at twice mSelfCorrectSpeed.
		if(new_pos.y> mHeightLimit)
		{
			new_pos.y = U.Mathf.Lerp(new_pos.y, mHeightLimit, mSelfCorrectSpeed* 2.0f* U.Time.deltaTime);
			
			if(U.Camera.main)
			{
				//Self-Correct
	        	float correction = U.Mathf.Abs(1.0f - U.Vector3.Dot(U.Camera.main.transform.forward, mTransform.forward));
        		// correction is 0 when the plane points where the camera does and grows as they
        		// diverge; the nose turns about the camera's right axis at that amount times twice
        		// mPitchSpeed.
        		mTransform.Rotate(U.Camera.main.transform.right, correction* mPitchSpeed*2.0f* U.Time.deltaTime, U.Space.World);
        	}
		}
		
		mTransform.position = new_pos;
		
		// FlapController animation
		if(CompareTag("Player"))
		{
			// Each frame's angle is divided by its per-frame maximum to give [-1, 1], so flaps
			// react to both directions.
			float roll_norm = U.Mathf.Clamp(roll/ (mRollSpeed* U.Time.deltaTime), -1.0f, 1.0f);   
            // Since yaw is -(bank / mRollAngleMax) * mYawSpeed * deltaTime, this is minus the
            // normalized bank, e.g. 0.5 at a -45 degree bank with max 90.
            float yaw_norm = U.Mathf.Clamp(yaw/ (mYawSpeed* U.Time.deltaTime), -1.0f, 1.0f);    
            float pitch_norm = U.Mathf.Clamp(pitch/ (mPitchSpeed* U.Time.deltaTime), -1.0f, 1.0f);          
            
            // The argument order here is roll, yaw, pitch; UpdateFlaps reorders them for
            // FlapController.
            UpdateFlaps(roll_norm, yaw_norm, pitch_norm, brakeCondition);
            UpdateEffects(pitch_norm, accelerateCondition);
		}
		// ---------------------------------------------------
		
        // Reset inputs
        mHorizontalInput = 0.0f;
        mVerticalInput = 0.0f;
        mAccelerationInput = 0.0f;
        mBrakeInput = 0.0f;	
    }
    
    void UpdateCameraFieldOfView()
    {
		if(!U.Camera.main)
			return;
		
		float targetValue = 0.0f;
		float speed_factor = 0.0f;
		
		// 0 at mSpeedMin, 1 at mSpeedMax, above 1 during a boost. Mathf.Lerp clamps t, so the
		// target stops at the max or boost view; e.g. speed 5 of 0..10 without a boost targets 75
		// with the defaults.
		float speed = (mCurrentSpeed - mSpeedMin)/ (mSpeedMax - mSpeedMin);

		if(mSpeedBoostEnabled)
		{
			targetValue = U.Mathf.Lerp(mFovSpeedIdle, mFovSpeedBoost, speed);
			// During a boost the view eases toward its target mFovSpeedBoostSpeed times faster.
			speed_factor = U.Time.deltaTime* mFovSpeedBoostSpeed;	
		}			
		else
		{
			targetValue = U.Mathf.Lerp(mFovSpeedIdle, mFovSpeedMax, speed);
			speed_factor = U.Time.deltaTime;
		}
		
		U.Camera.main.fieldOfView = U.Mathf.Lerp(U.Camera.main.fieldOfView, targetValue, speed_factor );
    }
    
    // -------------------------------------------------------------------------
    
    void UpdateEffects(float pitchAngleAppliedNormalized, bool accelerationApplied)
    {
    	if(pitchAngleAppliedNormalized > 1)
			U.Debug.LogError("Parameter PitchAngleAppliedNormalized is not normalized!");
		
		// Emission rises or falls by 10 per second within [0, 10], so a full fade takes one
		// second.
		if(accelerationApplied)
		{
			for(int i=0;i<mAccelerateParticleSystems.Length;i++)
			{
				mAccelerateParticleSystems[i].emissionRate += 10.0f* U.Time.deltaTime;
				mAccelerateParticleSystems[i].emissionRate = U.Mathf.Clamp(mAccelerateParticleSystems[i].emissionRate, 0.0f, 10.0f);			
			}
		}
		else
		{
			for(int i=0;i<mAccelerateParticleSystems.Length;i++)
			{
				mAccelerateParticleSystems[i].emissionRate -= 10.0f* U.Time.deltaTime;
				mAccelerateParticleSystems[i].emissionRate = U.Mathf.Clamp(mAccelerateParticleSystems[i].emissionRate, 0.0f, 10.0f);
			}	
		}
		
		for(int i=0;i<mAccelerateTrailParticleSystems.Length;i++)
		{
			// DeltaAngle gives the signed bank from level, e.g. z = 350 gives 10; only its size is
			// used.
			float rollAngle = U.Mathf.DeltaAngle(mTransform.eulerAngles.z, 0.0f);
		
			// Accelerate trails grow while accelerating, or while pitching beyond 0.1 normalized
			// with a bank past 90% of mRollAngleMax, but never during a boost.
			if(((U.Mathf.Abs(pitchAngleAppliedNormalized) > 0.1f && U.Mathf.Abs(rollAngle) > mRollAngleMax*0.9f) || accelerationApplied) && !mSpeedBoostEnabled)
			{
				// Trail lifetime moves by 0.15 per second within [0, 0.2], reaching full length in
				// about 1.3 seconds.
				mAccelerateTrailParticleSystems[i].startLifetime += 0.15f* U.Time.deltaTime;
				mAccelerateTrailParticleSystems[i].startLifetime = U.Mathf.Clamp(mAccelerateTrailParticleSystems[i].startLifetime, 0.0f, 0.2f);
			}
			else
			{
				mAccelerateTrailParticleSystems[i].startLifetime -= 0.15f* U.Time.deltaTime;
				mAccelerateTrailParticleSystems[i].startLifetime = U.Mathf.Clamp(mAccelerateTrailParticleSystems[i].startLifetime, 0.0f, 0.2f);
			}
		}
		
		if(mSpeedBoostEnabled)
		{
			for(int i=0;i<mBoostParticleSystems.Length;i++)
			{
				mBoostParticleSystems[i].emissionRate += 10.0f* U.Time.deltaTime;
				mBoostParticleSystems[i].emissionRate = U.Mathf.Clamp(mBoostParticleSystems[i].emissionRate, 0.0f, 10.0f);			
			}
		}
		else
		{
			for(int i=0;i<mBoostParticleSystems.Length;i++)
			{
				mBoostParticleSystems[i].emissionRate -= 10.0f* U.Time.deltaTime;
				mBoostParticleSystems[i].emissionRate = U.Mathf.Clamp(mBoostParticleSystems[i].emissionRate, 0.0f, 10.0f);
			}	
		}
		
		// Boost particles and boost trails follow only the boost flag, at the same rates and
		// bounds as the accelerate ones.
		for(int i=0;i<mBoostTrailParticleSystems.Length;i++)
		{
			if(mSpeedBoostEnabled)
			{
				mBoostTrailParticleSystems[i].startLifetime += 0.15f* U.Time.deltaTime;
				mBoostTrailParticleSystems[i].startLifetime = U.Mathf.Clamp(mBoostTrailParticleSystems[i].startLifetime, 0.0f, 0.2f);
			}
			else
			{
				mBoostTrailParticleSystems[i].startLifetime -= 0.15f* U.Time.deltaTime;
				mBoostTrailParticleSystems[i].startLifetime = U.Mathf.Clamp(mBoostTrailParticleSystems[i].startLifetime, 0.0f, 0.2f);
			}
		}
    }
    
    void UpdateFlaps(float rollAngleAppliedNormalized, float yawAngleAppliedNormalized, float pitchAngleAppliedNormalized, bool brakesOn)
    {
    	if(rollAngleAppliedNormalized > 1)
			U.Debug.LogError("Parameter rollAngleAppliedNormalized is not normalized!");
		
		if(yawAngleAppliedNormalized > 1)
			U.Debug.LogError("Parameter yawAngleAppliedNormalized is not normalized!");
		
		if(pitchAngleAppliedNormalized > 1)
			U.Debug.LogError("Parameter pitchAngleAppliedNormalized is not normalized!");

	    for(int i = 0; i < mFlapControllers.Length; ++i)
		{
			// The brake flag becomes 1 or 0 for flaps of type kBrake.
			mFlapControllers[i].Update(pitchAngleAppliedNormalized, yawAngleAppliedNormalized, rollAngleAppliedNormalized, brakesOn?1:0);
	    }
    }
    
    // -------------------------------------------------------------------------
    
    float CalculateRollAngle(float input)
    {
		float roll = 0.0f;
		
        // This takes roll angle negation into account
        input *= -1.0f;                 
        // Input 1 therefore targets a bank of -mRollAngleMax, -90 with the defaults.
        float target = input* mRollAngleMax;
        
        // Current Roll Angle
        float angle = CurrentRollAngle;
        
        // Smoothing time in seconds passed to PlaneSmoothDamp; pitch uses the same value.
        float rollDuration = 0.75f;
   
        // Subtracting the current angle turns the damped angle into the rotation to apply this
        // frame.
        roll = PlaneSmoothDamp(angle, target, rollDuration, ref mCurrentRollVelocity, mRollSpeed) - angle;
        
		// The step shrinks as speed rises: the factor is 1 at rest and 0.5 at mSpeedMax times the
		// boost multiplier, so fast flight turns more slowly.
		roll = U.Mathf.Clamp(1 - mCurrentSpeed/ (mSpeedMax* CollectableParams.SpeedBooster.mSpeedMultiplier)*.5f, 0.0f, 1.0f) * roll;
        return roll;
    }
    
    float CalculateYawAngle()
    {
        float yaw = 0.0f;

        float angle = CurrentRollAngle;
        
        // Yaw follows bank, with a negative bank giving positive yaw; e.g. -45 of 90 with
        // mYawSpeed 2 turns 1 degree per second.
        yaw = -(angle/ mRollAngleMax)* mYawSpeed* U.Time.deltaTime;
        
        return yaw;
    }
    
    float CalculatePitchAngle(float input, float currentHeight)
    {
        float pitch = 0.0f;

        float target = input* mPitchAngleMax;
        float angle = CurrentPitchAngle;
        
        float pitchDuration = 0.75f;
 
        // Pitch damps toward the input's target only while that target is still ahead in the
        // input's direction; otherwise, including with no input, it damps back toward level. E.g.
        // input 1, target 45 and current 50 heads for 0.
        if((input < 0 && angle > target) || (input > 0 && angle < target))
            pitch = PlaneSmoothDamp(angle, target, pitchDuration, ref mCurrentPitchVelocity, mPitchSpeed) - angle;  
        else
            pitch = PlaneSmoothDamp(angle, 0.0f, pitchDuration, ref mCurrentPitchVelocity, mPitchSpeed) - angle;                                                                     
        
		// The same speed-based reduction as for roll.
		pitch = U.Mathf.Clamp(1 - mCurrentSpeed/ (mSpeedMax* CollectableParams.SpeedBooster.mSpeedMultiplier)*.5f, 0.0f, 1.0f) * pitch;
        return pitch;
    }
    
    float PlaneSmoothDamp(float current, float target, float smoothTime, ref float currentVelocity, float maxSpeed)
    {
		// From SmoothDampAngle with added maxSpeed parameter
		bool fullBank = (target == 0);
        // The gap is doubled when the target is level and quadrupled otherwise, then capped at
        // maxSpeed. E.g. current 10, target 0, maxSpeed 8 gives 20, capped to 8, so the internal
        // target becomes 2.
        float deltaAngle = (current - target)* (fullBank? 2 : 4 );
			
        float clampedAngle = U.Mathf.Clamp(deltaAngle, -maxSpeed, maxSpeed);
        // exp is 1 at x = 0 and falls toward 0 as frames lengthen, so a longer frame closes more
        // of the gap.
        float damp = 2.0F / smoothTime;
        float x = damp * U.Time.deltaTime;
        float exp = 1F / (1F + x + 0.4F * x * x + 0.38F * x * x * x);
        target = current - clampedAngle;
        float temp = (currentVelocity + damp * clampedAngle) * U.Time.deltaTime;
        currentVelocity = (currentVelocity - damp * temp) * exp;
        float result = target + (clampedAngle + temp) * exp;				
        
        return result;
    }
    
	/// <summary>
	/// Jumps straight to mSpeedMax; ProcessInput adjusts from there on the next frame.
	/// </summary>
	void SetFullSpeedMessage()
	{
		mCurrentSpeed = mSpeedMax;
	}
    
    // -------------------------------------------------------------------------
    
    void SpeedBoostMessage()
    {
		// Restarting by name restarts the wait, so a second call lengthens the boost instead of
		// stacking. It leaves SpeedBoosterDurationBased running, and whichever of the two finishes
		// first clears the boost.
		StopCoroutine("SpeedBooster");
	    StartCoroutine("SpeedBooster");
    }
    
    void SpeedBoostMessageDurationBased(float duration)
    {
		// Started by name, so stopping it by name ends an earlier boost before the new one starts.
		StopCoroutine("SpeedBoosterDurationBased");
	    StartCoroutine("SpeedBoosterDurationBased", duration);
    }
    
    IEnumerator SpeedBooster()
    {
		mSpeedBoostEnabled = true;
		mSpeedBoostMultiplier = CollectableParams.SpeedBooster.mSpeedMultiplier;
		
		if(CompareTag("Player"))
		{
			mAudioManager.Stop(BoostActivationSoundLongName);
			mAudioManager.Play(BoostActivationSoundLongName, false);
			
			U.Camera.main.GetComponent<CameraEffectsMgr>().SetMotionBlur(0.65f, 1.0f);
			U.Camera.main.GetComponent<CameraEffectsMgr>().SetVignette(5.0f, 1.0f);
			U.Camera.main.GetComponent<CameraEffectsMgr>().SetColorShift(2.0f, 1.0f);
		}
		
		// WaitForSeconds uses scaled time, so the boost pauses with the game.
		yield return new U.WaitForSeconds(CollectableParams.SpeedBooster.mDuration);
		
		if(CompareTag("Player"))
		{	
			U.Camera.main.GetComponent<CameraEffectsMgr>().SetColorShift(0.0f, 1.0f);
			U.Camera.main.GetComponent<CameraEffectsMgr>().SetMotionBlur(0.0f, 1.0f);
			U.Camera.main.GetComponent<CameraEffectsMgr>().SetVignette(0.0f, 1.0f);
		}
		
		mSpeedBoostMultiplier = 1.0f;
		mSpeedBoostEnabled = false;
    }
    
	IEnumerator SpeedBoosterDurationBased(float duration)
    {
		// A non-positive duration is logged and ends the coroutine before any boost state changes.
		if(duration <= 0.0f)
		{
			U.Debug.LogError("Speed booster duration value is not valid");
			yield break;
		}
		
		mSpeedBoostEnabled = true;
		mSpeedBoostMultiplier = CollectableParams.SpeedBooster.mSpeedMultiplier;
		
		if(CompareTag("Player"))
		{
			// Compares the duration against half the pickup boost's duration to pick the short or
			// long boost sound.
			if(duration <= CollectableParams.SpeedBooster.mDuration/2)
			{
				mAudioManager.Stop(BoostActivationSoundShortName);
				mAudioManager.Play(BoostActivationSoundShortName, false);
			}
			else
			{
				mAudioManager.Stop(BoostActivationSoundLongName);
				mAudioManager.Play(BoostActivationSoundLongName, false);
			}
			
			U.Camera.main.GetComponent<CameraEffectsMgr>().SetMotionBlur(0.65f, 1.0f);
			U.Camera.main.GetComponent<CameraEffectsMgr>().SetVignette(5.0f, 1.0f);
			U.Camera.main.GetComponent<CameraEffectsMgr>().SetColorShift(2.0f, 1.0f);
		}
		
		yield return new U.WaitForSeconds(duration);
		
		if(CompareTag("Player"))
		{	
			U.Camera.main.GetComponent<CameraEffectsMgr>().SetColorShift(0.0f, 1.0f);
			U.Camera.main.GetComponent<CameraEffectsMgr>().SetMotionBlur(0.0f, 1.0f);
			U.Camera.main.GetComponent<CameraEffectsMgr>().SetVignette(0.0f, 1.0f);
		}
		
		mSpeedBoostMultiplier = 1.0f;
		mSpeedBoostEnabled = false;
    }
}
