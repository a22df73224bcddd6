/*
 * Calls the Android plugin's static initHermes with the current Unity activity and the app's
 * Hermes and sender IDs; this works only on Android.
 */
using UnityEngine;

namespace Syvelix.ObviZo
{
	public class HermesIntegration
	{
		public static void InitHermes()
		{
			AndroidJavaClass javaClass = new AndroidJavaClass("com.syvelix.gogosmania.HermesPlugin");
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
			javaClass.CallStatic("initHermes", currentActivity, AppInfo.HermesID, AppInfo.SenderID);
		}
	}
}
