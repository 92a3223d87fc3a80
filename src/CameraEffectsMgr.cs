using UnityEngine;

/// <summary>
/// Eases the main camera's motion blur, vignette and colour shift to the values asked for. The
/// colour shift drives the ColorShiftEffect on the same camera; motion blur and vignette amounts
/// are kept here for the renderer.
/// </summary>
public class CameraEffectsMgr : MonoBehaviour
{
	private class Ease
	{
		public float mValue;
		private float mFrom;
		private float mTo;
		private float mDuration;
		private float mElapsed;

		public void Begin(float from, float to, float seconds)
		{
			mFrom = from;
			mTo = to;
			mDuration = seconds;
			mElapsed = 0.0f;
			mValue = seconds > 0.0f ? from : to;
		}

		public void Update(float deltaTime)
		{
			mElapsed += deltaTime;
			mValue = mDuration > 0.0f ? Mathf.Lerp(mFrom, mTo, mElapsed / mDuration) : mTo;
		}
	}

	private Ease mMotionBlur = new Ease();
	private Ease mVignette = new Ease();
	private Ease mColorShift = new Ease();
	private bool mVignetteEnabled = true;
	private ColorShiftEffect mColorShiftEffect;

	public float MotionBlur
	{
		get { return mMotionBlur.mValue; }
	}

	public float Vignette
	{
		get { return mVignette.mValue; }
	}

	public bool VignetteEnabled
	{
		get { return mVignetteEnabled; }
	}

	void Awake()
	{
		mColorShiftEffect = GetComponent<ColorShiftEffect>();
	}

	void Update()
	{
		mMotionBlur.Update(Time.deltaTime);
		mVignette.Update(Time.deltaTime);
		mColorShift.Update(Time.deltaTime);

		if (mColorShiftEffect)
			mColorShiftEffect.intensity = mColorShift.mValue;
	}

	public void SetMotionBlur(float value, float seconds)
	{
		mMotionBlur.Begin(mMotionBlur.mValue, value, seconds);
	}

	public void SetVignette(float value, float seconds)
	{
		mVignette.Begin(mVignette.mValue, value, seconds);
	}

	public void SetColorShift(float value, float seconds)
	{
		mColorShift.Begin(mColorShiftEffect ? mColorShiftEffect.intensity : mColorShift.mValue, value, seconds);
	}

	void EnableVignetting()
	{
		mVignetteEnabled = true;
	}

	void DisableVignetting()
	{
		mVignetteEnabled = false;
	}
}
