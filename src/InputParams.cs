/*
 * Shared input state written by the input components; Clear resets every value to zero or false.
 */
using UnityEngine;

public static class InputParams
{
	public static float Vertical = 0;
	public static float Horizontal = 0;
	public static float Acceleration = 0;
	public static float Brake = 0;
	
	public static bool Boost = false;

	public static void Clear()
	{
		Brake = 0.0f;
		Acceleration = 0.0f;
		Vertical = 0.0f;
		Horizontal = 0.0f;
		Boost = false;
	}

}
