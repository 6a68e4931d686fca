/*
 * Returns a device country or language string by calling a static Java method on an Android plugin
 * class. Unity's current activity is passed as the argument and cached in a static field after the
 * first call.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public static class LanguageManager
{
    public enum LanguageOption
    {
        SimCountry,
        SettingLanguage
    }
    static AndroidJavaObject playerActivityContext;
    [DllImport("__Internal")]
    private static extern string GetSimCountry();
    [DllImport("__Internal")]
    private static extern string GetSettingLanguage();
    
    public static string GetDeviceLanguage(LanguageOption option)
    {
        string tempReturnString = string.Empty;
        // The activity is looked up only on the first call and reused after that.
        if (playerActivityContext == null)
        {
            AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            playerActivityContext = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        }
        AndroidJavaClass pluginClass = new AndroidJavaClass("jp.gmo.languagedecision.LanguageDecision");
        if(pluginClass!=null){
            // An option outside these two cases leaves the result as string.Empty.
            switch (option)
            {
                case LanguageOption.SimCountry:
                    tempReturnString = pluginClass.CallStatic<string>("GetSimCountry", playerActivityContext);
                    break;
                case LanguageOption.SettingLanguage:
                    tempReturnString = pluginClass.CallStatic<string>("GetSettingLanguage", playerActivityContext);
                    break;
            }
        }
		// These log lines call both Java methods again whatever the option is, so each call
		// reaches the plugin three times.
		Debug.Log ("pluginClass.CallStatic<string>(GetSimCountry,playerActivityContext)"+pluginClass.CallStatic<string>("GetSimCountry", playerActivityContext)); 
		Debug.Log ("pluginClass.CallStatic<string>(GetSettingLanguage,playerActivityContext)"+pluginClass.CallStatic<string>("GetSettingLanguage", playerActivityContext)); 

        return tempReturnString;
    }
}
