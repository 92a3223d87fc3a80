/*
 * Turns device tilt and three on-screen buttons into the shared InputParams values every frame,
 * and clears those values on disable. Tilt is measured from the acceleration read at enable time,
 * so the pose held then counts as neutral.
 */
using UnityEngine;

public class InputAccelerometer : MonoBehaviour
{
	public UIButton mAcceleration;
	public UIButton mBrake;
	public UIButton mBoost;

	public GameObject mBoostGaugeFullGo;
	
	Vector2 mNeutralPosition = new Vector2(0.0f, 0.7f);
	/// <summary>
	/// Offsets are multiplied by 5 and clamped to -1..1, so an x offset of 0.1 gives 0.5, and 0.2
	/// or more gives full input.
	/// </summary>
	Vector2 mMovementRangeMultiplier = new Vector2(5.0f, 5.0f);

	void OnDisable()
	{
		InputParams.Clear();
	}
	void OnEnable()
	{
		mNeutralPosition = Input.acceleration;
	}
	void Update()
	{
		// buttons
		InputParams.Acceleration = mAcceleration.state == UIButtonColor.State.Pressed ? 1 : 0;
		InputParams.Brake = mBrake.state == UIButtonColor.State.Pressed ? 1 : 0;
		InputParams.Boost = mBoost.state == UIButtonColor.State.Pressed;
		
		Vector2 vectorNormalized = Input.acceleration;
		vectorNormalized -= mNeutralPosition;
		vectorNormalized.x = Mathf.Clamp(vectorNormalized.x * mMovementRangeMultiplier.x, -1, 1);
		vectorNormalized.y = Mathf.Clamp(vectorNormalized.y * mMovementRangeMultiplier.y, -1, 1);
		InputParams.Horizontal = vectorNormalized.x;
		InputParams.Vertical = vectorNormalized.y;
		
		// The boost button can be pressed only while the gauge-full object is active.
		if(mBoostGaugeFullGo.activeSelf == true)
		{
			mBoost.isEnabled = true;
		}
		else
		{
			mBoost.isEnabled = false;
		}
	}
}
