/*
 * Calls static methods on an Android Java bridge class, passing the current Unity activity, and
 * reads the app's version name through the package manager. Every call catches any exception, logs
 * it and falls back to a default value. Off Android, or when a method is missing, callers
 * therefore get the default instead of an exception.
 */
using System;
using UnityEngine;

public class JavaUtil
{
	public static void invoke(string funcName)
	{
		try
		{
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			
			// funcName must be a static method on this class that takes the activity as its only
			// argument.
			AndroidJavaClass cls = new AndroidJavaClass("com.talvavan.unityplayer.UnityScriptBridge");        
			cls.CallStatic(funcName, activity);
		}
		catch(Exception e) 
		{
			Debug.LogError(e.ToString());
		}
	}
	
	public static string getString(string funcName, string defaultValue)
	{
		string ret = defaultValue;
		try
		{
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			
			AndroidJavaClass cls = new AndroidJavaClass("com.talvavan.unityplayer.UnityScriptBridge");        
			ret = cls.CallStatic<string>(funcName, activity);
		}
		catch(Exception e) 
		{
			Debug.LogError(e.ToString());
		}
		// A null Java string also becomes defaultValue, so the result is null only when
		// defaultValue is null.
		if(ret == null)
		{
			ret = defaultValue; 
		}		
		return ret;
	} //getString
	
	public static string getVersion() 
	{
		string ret = string.Empty;
		try
		{
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			string packName = currActivity.Call<string>("getPackageName");
			Debug.Log("Package name retrieved from Java: " + packName);
			
			AndroidJavaObject packManager = currActivity.Call<AndroidJavaObject>("getPackageManager");
			// Flags 0 requests the basic package info, and versionName is read as a Java field; on
			// failure the method returns an empty string.
			string version = packManager.Call<AndroidJavaObject> ("getPackageInfo", packName, 0).Get<string> ("versionName");
			Debug.Log("Version name retrieved from Java: " + version);
			ret = version;
		}
		catch(Exception e)
		{
			Debug.LogError(e.ToString());
		}
		return ret;
	}
}
