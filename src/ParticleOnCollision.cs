/*
 * Drives the emission rate and start lifetime of one or more particle systems from a periodic
 * raycast probe rather than from physics callbacks. Awake records each system's configured rate
 * and lifetime as the full values, then zeroes them. Roughly every two seconds, Update casts a ray
 * from this object, pointing away from its parent, as far as the sphere collider's radius. It then
 * steps an idle, enter, stay, exit state machine. The transition chosen by mMode scales the stored
 * values by hit distance or by rigidbody speed, or restores them unscaled. Leaving contact in the
 * other modes, and disabling the component, zero them again.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
[RequireComponent(typeof(Rigidbody))]
public class ParticleOnCollision : MonoBehaviour 
{
    public enum eCollisionState
    {
        kIdle,
        kEnter,
        kStay,
        kExit
    }

    public enum eMode 
	{
		kOnCollisionEnter,
		kOnCollisionStay,
		kOnCollisionExit
	}
	
	public enum eEmissionRateType 
	{
		kDisabled,
		kDistanceBased,
		kVelocityBased
	}
	
	public enum eLifetimeType
	{
		kDisabled,
		kDistanceBased,
		kVelocityBased
	}
		
	public ParticleSystem[] 	mParticleSystems;
    public LayerMask            mLayermask;
    public float				mFullEmitDistance 		= 2.0f;
	public float 				mMaxSpeed 				= 50.0f;
	public eMode 				mMode 					= eMode.kOnCollisionEnter;
	public eEmissionRateType    mEmissionRateType;
	public eLifetimeType   		mLifetimeType;
	
	private float[] 		    mParticleSystemsEmissionRate;
	private float[] 			mParticleSystemsStartLifetime;
	private SphereCollider 	    mSphereCollider;
    private eCollisionState     mCollisionState         = eCollisionState.kIdle;

    private float               mUpdateTimeLapsed       = 0.0f;
    /// <summary>
    /// Awake adds 0.8 to 1.2, giving one probe every 1.8 to 2.2 seconds, so instances created
    /// together do not all probe on the same frame.
    /// </summary>
    private float               mUpdateIntervalTimeInSec = 1.0f;
	
	void Awake()
	{
        mUpdateIntervalTimeInSec += Random.Range(0.8f, 1.2f);
		// Falls back to a ParticleSystem on this object. With neither, it disables itself before
		// any arrays exist.
		if (mParticleSystems == null || mParticleSystems.Length == 0)
		{
			if (GetComponent<ParticleSystem>())
			{
				mParticleSystems = new ParticleSystem[1];
				mParticleSystems[0] = GetComponent<ParticleSystem>();
			}
			else
			{
				Debug.LogError("Particle Systems not assigned to this script or particle system not found in the same game object. Disabling...");
				enabled = false;
				return;
			}
		}
		
		mSphereCollider = GetComponent<Collider>() as SphereCollider;

        mParticleSystemsEmissionRate = new float[mParticleSystems.Length];
        mParticleSystemsStartLifetime = new float[mParticleSystems.Length];
        for (int iParticleSystem = 0; iParticleSystem < mParticleSystems.Length; ++iParticleSystem)
		{
			// These full-strength values are the reference for every later scale, so they must be
			// captured before zeroing.
			mParticleSystemsEmissionRate[iParticleSystem] = mParticleSystems[iParticleSystem].emissionRate;
			mParticleSystemsStartLifetime[iParticleSystem] = mParticleSystems[iParticleSystem].startLifetime;
			mParticleSystems[iParticleSystem].emissionRate = 0;
			mParticleSystems[iParticleSystem].startLifetime = 0;
		}
	}

    void Update()
    {
        mUpdateTimeLapsed += Time.deltaTime;
        if (mUpdateTimeLapsed < mUpdateIntervalTimeInSec)
        {
            return;
        }
        // Reset to zero rather than reduced by the interval, so leftover time is dropped.
        mUpdateTimeLapsed = 0.0f;

        RaycastHit hitInfo;
        // The ray points from the parent's position through this object, so a parent is needed. It
        // reaches the collider radius and only counts mLayermask layers.
        Vector3 direction = (this.transform.position - this.transform.parent.position).normalized;
        if (Physics.Raycast(this.transform.position + mSphereCollider.center, direction, out hitInfo, mSphereCollider.radius, mLayermask))
        {
            // The first hit after idle or exit is Enter. Every later hit in a row is Stay.
            if (mCollisionState == eCollisionState.kIdle || mCollisionState == eCollisionState.kExit)
            {
                mCollisionState = eCollisionState.kEnter;
                OnHitEnter(hitInfo);
            }
            else if (mCollisionState == eCollisionState.kEnter || mCollisionState == eCollisionState.kStay)
            {
                mCollisionState = eCollisionState.kStay;
                OnHitStay(hitInfo);
            }
        }
        else
        {
            if (mCollisionState == eCollisionState.kEnter || mCollisionState == eCollisionState.kStay)
            {
                mCollisionState = eCollisionState.kExit;
                // With no hit, the distance is set to the radius, which makes the distance-based
                // scale 0 in exit mode.
                hitInfo.distance = mSphereCollider.radius;
                OnHitExit(hitInfo);
            }
            else if (mCollisionState == eCollisionState.kExit)
            {
                // Exit lasts one probe. A hit during it goes straight back to Enter.
                mCollisionState = eCollisionState.kIdle;
            }
        }
    }
	
	void OnDisable() 
	{
		StopParticles();
	}
	
	void OnHitEnter(RaycastHit hitInfo) 
	{
		if (mMode == eMode.kOnCollisionEnter)
		{
			ProcessCollision(hitInfo);
		}
	}

    void OnHitStay(RaycastHit hitInfo)
    {
        if (mMode == eMode.kOnCollisionStay)
        {
            ProcessCollision(hitInfo);
        }
    }
	
	void OnHitExit(RaycastHit hitInfo) 
	{
		if (mMode == eMode.kOnCollisionExit)
		{		
			ProcessCollision(hitInfo);
		}
		else
		{
			// In the other modes, losing contact zeroes the systems. In exit mode, the exit probe
			// sets them instead.
			StopParticles();
		}
	}

	void StopParticles()
	{
		for (int iParticleSystem = 0; iParticleSystem < mParticleSystems.Length; ++iParticleSystem)
		{
			mParticleSystems[iParticleSystem].emissionRate = 0;
			mParticleSystems[iParticleSystem].startLifetime= 0;
		}
	}
	
	void ProcessCollision(RaycastHit hitInfo)
	{
		ProcessEmissionRate(hitInfo);
		ProcessLifetime(hitInfo);
	}

	void ProcessEmissionRate(RaycastHit hitInfo)
	{
		switch (mEmissionRateType) 
		{
			case eEmissionRateType.kDisabled:
				for (int iParticleSystem = 0; iParticleSystem < mParticleSystems.Length; ++iParticleSystem)
				{
					mParticleSystems[iParticleSystem].emissionRate = mParticleSystemsEmissionRate[iParticleSystem];
				}
				break;
			case eEmissionRateType.kDistanceBased:
                // Example: radius 10, mFullEmitDistance 2, hit at 6 gives (10-6)/(10-2)=0.5. Hits
                // at 2 or closer clamp to the full rate, and a hit at the radius gives 0.
                float lerpFactor = (mSphereCollider.radius - hitInfo.distance) / (mSphereCollider.radius - mFullEmitDistance);
				lerpFactor = Mathf.Clamp(lerpFactor, 0.0f, 1.0f);
				for (int iParticleSystem = 0; iParticleSystem < mParticleSystems.Length; ++iParticleSystem)
				{
					mParticleSystems[iParticleSystem].emissionRate = lerpFactor * mParticleSystemsEmissionRate[iParticleSystem];
				}
				break;
			case eEmissionRateType.kVelocityBased:
				// The scale is 1 at rest and 0 at mMaxSpeed, and stays 0 above it.
				float lerpFactorVelocity = (mMaxSpeed - GetComponent<Rigidbody>().velocity.magnitude) / mMaxSpeed;
				lerpFactorVelocity = Mathf.Clamp(lerpFactorVelocity, 0.0f, 1.0f);
				for (int iParticleSystem = 0; iParticleSystem < mParticleSystems.Length; ++iParticleSystem)
				{
					mParticleSystems[iParticleSystem].emissionRate = lerpFactorVelocity * mParticleSystemsEmissionRate[iParticleSystem];
				}
				break;
			default:
				break;
		}
	}

	void ProcessLifetime(RaycastHit hitInfo)
	{
		switch (mLifetimeType) 
		{
			case eLifetimeType.kDisabled:
				// Disabled scaling restores the unscaled lifetime rather than leaving it at zero.
				for (int iParticleSystem = 0; iParticleSystem < mParticleSystems.Length; ++iParticleSystem)
				{
					mParticleSystems[iParticleSystem].startLifetime = mParticleSystemsStartLifetime[iParticleSystem];
				}
				break;
			case eLifetimeType.kDistanceBased:
                // Same distance scale as the emission rate, applied to the stored lifetime.
                float lerpFactor = (mSphereCollider.radius - hitInfo.distance) / (mSphereCollider.radius - mFullEmitDistance);				
				lerpFactor = Mathf.Clamp(lerpFactor, 0.0f, 1.0f);
				for (int iParticleSystem = 0; iParticleSystem < mParticleSystems.Length; ++iParticleSystem)
				{
					mParticleSystems[iParticleSystem].startLifetime = lerpFactor * mParticleSystemsStartLifetime[iParticleSystem];
				}
				break;
			case eLifetimeType.kVelocityBased:
				// Example: speed 10 with mMaxSpeed 50 gives 0.8 of the stored lifetime.
				float lerpFactorVelocity = (mMaxSpeed - GetComponent<Rigidbody>().velocity.magnitude) / mMaxSpeed;
				lerpFactorVelocity = Mathf.Clamp(lerpFactorVelocity, 0.0f, 1.0f);
				for (int iParticleSystem = 0; iParticleSystem < mParticleSystems.Length; ++iParticleSystem)
				{
					mParticleSystems[iParticleSystem].startLifetime = lerpFactorVelocity * mParticleSystemsStartLifetime[iParticleSystem];
				}
				break;
			default:
				break;
		}
	}
}
