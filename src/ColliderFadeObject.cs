/*
 * Fades the alpha of this renderer's material, and of its direct children, when a collider enters
 * or leaves this trigger. Entering drives alpha toward the target for mType: 1 for fade-in, 0 for
 * fade-out. Leaving drives it back the other way. The component disables itself once a fade
 * completes, and the trigger callbacks re-enable it.
 */
using UnityEngine;

public class ColliderFadeObject : MonoBehaviour {
	public eType mType = eType.kFadeOut;
	public float mSpeed = 2.0f;
	
	private float mCurrentAlpha;
	private eState mState = eState.kDisabled;
	
	public enum eType
	{
		kFadeIn = 0,
		kFadeOut,
	};
	
	enum eState
	{
		kEnabled = 0,
		kEnabling,
		kDisabling,
		kDisabled,
	};
	// Use this for initialization
	void Start () {
		// Alpha starts at the end opposite the fade's target, so the first fade has the full range
		// to cover.
		mCurrentAlpha = ((mType == eType.kFadeIn) ? 0.0f : 1.0f);
	}
	
	// Update is called once per frame
	void Update () {
		// Alpha changes by mSpeed per second, so at 2.0 a full fade from 0 to 1 takes half a
		// second.
		float speed = Time.deltaTime * mSpeed;
		if(mState == eState.kEnabling)
		{
			mCurrentAlpha += (mType == eType.kFadeIn) ? speed : -speed;
			mState = ((( mType == eType.kFadeIn) && mCurrentAlpha >= 1) || 
					  ((mType == eType.kFadeOut) && mCurrentAlpha <= 0)) ? eState.kEnabled : mState;
		} else if(mState == eState.kDisabling)
		{
			mCurrentAlpha += ((mType == eType.kFadeIn) ? -speed : speed);
			mState = ((( mType == eType.kFadeIn) && mCurrentAlpha <= 0) || 
					  ((mType == eType.kFadeOut) && mCurrentAlpha >= 1)) ? eState.kDisabled : mState;
		}
		// The clamp removes overshoot from the last step; for example, 0.9 plus a step of 0.2 ends
		// at 1, not 1.1.
		mCurrentAlpha = Mathf.Clamp(mCurrentAlpha, 0.0f, 1.0f);
		
		SetAlpha(mCurrentAlpha);
		// Update stops running in either end state, and stays off until a trigger callback sets
		// enabled again.
		enabled = !((mState == eState.kDisabled) || (mState == eState.kEnabled));
		
	}
	
	private void SetAlpha(float alpha)
	{
		if(gameObject.GetComponent<Renderer>().material != null)
		{
			if(gameObject.GetComponent<Renderer>().material.HasProperty("_AlphaVal"))
			{
				gameObject.GetComponent<Renderer>().material.SetFloat("_AlphaVal", alpha);
			}
			SetChildrensAlpha(alpha);
		}
	}
	/// <summary>
	/// Only direct children are updated, not deeper descendants.
	/// </summary>
	private void SetChildrensAlpha(float alpha)
	{
		int numChildren = gameObject.transform.childCount;
		for(int i=0; i<numChildren; ++i)
		{
			Transform child = gameObject.transform.GetChild(i);
			GameObject childGO = child.gameObject;
			if(childGO != null && childGO.GetComponent<Renderer>() != null && childGO.GetComponent<Renderer>().material != null)
			{
				if(childGO.GetComponent<Renderer>().material.HasProperty("_AlphaVal"))
				{
					childGO.GetComponent<Renderer>().material.SetFloat("_AlphaVal", alpha);
				}
			}
		}
	}
	
	void OnTriggerEnter()
	{
		mState = eState.kEnabling;
		enabled = true;
	}
	
	void OnTriggerExit()
	{
		mState = eState.kDisabling;
		enabled = true;
	}
}
