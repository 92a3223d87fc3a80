// Stand-in for the Unity engine's PlayerPrefs: kept in memory for the process.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, object> mValues = new Dictionary<string, object>();

		private static T Get<T>(string key, T defaultValue)
		{
			object v;
			return mValues.TryGetValue(key, out v) && v is T t ? t : defaultValue;
		}

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0.0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { mValues[key] = value; }
		public static void SetFloat(string key, float value) { mValues[key] = value; }
		public static void SetString(string key, string value) { mValues[key] = value; }
		/// <summary>
		/// Public in Unity; internal in this stub.
		/// </summary>
		internal static void DeleteAll() { mValues.Clear(); }
		public static void Save() { }
	}
}
