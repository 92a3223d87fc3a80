/*
 * Tracks a plane's damage level and swaps between its intact, damaged and destroyed models as
 * collisions raise that level. Awake finds the models by name among the object's children.
 * OnCollisionEnter then decides whether a hit bounces the plane up one level or destroys it
 * outright. SetDamageState applies each level by switching models, firing the listener delegates
 * and sending Unity messages to the same object. Update advances a per-state timer, and once the
 * plane has been destroyed long enough, Reset moves it back onto its path with no damage. For the
 * player-tagged plane, crashing hands the camera to the main body debris and Reset hands it back.
 */
using UnityEngine;

/// <summary>
/// This class handles the plane collisions and their aftermath.
/// 
/// NOTE:
/// Update damage state on plane collision, while the plane should still fly, till it 
/// reaches eDamageState.kDamageHigh. At that time the state should be set to eDamageState.kDestroyed, 
/// and should stop flying. Also the camera should start targeting the Main body debris once plane crashes.
/// </summary>
public class PlaneCollisionController : MonoBehaviour
{
    public OnDamageCallback OnNoDamageListener;
    public OnDamageCallback OnHighDamageListener;
    public OnDamageCallback OnDestroyedListener;

	//
	// Public
	//
	public string			mPlaneGoName;
	public string			mPlaneGoDamage1Name;
	public string			mPlaneGoDamage2Name;
	public string			mPlaneGoDestroyedName;
	public string			mPlaneGoMainBodyDebrisName;
	public float			mExplosionForce;
	public GameObject[]		mDisableOnCollision;
	public bool				mDebug;

	//
	// Private / Protected
	//
	private PlaneController				mPlaneController;
	/// <summary>
	/// Seconds since the last successful SetDamageState; only read while the plane is destroyed.
	/// </summary>
	private float	        mCurrentStateTimeLapsed;
	private GameObject		mPlaneGo;
	private GameObject		mPlaneGoDamage1;
	private GameObject		mPlaneGoDamage2;
	private GameObject		mPlaneGoDestroyed;
	private GameObject		mPlaneGoMainBodyDebris;
    private CameraFollow    mCameraFollow;

	/// <summary>
	/// Fallback pose captured in Start, used by Reset when no PathNavigator is found.
	/// </summary>
	private Vector3		mResetPosition = Vector3.zero;
	private Quaternion	mResetRotation = Quaternion.identity;
    //
    // Component References
    //
    private eDamageState			mCurrentState;
	private Collider[]				mPlaneColliders;
    private Rigidbody[]             mDebrisRigidBodies;

    public delegate void OnDamageCallback();

    // 
    // Configurable data 
    // 
    public float mDurationInSecs = 5.0f;
    /// <summary>
    /// Two planes touching are ignored when their speeds differ by less than this and the dot
    /// product of their forward vectors exceeds the facing factor; 0.9 means headings within about
    /// 26 degrees of each other.
    /// </summary>
    public float mCollisionOnPlanesSpeedDiff = 20.0f;
    public float mCollisionOnPlanesFacingFactor = 0.9f;
    /// <summary>
    /// Applied with ForceMode.VelocityChange, so the plane's mass does not scale the bounce.
    /// </summary>
    public float mCollisionBounceForce = 100.0f;

    /// <summary>
    /// The order matters: collisions and the debug key step the state with +1, and RepairMessage
    /// steps it with -1.
    /// </summary>
    enum eDamageState
    {
        kNoDamage = 0,
        kDamageLow,
        kDamageHigh,
        kDestroyed,
    }
    void Awake()
    {
        mPlaneGo = Helpers.FindGameObject(mPlaneGoName, transform, true);
        mPlaneGoDamage1 = Helpers.FindGameObject(mPlaneGoDamage1Name, transform, true);
        mPlaneGoDamage2 = Helpers.FindGameObject(mPlaneGoDamage2Name, transform, true);
        mPlaneGoDestroyed = Helpers.FindGameObject(mPlaneGoDestroyedName, transform, true);
        mPlaneGoMainBodyDebris = Helpers.FindGameObject(mPlaneGoMainBodyDebrisName, transform, true);
        // With no model for a damage level, the intact plane model is used for that level instead,
        // so SetDamageState switches the shown model on after hiding the others.
        mPlaneGoDamage1 = mPlaneGoDamage1 == null ? mPlaneGo : mPlaneGoDamage1;
        mPlaneGoDamage2 = mPlaneGoDamage2 == null ? mPlaneGo : mPlaneGoDamage2;

        mCameraFollow = Camera.main.GetComponent<CameraFollow>();
		mPlaneController = GetComponent<PlaneController>();
		mPlaneColliders  = GetComponents<Collider>();
        if (mDebrisRigidBodies == null)
        {
            // The destroyed model may be inactive here, so inactive children are included in the
            // search.
            mDebrisRigidBodies = mPlaneGoDestroyed.GetComponentsInChildren<Rigidbody>(true);
        }
    }
    void Start()
    {
        mResetPosition = transform.localPosition;
        mResetRotation = transform.localRotation;
    }
    void Update()
    { 
        // Each release of "d" on the debug player plane raises damage one step; past kDestroyed
        // the value reaches SetDamageState's default branch, which logs and changes nothing.
        if (mDebug && CompareTag("Player") && Input.GetKeyUp("d"))
		{
			SetDamageState(mCurrentState + 1);
		}

		UpdateDamageState();
    }

