// Stand-in for the Unity engine's Mathf: float math as Unity defines it.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		/// <summary>
		/// Unity makes Deg2Rad, Rad2Deg, Tan, Asin, Acos, Atan2 and Repeat public; in this stub
		/// they are internal, so only code in this assembly can call them.
		/// </summary>
		internal const float Deg2Rad = PI / 180.0f;
		internal const float Rad2Deg = 180.0f / PI;
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		internal static float Tan(float f) { return (float)Math.Tan(f); }
		internal static float Asin(float f) { return (float)Math.Asin(f); }
		internal static float Acos(float f) { return (float)Math.Acos(f); }
		internal static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int i) { return Math.Abs(i); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Exp(float power) { return (float)Math.Exp(power); }
		public static float Log(float f) { return (float)Math.Log(f); }
		public static float Log(float f, float p) { return (float)Math.Log(f, p); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }

		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
		public static float Clamp01(float value) { return Clamp(value, 0.0f, 1.0f); }

		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

		internal static float Repeat(float t, float length) { return Clamp(t - Floor(t / length) * length, 0.0f, length); }

		public static float DeltaAngle(float current, float target)
		{
			float delta = Repeat(target - current, 360.0f);
			if (delta > 180.0f) delta -= 360.0f;
			return delta;
		}
	}
}
