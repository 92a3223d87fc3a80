// Stand-in for the Unity engine's Debug: log lines go to the console and are kept for tests to read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Debug
	{
		internal static readonly List<string> mLog = new List<string>();

		private static void Write(string level, object message)
		{
			string line = level + message;
			mLog.Add(line);
			Console.WriteLine(line);
		}

		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		internal static void LogException(Exception e) { Write("Exception: ", e); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0.0f) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0.0f) { }
		public static void Break() { Write("", "Debug.Break"); }
		public static void DebugBreak() { Write("", "Debug.DebugBreak"); }
	}
}
