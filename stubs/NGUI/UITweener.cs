// Small working replacement for NGUI's tweeners: a factor from 0 to 1 over the duration while enabled.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1.0f;
	public float delay;
	private float mFactor;
	private float mDelayLeft;

	public void ResetToBeginning()
	{
		mFactor = 0.0f;
		mDelayLeft = delay;
		Apply(0.0f);
	}

	private void Update()
	{
		if (mDelayLeft > 0.0f)
		{
			mDelayLeft -= Time.deltaTime;
			return;
		}
		mFactor = duration > 0.0f ? Mathf.Clamp01(mFactor + Time.deltaTime / duration) : 1.0f;
		Apply(mFactor);
		if (mFactor >= 1.0f) enabled = false;
	}

	protected abstract void Apply(float factor);
}

public class TweenAlpha : UITweener
{
	public float from = 1.0f;
	public float to = 1.0f;
	public float value = 1.0f;

	/// <summary>
	/// Only stores the value, where NGUI's TweenAlpha also sets its widget's alpha.
	/// </summary>
	protected override void Apply(float factor) { value = Mathf.Lerp(from, to, factor); }
}
