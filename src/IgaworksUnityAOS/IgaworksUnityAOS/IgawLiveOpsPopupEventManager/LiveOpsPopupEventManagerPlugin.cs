/*
 * Builds a Java-side popup event manager for the running Unity activity, passing it the given
 * Unity listener wrapped in a Java-callable proxy, and keeps the Java object reference.
 */
using UnityEngine;

namespace IgaworksUnityAOS.IgaworksUnityAOS.IgawLiveOpsPopupEventManager
{
	class LiveOpsPopupEventManagerPlugin
	{
		private AndroidJavaObject popupEventMgrAndroidObject;

		public LiveOpsPopupEventManagerPlugin (IgawLiveOpsPopupUnityEventListener listener)
		{
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			// The activity comes from the static currentActivity field on Unity's player class and
			// is the first argument to the Java constructor.
			AndroidJavaObject unityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

			this.popupEventMgrAndroidObject = new AndroidJavaObject ("com.igaworks.unity.plugin.IgawLiveOpsPopupEventManager", unityActivity, new AJPLiveOpsPopupUnityEventListener(listener));
		}
	}
}