    void SetDamageState(eDamageState eState)
    {
        switch (eState)
        {
			case eDamageState.kNoDamage:
				{
					mPlaneGoDamage1.SetActive(false);
					mPlaneGoDamage2.SetActive(false);
					mPlaneGoDestroyed.SetActive(false);
					mPlaneGo.SetActive(true);

                    if (OnNoDamageListener != null)
                    {
                        OnNoDamageListener();
                    }

					// Clears the Crashed flag set by the kDestroyed case, and only when it is set.
					if (mPlaneController.Crashed)
					{
						mPlaneController.Reset();
					}

					EnablePlaneColliders(true);

                    for (int index = 0; index < mDisableOnCollision.Length; ++index)
                    {
                        mDisableOnCollision[index].SetActive(true);
                    }

					SendMessage("RepairedMessage");
				}
				break;

			case eDamageState.kDamageLow:
				{
					mPlaneGo.SetActive(false);
					mPlaneGoDamage2.SetActive(false);
					mPlaneGoDestroyed.SetActive(false);
					mPlaneGoDamage1.SetActive(true);

					SendMessage("DamagedMessage");
				}
				break;

            case eDamageState.kDamageHigh:
				{
					mPlaneGo.SetActive(false);
					mPlaneGoDamage1.SetActive(false);
					mPlaneGoDestroyed.SetActive(false);
					mPlaneGoDamage2.SetActive(true);

                    if (OnHighDamageListener != null)
                    {
                        OnHighDamageListener();
                    }

					SendMessage("DamagedMessage");
				}
				break;

			case eDamageState.kDestroyed:
				{
					mPlaneGo.SetActive(false);
					mPlaneGoDamage1.SetActive(false);
					mPlaneGoDamage2.SetActive(false);
					mPlaneGoDestroyed.SetActive(true);

                    if (OnDestroyedListener != null)
                    {
                        OnDestroyedListener();
                    }

                    // Colliders and mDisableOnCollision objects switched off here are switched
                    // back on in this class only in the kNoDamage case.
                    DisableOnCollision();
					EnablePlaneColliders(false);

					mPlaneController.Crashed = true;
					SendMessage("CrashedMessage");
				}
				break;

			default:
				Debug.LogError("Damage state : " + eState + " invalid!");
				return;
        }

        // Reached only for valid states, so the timer restarts on every change, including a
        // repeated entry into the same state.
        mCurrentState = eState;
        mCurrentStateTimeLapsed = 0;
    }

	private void UpdateDamageState()
	{
		mCurrentStateTimeLapsed += Time.deltaTime;

		switch (mCurrentState)
		{
			case eDamageState.kNoDamage:
                { 

                }
                break;

			case eDamageState.kDamageLow:
			case eDamageState.kDamageHigh:
				{

				}
				break;

			case eDamageState.kDestroyed:
				{
					// Player planes respawn sooner: with the default 5 seconds, the player waits
					// 3.75 and other planes wait 5.
					float timeToReset = CompareTag("Player") ? mDurationInSecs * .75f : mDurationInSecs;

					if (mCurrentStateTimeLapsed >= timeToReset)
					{
						Reset();

						mCurrentStateTimeLapsed = 0;
					}
				}
				break;

			default:
				break;
		}
	}

	private void Reset()
	{
		// PathNavigator is looked up on the PlaneController's object, and the plane is placed at
		// its current point, facing along its current direction.
		PathNavigator pathNav = mPlaneController.GetComponent<PathNavigator>();
		if (pathNav)
		{
			transform.position = pathNav.CurrentPosition;
			transform.rotation = Quaternion.LookRotation(pathNav.CurrentDirection);
		}
		else
		{
			Debug.LogError("Failed to reposition the plane: " + name + " to the nearest path!");

			transform.localPosition = mResetPosition;
			transform.localRotation = mResetRotation;
		}

		// Undoes the crash camera set up in OnCollisionEnter: the camera follows the plane again
		// and its rigidbody goes back to kinematic.
		if (CompareTag("Player"))
		{
			mCameraFollow.Mode				= CameraFollow.eMode.Normal;
			mCameraFollow.LookAtTarget		= transform;
			mCameraFollow.FollowTarget		= transform;

			mCameraFollow.GetComponent<Rigidbody>().isKinematic	= true;
		}

		SendMessage("ResetMessage");

		// Runs last, so listeners and messages from the kNoDamage case see the plane already
		// repositioned.
		SetDamageState(eDamageState.kNoDamage);
	}

  

