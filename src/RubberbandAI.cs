/*
 * In Start, sets the default animation clip's starting point, as a fraction of its length, and its
 * playback speed. Awake only caches the Animation component.
 */
using UnityEngine;

public class RubberbandAI : MonoBehaviour
{
	#region public fields
	public float mStartAnimationNormalizedTime = 0.0f;
	public float mAnimationSpeed = 1.0f;
	#endregion
	
	#region private fields
	Animation mAnimation = null;
	#endregion
	
	void Awake()
	{
		mAnimation = GetComponent<Animation>();
	}

	void Start()
	{
		mAnimation[mAnimation.clip.name].normalizedTime = mStartAnimationNormalizedTime;
		mAnimation[mAnimation.clip.name].speed = mAnimationSpeed;
	}
}
