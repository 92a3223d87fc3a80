// Stand-in for the Unity engine's Input: the state a test or the example sets through StandIn.
// GetKeyDown/Up and GetButtonDown are true only in the frame the state changed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Touch
	{
		public Vector2 position;
	}

	public static class Input
	{
		internal static readonly HashSet<string> mHeld = new HashSet<string>();
		private static readonly HashSet<string> mPrevious = new HashSet<string>();
		private static readonly HashSet<string> mDown = new HashSet<string>();
		private static readonly HashSet<string> mUp = new HashSet<string>();
		internal static readonly Dictionary<string, float> mAxes = new Dictionary<string, float>();
		internal static readonly List<Touch> mTouches = new List<Touch>();
		internal static Vector3 mAcceleration;

		// Called at the start of each frame: what changed since the last one.
		internal static void BeginFrame()
		{
			mDown.Clear();
			mUp.Clear();
			foreach (string k in mHeld) if (!mPrevious.Contains(k)) mDown.Add(k);
			foreach (string k in mPrevious) if (!mHeld.Contains(k)) mUp.Add(k);
			mPrevious.Clear();
			mPrevious.UnionWith(mHeld);
		}

		internal static void Reset()
		{
			mHeld.Clear();
			mPrevious.Clear();
			mDown.Clear();
			mUp.Clear();
			mAxes.Clear();
			mTouches.Clear();
			mAcceleration = Vector3.zero;
		}

		internal static string KeyName(KeyCode key) { return "key:" + key; }

		private static string KeyName(string name)
		{
			KeyCode key;
			if (name.Length == 1 && char.IsLetter(name[0])) return KeyName((KeyCode)((int)KeyCode.A + char.ToLower(name[0]) - 'a'));
			return Enum.TryParse(name.Replace(" ", ""), true, out key) ? KeyName(key) : "key:" + name;
		}

		internal static string ButtonName(string name) { return "button:" + name; }

		public static bool GetKey(KeyCode key) { return mHeld.Contains(KeyName(key)); }
		public static bool GetKeyDown(KeyCode key) { return mDown.Contains(KeyName(key)); }
		public static bool GetKeyUp(KeyCode key) { return mUp.Contains(KeyName(key)); }
		/// <summary>
		/// A string that names no key is looked up as it stands, so it reads false unless a test
		/// set it; Unity throws an ArgumentException for an unknown key name.
		/// </summary>
		public static bool GetKey(string name) { return mHeld.Contains(KeyName(name)); }
		public static bool GetKeyDown(string name) { return mDown.Contains(KeyName(name)); }
		public static bool GetKeyUp(string name) { return mUp.Contains(KeyName(name)); }
		public static bool GetButton(string name) { return mHeld.Contains(ButtonName(name)); }
		public static bool GetButtonDown(string name) { return mDown.Contains(ButtonName(name)); }
		public static bool GetMouseButtonDown(int button) { return mDown.Contains("mouse:" + button); }

		public static float GetAxis(string name)
		{
			float v;
			// An axis that was never set reads 0 here, unlike Unity, which throws an
			// ArgumentException for an axis that is not set up.
			return mAxes.TryGetValue(name, out v) ? v : 0.0f;
		}

		public static int touchCount { get { return mTouches.Count; } }

		public static Touch GetTouch(int index) { return mTouches[index]; }

		public static Vector3 acceleration { get { return mAcceleration; } }
	}
}