	private void OnCollisionEnter(Collision collision)
	{
		// Collisions are ignored while the plane controller is disabled, and also against objects
		// carrying a RigidbodyCollisionController.
		if (!mPlaneController.enabled)
		{
			return;
		}

        if (collision.gameObject.GetComponent<RigidbodyCollisionController>())
        {
            return;
        }

        // Speed is read before SetDamageState runs, and it later scales the debris explosion.
        float planeSpeed = mPlaneController.CurrentSpeed;

        PlaneController otherPlane = collision.gameObject.GetComponent<PlaneController>();
        if (otherPlane)
        {
            float facingFactor			= Vector3.Dot(mPlaneController.transform.forward, otherPlane.transform.forward);

            // Example: speeds 100 and 110 differ by 10, under the default 20; if the planes also
            // fly nearly the same way (dot above 0.9), the contact is ignored.
            if (Mathf.Abs(planeSpeed - otherPlane.CurrentSpeed) < mCollisionOnPlanesSpeedDiff && facingFactor > mCollisionOnPlanesFacingFactor)
            {
                return;
            }

			// Below kDamageHigh, a plane-on-plane hit pushes this plane straight away from the
			// other and raises damage by one; at kDamageHigh it falls through to destruction. A
			// collision with anything other than a plane destroys the plane from every state.
			if (mCurrentState != eDamageState.kDamageHigh)
			{ 
				Vector3 bounceDirection     = (mPlaneController.transform.position - otherPlane.transform.position).normalized;
				Vector3 bounceForce         = bounceDirection * mCollisionBounceForce;

				GetComponent<Rigidbody>().AddForce(bounceForce, ForceMode.VelocityChange);

				SetDamageState(mCurrentState + 1);

				return;
			}
        }

		if (CompareTag("Player"))
		{
			mCameraFollow.Mode				= CameraFollow.eMode.Crash;
            mCameraFollow.LookAtTarget		= mPlaneGoMainBodyDebris.transform;
            mCameraFollow.FollowTarget		= null;

            // The camera's rigidbody is released to physics and kicked backwards along its own
            // forward axis, while it keeps looking at the main body debris.
            mCameraFollow.GetComponent<Rigidbody>().isKinematic	= false;
            mCameraFollow.GetComponent<Rigidbody>().AddForce(-mCameraFollow.transform.forward * 50, ForceMode.VelocityChange);
		}

        SetDamageState(eDamageState.kDestroyed);

        if (collision.gameObject.layer == LayerMask.NameToLayer("Water"))
        {
            mPlaneController.EffectManager.Emit("ExplosionSplash", false);
        }
        else
        {
            mPlaneController.EffectManager.Emit("Explosion", false);
        }

        // Each debris body's motion is cleared before the push, so every crash starts the debris
        // from rest.
        for (int index = 0; index < mDebrisRigidBodies.Length; ++index)
        {
            mDebrisRigidBodies[index].velocity         = Vector3.zero;
            mDebrisRigidBodies[index].angularVelocity  = Vector3.zero;
            // Force scales with the speed fraction: at half of mSpeedMax the debris gets half of
            // mExplosionForce, centred on the first contact point. A radius of 0 applies the full
            // force regardless of distance, and the upward modifier is random between 1 and 2.5.
            mDebrisRigidBodies[index].AddExplosionForce(mExplosionForce * (planeSpeed / mPlaneController.mSpeedMax), 
                                                        collision.contacts[0].point, 0, Random.Range(1, 2.5f));
        }

        if (mDebug)
        {
            Debug.Log("Relative velocity Plane: " + collision.relativeVelocity.x + ", " + collision.relativeVelocity.y + ", " + collision.relativeVelocity.z);
            Debug.Log("velocity Plane: " + GetComponent<Rigidbody>().velocity.x + ", " + GetComponent<Rigidbody>().velocity.y + ", " + GetComponent<Rigidbody>().velocity.z);
        }
    }

    private void DisableOnCollision()
    {
        for (int index = 0; index < mDisableOnCollision.Length; ++index)
        {
            mDisableOnCollision[index].SetActive(false);
        }
    }

    private void EnablePlaneColliders(bool enable)
    {
		if (mPlaneColliders != null)
		{
			for (int index = 0; index < mPlaneColliders.Length; ++index)
			{
				mPlaneColliders[index].enabled = enable;
			}
		}
    }

	/// <summary>
	/// Private, but reachable through Unity's SendMessage by name. It steps kDamageHigh down to
	/// kDamageLow and kDamageLow down to kNoDamage, and leaves a destroyed or undamaged plane as it
	/// is.
	/// </summary>
	private void RepairMessage()
	{
		if (mCurrentState == eDamageState.kDamageLow || mCurrentState == eDamageState.kDamageHigh)
		{
			SetDamageState(mCurrentState - 1);
		}
	}
} // End of class : PlaneCollisionController
