using UnityEngine;

/// <summary>
/// Shared input state written by whichever input component is enabled and read elsewhere; values
/// are in -1..1 or 0..1.
/// </summary>
public static class InputParams
{
	public static float Vertical = 0;
	public static float Horizontal = 0;
	public static float Acceleration = 0;
	public static float Brake = 0;
	
	public static bool Boost = false;

	public static void Clear()
	{
		float InputZero = 0.0f;
		Brake = InputZero;
		Acceleration = InputZero;
		Vertical = InputZero;
		Horizontal = InputZero;
		Boost = false;
	}

}
