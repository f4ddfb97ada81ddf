/*
 * Returns the Android secure setting android_id, read through JNI from the current activity's
 * content resolver, and disposes the Java references afterwards; it needs the Android player.
 */
using UnityEngine;

public static class Identifier {

	public static string unique {
		get {
			AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
			AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
			string deviceId = secure.CallStatic<string>("getString", contentResolver, "android_id");
			up.Dispose();
			currentActivity.Dispose();
			contentResolver.Dispose();
			secure.Dispose();
			return deviceId;
		}
	}

}
