using UnityEngine;

public class InputTouch : MonoBehaviour
{
	public UISprite mDPadNob;
	public UISprite mDPadBackground;
	public UIButton mAcceleration;
	public UIButton mBrake;
	public UIButton mBoost;

	public GameObject mBoostGaugeFullGo;

    public Camera mUiCamera = null;
	
	bool mDPadPressed = false;
	Vector3 mDPadCenter = Vector3.zero;
	float mDPadRadius;
	
	void OnDisable()
	{
		InputParams.Clear();
		mDPadPressed = false;
	}
	
	void Start()
	{
        // The pad centre is captured once, so moving or resizing the pad later leaves it stale.
        mDPadCenter = mUiCamera.WorldToScreenPoint(mDPadNob.transform.position);
		mDPadCenter.z = 0;
		
		// Radius in UI units taken from the background sprite width, used also as a screen-pixel
		// distance below.
		mDPadRadius = mDPadBackground.width * 0.5f;
	}
	
	void Update()
	{
		ProcessInput();
	}
	
	void ProcessInput()
	{
		ProcessDPadInput();
		ProcessButtonInput();
	}
	
	void ProcessDPadInput()
	{
		if(mDPadPressed)
		{
			Vector3 point = Vector3.zero;

			// Find first touch that's not part of any UI. Although UICamera has a method to identify
			// touches that are part of UI. The problem is, that list is only updated at the end of the frame.
			// Since we're querying input on every frame, UICamera has old information about the touches.
			for (int i = 0; i < Input.touchCount; i++)
			{
				// If no touch falls inside 1.5 radii, the last touch examined is used anyway.
				point = Input.GetTouch(i).position;
				point.z = 0;

				// Keep z as 0.
				point -= mDPadCenter;
				point.z = 0;

				if(point.magnitude < mDPadRadius * 1.5f)
				{
					break;
				}
			}
			// A 1.3 gain reaches full deflection at about 77% of the radius before clamping.
			point *= 1.3f;
			point = Vector3.ClampMagnitude(point, mDPadRadius);
			
			mDPadNob.transform.localPosition = point;
			// Normalises to -1..1 before the same diagonal boost used for the gamepad.
			point /= mDPadRadius;
			
			float magnitude = Mathf.Abs(point.x) + Mathf.Abs(point.y);
			point *= Mathf.Max(1, magnitude);
			
			InputParams.Horizontal = Mathf.Clamp(point.x, -1, 1);
			InputParams.Vertical = Mathf.Clamp(point.y, -1, 1);
		}
		else
		{
			mDPadNob.transform.localPosition = Vector3.zero;
			InputParams.Horizontal = InputParams.Vertical = 0;
		}
	}
	
	void ProcessButtonInput()
	{
        InputParams.Acceleration = mAcceleration.state == UIButtonColor.State.Pressed ? 1 : 0;
        InputParams.Brake = mBrake.state == UIButtonColor.State.Pressed ? 1 : 0;
        InputParams.Boost = mBoost.state == UIButtonColor.State.Pressed;
		
		if(mBoostGaugeFullGo.activeSelf == true)
		{
			mBoost.isEnabled = true;
		}
		else
		{
			mBoost.isEnabled = false;
		}
	}

	/// <summary>
	/// Driven by UI press and release events on the pad.
	/// </summary>
	public void OnDPadPressed()
	{
		mDPadPressed = true;
	}
	public void OnDPadReleased()
	{
		mDPadPressed = false;
	}
}
