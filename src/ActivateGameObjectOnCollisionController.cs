/*
 * Shows a target object while a collider on the configured layer is inside this trigger, and hides
 * it when that collider leaves. Colliders with this object's name are ignored. In kOnce mode the
 * first exit also disables this component and its collider.
 */
using UnityEngine;

public class ActivateGameObjectOnCollisionController : MonoBehaviour
{
	public enum eTriggerType
	{
		kOnce,
		kAlways
	};
	
	#region public fields
	public GameObject mGameObjectToActivate = null;
	public eTriggerType mType = eTriggerType.kAlways;
	public LayerMask mLayerMask = 0;
	public bool mDebug = false;
	#endregion
	
	void OnTriggerEnter(Collider other)
	{
		// The layer test passes only when the mask value equals the collider's single layer bit,
		// so layer 8 needs a mask value of exactly 256.
		if ((other.name == name) || ((1 << other.gameObject.layer) != mLayerMask.value))
		{
			return;
		}
		
		if (mDebug)
		{
			Debug.Log(name + " collided with " + other.name + " on enter");
		}
		
		if (enabled)
		{
			mGameObjectToActivate.SetActive(true);
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if((other.name == name) || ((1 << other.gameObject.layer) != mLayerMask.value))
		{
			return;
		}
		
		if (mDebug)
		{
			Debug.Log(name + " collided with " + other.name + " on exit");
		}
		
		if (enabled)
		{
			if (mType == eTriggerType.kOnce)
			{
				enabled = false;
				GetComponent<Collider>().enabled = enabled;
			}
			mGameObjectToActivate.SetActive(false);
		}
	}
}
