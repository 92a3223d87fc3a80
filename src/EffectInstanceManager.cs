/*
 * Plays and stops a group of particle effects made of the ParticleSystem and legacy
 * ParticleEmitter components under this object. It also re-parents chosen child transforms onto
 * named attach points in its parent's hierarchy at Start. Activate resets the timers and flags and
 * starts every system. Deactivate stops them and, with clear, hides the object, disables the
 * component and notifies a listener. Update checks IsPlaying each frame and fully deactivates once
 * nothing is playing. Awake must run before Activate or Update, since it fills the system arrays;
 * subclasses hook in through the virtual On* methods.
 */
using UnityEngine;

public class EffectInstanceManager : MonoBehaviour, IActivateableEffect
{
    /// <summary>
    /// Seconds a non-looping legacy emitter counts as playing after Activate; with 1.0, the first
    /// Update where mActiveTimeLapsed reaches 1.0 stops the legacy part from keeping the effect
    /// alive.
    /// </summary>
    public float mLegacyParticleEmitDuration = 1.0f;

    #region Public Callback delegates/methods
    public delegate void OnActivateCallback(EffectInstanceManager manager);
    public delegate void OnDeactivateCallback(EffectInstanceManager manager);
    public delegate void OnDetachCallback(EffectInstanceManager manager);

    /// <summary>
    /// Each event holds one listener; the setter-only properties below replace any earlier listener
    /// rather than adding to it.
    /// </summary>
    private OnActivateCallback mOnActivateListener;
    private OnDeactivateCallback mOnDeactivateListener;
    private OnDetachCallback mOnDetachListener;

    //property to setup the callback methods
    public OnActivateCallback OnActivateListener
    {
        set { mOnActivateListener = value; }
    }

    public OnDeactivateCallback OnDeactivateListener
    {
        set { mOnDeactivateListener = value; }
    }

    public OnDetachCallback OnDetachListener
    {
        set { mOnDetachListener = value; }
    }
    #endregion

    #region Private Members
    private ParticleEmitter[] mLegacyParticleSystems;
    private ParticleSystem[] mParticleSystems;
    /// <summary>
    /// True only after Activate found at least one legacy emitter; cleared by Deactivate(true), and
    /// gates the legacy check in IsPlaying.
    /// </summary>
    private bool mLegacyParticleStarted = false;
    private bool mLoop = false;
    /// <summary>
    /// Set by any Deactivate call and reset by Activate; while true, OnUpdate is skipped and a
    /// looping legacy effect stops counting as playing.
    /// </summary>
    private bool mDeactivating = false;
    private bool mDetached = false;
    #endregion

    #region Protected Members

    /// <summary>
    /// Reset to zero in Activate and grown by Time.deltaTime in Update; compared with
    /// mLegacyParticleEmitDuration.
    /// </summary>
    protected float mActiveTimeLapsed = 0.0f;

    #endregion

    [System.Serializable]
    public class AttachEffectToPoint
    {
        public Transform mEffectTransform;
        /// <summary>
        /// Matched by exact, case-sensitive name against transforms under this object's parent.
        /// </summary>
        public string mAttachPointName;
    }

    public AttachEffectToPoint[] mAttachEffectsToPoints;

    public bool IsDetached
    {
        get { return mDetached; }
    }

    #region Public Properties
    public bool IsActive
    {
        get
        {
            return IsPlaying();
        }
    }

    public bool Loop
    {
        get { return mLoop; }
    }
    #endregion

    #region Mono Methods
    void Awake()
    {
        OnAwake();
        mParticleSystems = GetComponentsInChildren<ParticleSystem>();
        mLegacyParticleSystems = GetComponentsInChildren<ParticleEmitter>();

        //Set the loop flag, stopping at the first non-looping instance
        for (int i = 0; i < mParticleSystems.Length; i++)
        {
            // Ends as the flag of the first non-looping system, so loop flags [true, false, true]
            // give false; it stays false with no systems, and Activate overwrites it.
            mLoop = mParticleSystems[i].loop;
            if (!mLoop)
            {
                break;
            }
        }
    }

