/*
 * Plays pooled particle effects while a qualifying collider is inside this trigger. Awake
 * instantiates up to mNumParticlesMax effect prefabs as children, deactivates them and queues
 * them. Entering takes one effect from the queue, places it at this object's origin and activates
 * it. Exiting only releases the reference, optionally detaching the effect first. An effect goes
 * back into the queue only through OnParticleDeactivateListener, so while the queue is empty
 * further entries do nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ActivateParticleOnCollisionController : MonoBehaviour
{
	#region public static enums
	public enum eTriggerType
	{
		kOnce,
		kAlways
	};
	#endregion
	
	#region public fields
	public int mNumParticlesMax = 1;
	public GameObject mParticlePrefab = null;
	public LayerMask mLayerMask = 0;
	public eTriggerType mType = eTriggerType.kOnce;
	public bool mDetachOnEnter = false;
	public bool mDetachOnExit = false;
	public bool mDeactivateGameObjectOnCollision = false;
	public bool mLoop = false;
	public bool mDebug = false;
	#endregion
	
	#region private fields
	EffectInstanceManager mTriggeredEffect = null;
	Queue<EffectInstanceManager> mParticleQueue = new Queue<EffectInstanceManager>();
	Collider mOwnerCollider;
	#endregion

	#region public properties
	/// <summary>
	/// Other code sets this to a collider that both trigger methods then ignore.
	/// </summary>
	public Collider OwnerCollider
	{
		set
		{
			mOwnerCollider = value;
		}
	}
	#endregion
	
	void Awake()
	{
		if (mParticlePrefab == null)
		{
			Debug.LogError("Particle prefab cannot be null!");
			enabled = false;
			return;
		}
		for (int i = 0; i < mNumParticlesMax; ++i)
		{
			GameObject instance = Instantiate(mParticlePrefab, Vector3.zero, Quaternion.identity) as GameObject;
			EffectInstanceManager effect = instance.GetComponent<EffectInstanceManager>();
			// Instances without the manager are logged and left out of the pool, so the pool can
			// hold fewer than mNumParticlesMax effects.
			if (effect == null)
			{
				Debug.LogError("Effect prefab must have effect instance manager component!");
				continue;
			}
			
			effect.transform.parent = transform;
			effect.transform.localPosition = Vector3.zero;
			effect.transform.localRotation = Quaternion.identity;
			effect.Deactivate(true);
			effect.OnDeactivateListener = OnParticleDeactivateListener;
			mParticleQueue.Enqueue(effect);
		}
	}

	void OnParticleDeactivateListener(EffectInstanceManager effect)
	{
		mParticleQueue.Enqueue(effect);
	}

	void OnTriggerEnter(Collider other)
	{
		// Skips character controllers, the owner collider and same-named objects. It also skips
		// any collider whose single layer bit does not equal the mask value exactly.
		if ((other is CharacterController) || (other == mOwnerCollider) || (other.name == name) || ((1 << other.gameObject.layer) != mLayerMask.value))
		{
			return;
		}
		
		if (mDebug)
		{
			Debug.Log(name + " collided with " + other.name + " on enter");
		}
		
		if (enabled && (mParticleQueue.Count > 0))
		{
			mTriggeredEffect = mParticleQueue.Dequeue();

			if (mTriggeredEffect != null)
			{
				// The effect is reparented and reset on every use because an earlier use with
				// detaching may have left it elsewhere in the scene.
				mTriggeredEffect.transform.parent = transform;
				mTriggeredEffect.transform.localPosition = Vector3.zero;
				mTriggeredEffect.transform.localRotation = Quaternion.identity;
				if (mDetachOnEnter)
				{
					mTriggeredEffect.transform.parent = null;
				}
				mTriggeredEffect.Activate(mLoop);
			}
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if ((other is CharacterController) || (other == mOwnerCollider) || (other.name == name) || ((1 << other.gameObject.layer) != mLayerMask.value))
		{
			return;
		}
		
		if (mDebug)
		{
			Debug.Log(name + " collided with " + other.name + " on exit");
		}
		
		if (enabled)
		{
			// Only the reference is dropped here, and the effect keeps playing. It re-enters the
			// queue only when its deactivate listener runs.
			if (mTriggeredEffect != null)
			{
				if (mDetachOnExit)
				{
					mTriggeredEffect.transform.parent = null;
				}
				mTriggeredEffect = null;
			}

			// kOnce disables this component and its collider on the first qualifying exit. Because
			// enabled is then false, both trigger methods stop acting.
			if (mType == eTriggerType.kOnce)
			{
				enabled = false;
				GetComponent<Collider>().enabled = enabled;
			}
			if (mDeactivateGameObjectOnCollision)
			{
				gameObject.SetActive(false);
			}
		}
	}
}
