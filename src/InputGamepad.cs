/*
 * Reads the Horizontal and Vertical axes and three named buttons into InputParams every frame;
 * boost counts only while the gauge-full object is active.
 */
using UnityEngine;

public class InputGamepad : MonoBehaviour
{
	public GameObject mBoostGaugeFullGo;
	
	void OnDisable()
	{
		InputParams.Clear();
	}

	void Update()
	{
		Vector2 axis = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
		
		// Diagonals are pushed outward: (0.6, 0.6) has sum 1.2 and becomes (0.72, 0.72); sums of 1
		// or less are unchanged.
		float magnitude = Mathf.Abs(axis.x) + Mathf.Abs(axis.y);
		axis *= Mathf.Max(1, magnitude);
		
		InputParams.Horizontal = Mathf.Clamp(axis.x, -1, 1);
		InputParams.Vertical = Mathf.Clamp(axis.y, -1, 1);
		
		InputParams.Acceleration = Input.GetButton("Accelerate") ? 1 : 0;
		InputParams.Brake = Input.GetButton("Brake") ? 1 : 0;
        InputParams.Boost = mBoostGaugeFullGo.activeSelf && Input.GetButton("Boost");
	}
}