	void Start ()
    {
        //setup attachment points
        if (mAttachEffectsToPoints != null)
        {
            for (int i = 0; i < mAttachEffectsToPoints.Length; i++)
            {
                // A null name is only logged, not skipped; the name search below then finds no
                // match and logs a second error.
                if (mAttachEffectsToPoints[i].mAttachPointName == null)
                {
                    Debug.LogError("Attach Point name not set in the AttachEffectsToPoints list!");
                }
                if (mAttachEffectsToPoints[i].mEffectTransform == null)
                {
                    Debug.LogError("Effect not set in the AttachEffectsToPoints list!");
                    continue;
                }
                Transform effectTransform = mAttachEffectsToPoints[i].mEffectTransform;
                string attachPointName = mAttachEffectsToPoints[i].mAttachPointName;

                // An effect whose own name equals the attach point name is left where it is.
                if(effectTransform.name.CompareTo(attachPointName) != 0)
                {
                    // The search needs this object to have a parent and covers every transform
                    // beneath it, this object included; the first name match wins.
                    bool found = false;
                    //find where to attach
                    Transform[] trans = base.transform.parent.GetComponentsInChildren<Transform>();
                    foreach(Transform item in trans)
                    {
                        if(item.name.CompareTo(attachPointName) == 0)
                        {
                            // Local pose is saved and restored so the effect keeps its offset
                            // relative to the new parent instead of keeping its world pose.
                            Vector3 lp = effectTransform.localPosition;
                            Quaternion lr = effectTransform.localRotation;
                            effectTransform.parent = item;
                            effectTransform.localPosition = lp;
                            effectTransform.localRotation = lr;
                            found = true;
                            break;
                        }
                    }
                    if(!found)
                    {
                        Debug.LogError(string.Format("Couldn't locate effect attach point '{0}", attachPointName));
                    }

                }
            }
        }

        OnStart();
	}

    public void Activate(bool loop=false)
    {
        //force enable this component (in case of Deactivation during Destroy)
        enabled = true;
        // Clearing these first stops the next Update from treating the effect as still being torn
        // down; the loop argument overrides the value Awake derived.
        mDeactivating = false;
        mDetached = false;
        mLoop = loop;
        mActiveTimeLapsed = 0.0f;

        // The object has to be active before the systems can play.
        gameObject.SetActive(true);
        //Play all particle systems
        if (mParticleSystems != null && mParticleSystems.Length > 0)
        {
            for (int i = 0; i < mParticleSystems.Length; i++)
            {
                mParticleSystems[i].gameObject.SetActive(true);
                // Each child system is already in the array, so Play is told not to recurse.
                mParticleSystems[i].Play(false);
                mParticleSystems[i].loop = mLoop;
            }
        }

        //Emit legacy particle systems
        if (mLegacyParticleSystems != null && mLegacyParticleSystems.Length > 0)
        {
            for (int i = 0; i < mLegacyParticleSystems.Length; i++)
            {
                mLegacyParticleSystems[i].gameObject.SetActive(true);
                mLegacyParticleSystems[i].enabled = true;
                // Old particles are cleared, one burst is emitted, then continuous emission is
                // switched on.
                mLegacyParticleSystems[i].ClearParticles();
                mLegacyParticleSystems[i].Emit();
                mLegacyParticleSystems[i].emit = true;
            }
            mLegacyParticleStarted = true;
        }


        OnActivate();
        //inform manager
        if (mOnActivateListener != null)
        {
            // The listener runs after the subclass hook, so it sees the fully activated state.
            mOnActivateListener(this);
        }
    }

