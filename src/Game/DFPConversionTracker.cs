/*
 * On Awake, reports a conversion through an Android Java ads conversion-reporting class over
 * Unity's Java bridge. It passes the Unity activity's application context and an activity ID.
 */
using UnityEngine;

namespace Game
{
    public class DFPConversionTracker : MonoBehaviour
    {
        void Awake()
        {
            ReportWithConversionId("YOUR_DFP_ACTIVITY_ID");
        }

        void ReportWithConversionId(string strActivityId)
        {
            AndroidJavaObject unityApplicationContext = GetApplicationContext();

            AndroidJavaClass dfpClass = new AndroidJavaClass("com.google.ads.conversiontracking.DoubleClickConversionReporter");

            // Five arguments are passed: the context, the ID, two nulls and false.
            dfpClass.CallStatic("reportWithConversionId", new object[] {unityApplicationContext, strActivityId, null, null, false});
        }

        AndroidJavaObject GetApplicationContext()
        {
            // Get current Unity activity.
            AndroidJavaClass pUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            // Unity exposes the running activity as the static currentActivity field.
            AndroidJavaObject pCurrentActivity = pUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

            // Call getApplicationContext() function on Unity activity.
            return pCurrentActivity.Call<AndroidJavaObject>("getApplicationContext");
        }
    }
}
