/*
 * Passes rating-prompt settings once per process to a native Android object, and later Setup calls
 * return without effect.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public static class AppRating
{
    /// <summary>
    /// Set only after the native call returns, so if that call throws the flag stays false and the
    /// next Setup tries again.
    /// </summary>
    private static bool isInitialize = false;

    [DllImport ("__Internal")]
    private static extern void _iRate_Setup (string title, string message, string btnLater, string btnOK, string appID, int daysUntilPrompt, int
                                              usesUntilPrompt, bool previewMode);

    public static void Setup (string title, string message, string btnLater, string btnOK, string appID, int daysUntilPrompt = 0, int usesUntilPrompt = 0, bool previewMode = false)
    {
        if (isInitialize)
        {
            return;
        }

        Debug.Log ("SETUP RATE on Android");
        AndroidJavaObject rate = new AndroidJavaObject ("jp.hottea.AppRater");
        // The eight values are passed in declaration order, with the zero defaults forwarded
        // unchanged.
        rate.Call ("setup",
            new object[8]{ title, message, btnLater, btnOK, appID,
                         daysUntilPrompt, usesUntilPrompt, previewMode });
        isInitialize = true;
    }
}