    /// <summary>
    /// Without clear, ParticleSystems stop emitting but their live particles play out, and Update
    /// calls Deactivate(true) once IsPlaying turns false. Legacy emitters are cleared and hidden in
    /// both cases.
    /// </summary>
    public void Deactivate(bool clear=false)
    {        
        // Particle system is in the process of being deactivated
        mDeactivating = true;

        //Stop all particle systems
        if (mParticleSystems != null && mParticleSystems.Length > 0)
        {
            for (int i = 0; i < mParticleSystems.Length; i++)
            {
                mParticleSystems[i].Stop(false);
                if (clear)
                {
                    mParticleSystems[i].Clear(false);
                    mParticleSystems[i].gameObject.SetActive(false);
                }
            }
        }

        //Stop legacy particle systems
        if (mLegacyParticleSystems != null && mLegacyParticleSystems.Length > 0)
        {
            for (int i = 0; i < mLegacyParticleSystems.Length; i++)
            {
                mLegacyParticleSystems[i].emit = false;
                mLegacyParticleSystems[i].enabled = false;
                mLegacyParticleSystems[i].ClearParticles();
                mLegacyParticleSystems[i].gameObject.SetActive(false);
            }
        }

        // Deactivate effect
        if (clear)
        {
            mLegacyParticleStarted = false;

            OnDeactivate();
            // Disabling the component stops further Update calls, so Deactivate(true) does not
            // repeat each frame; Activate sets enabled back first.
            gameObject.SetActive(false);
            // force all inherited implementations into a permanent disabled state
            enabled = false;
            //inform manager
            if (mOnDeactivateListener != null)
            {
                mOnDeactivateListener(this);
            }
        }
    }

    /// <summary>
    /// Moving to the scene root keeps the world pose, letting the effect stay put while its former
    /// parent moves; Activate resets the flag.
    /// </summary>
    public void Detach()
    {
        mDetached = true;
        transform.parent = null;

        if(mOnDetachListener != null)
        {
            mOnDetachListener(this);
        }
    }

	// Update is called once per frame
	protected void Update ()
    {
        // When playback ends, Deactivate(true) runs in this same frame and sets mDeactivating, so
        // OnUpdate is skipped for it.
        mActiveTimeLapsed += Time.deltaTime;

        if (!IsPlaying())
        {
            Deactivate(true);
        }

        //if the manager is deactivating an object
        //don't update any systems to avoid playing unwanted components
        if (!mDeactivating)
        {
            OnUpdate();
        }
	}
    #endregion

    /**** Virtual methods used by children to execute same code as Unity function calls do ****/
    #region BaseClassMethods

    virtual protected void OnDestroy()
    {
    }

    virtual protected void OnAwake()
    {
    }

    virtual protected void OnStart()
    {
    }

    virtual protected void OnActivate()
    {
    }

    virtual protected void OnDeactivate()
    {
    }

    virtual protected void OnUpdate()
    {
    }
    #endregion

    /// <summary>
    /// Looping legacy emitters count as playing until they are stopped; others only for the first
    /// mLegacyParticleEmitDuration seconds after Activate. A ParticleSystem counts while it is not
    /// stopped or still has live particles, so a stopped system keeps the effect alive until its
    /// last particle dies.
    /// </summary>
    private bool IsPlaying()
    {
        bool systemsPlaying = false;

        // For looping legacy emitters only a Deactivate call ends playback; for one-shot emitters
        // only elapsed time does.
        if (mLegacyParticleStarted && (mLoop ? !mDeactivating : mActiveTimeLapsed < mLegacyParticleEmitDuration))
        {
            systemsPlaying = true;
        }

        // One system that is running or still has particles is enough to keep the whole effect
        // alive.
        for(int i=0; i<mParticleSystems.Length; i++)
        {
            ParticleSystem system = mParticleSystems[i];
            if (!system.isStopped || system.particleCount > 0)
            {
                systemsPlaying = true;
                break;
            }
        }

        return systemsPlaying;
    }
}
