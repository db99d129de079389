/*
 * Keeps device identifiers in static strings; GetDeviceId fills them and Logout resets all three
 * to empty.
 */
using System;
using UnityEngine;

public class PlayfabHelper {
	public static string android_id = string.Empty;
	public static string ios_id = string.Empty;
	public static string custom_id = string.Empty;

	public PlayfabHelper () {}

	public static void LoginWithDeviceId (Action OnLoginResult) {}

	public static void LoginWithGoogle (Action OnLoginResult) {}

	public static void Logout () {
		android_id = string.Empty;
		ios_id = string.Empty;
		custom_id = string.Empty;
	}

	public static void LinkDeviceId () {}

	public static bool GetDeviceId () {
        // When the platform check passes, it reads the secure setting android_id through the
        // current activity's content resolver and returns true. Otherwise it stores
        // SystemInfo.deviceUniqueIdentifier in custom_id and returns false.
        if (CheckForSupportedMobilePlatform ()) {
			AndroidJavaClass actUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject objActivity = actUnityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
			AndroidJavaObject objResolver = objActivity.Call<AndroidJavaObject> ("getContentResolver");

			AndroidJavaClass clsSecure = new AndroidJavaClass("android.provider.Settings$Secure");
			android_id = clsSecure.CallStatic<string> ("getString", objResolver, "android_id");
			
			return true;
		}
		
		custom_id = SystemInfo.deviceUniqueIdentifier; 
		return false;
	}

	/// <summary>
	/// True only for the Android and iPhone players.
	/// </summary>
	public static bool CheckForSupportedMobilePlatform () {
		return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
	}
}
