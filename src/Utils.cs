/*
 * Static helpers for checking the GPU renderer string and for showing a message through an Android
 * Java class.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System;

public class Utils : MonoBehaviour
{
    public static bool IsCompatibleHardware(string glRenderer)
    {
        bool bIsCompatible = true;
        
        Regex jRenderer = new Regex(@"Adreno \(TM\) (\d+)");
        Match jMatch = jRenderer.Match(glRenderer);
        int iModelNo = 0;
        if (jMatch.Success)
        {
            // The captured digit group is read as the model number; with no match it stays 0 and
            // the check fails, while digits 540 pass and 430 do not.
            iModelNo = Convert.ToInt32(jMatch.Groups[1].Value);
        }

        if (iModelNo >= 530)
        {
            bIsCompatible = true;
        }
        else
        {
            bIsCompatible = false;
        }

        return bIsCompatible;
    }

    public static void Toast(string text)
    {
        Debug.Log(text);
        // text is only logged; the Java call receives the current activity and no text.
        AndroidJavaClass jClass = new AndroidJavaClass("com.evnezo.sgs.utils.UnityScriptBridge");
        AndroidJavaObject jUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jCurrentActivity = jUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        jClass.CallStatic("showIncompatibleMessage", jCurrentActivity);
    }
}
