/*
 * Exposes the Android ads SDK's Java singleton through static methods, which do nothing and return
 * false on other platforms. Each Android branch first calls Setup, which fetches the SDK instance
 * and the Unity current activity once and caches them in static fields. Cross promotion ads load
 * asynchronously. LoadCrossPromotion creates a Java CrossPromotion with a proxy listener, and the
 * listener's onLoadFinish stores that object in crossPromotionDic under its identifier.
 * PresentCrossPromotion and GetCrossPromotionIsReady look the object up there, and presenting
 * removes the entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LineAdsSdkAndroid
{

	/// <summary>
	/// Guards Setup so the JNI lookups run once; nothing resets it, so the cached objects are
	/// reused for every later call.
	/// </summary>
	private static bool _setup;
	private static AndroidJavaObject _sdk;
	private static AndroidJavaClass _unityPlayerClass;
	private static AndroidJavaObject _unityCurrentActivity;

	public static bool isLoadFinish { get; set; }
	/// <summary>
	/// Stays null until the first Setup call. Only onLoadFinish adds entries, keyed by the
	/// identifier read back from the Java object.
	/// </summary>
	public static Dictionary<string, AndroidJavaObject> crossPromotionDic;

	/// <summary>
	/// Must run before any use of _sdk, _unityCurrentActivity or crossPromotionDic, which is why
	/// every Android branch calls it first.
	/// </summary>
	private static void Setup() 
	{
		if (!_setup) 
		{
			Debug.Log("Setup...");
			
			AndroidJavaClass _classSDK = new AndroidJavaClass("com.linecorp.ads.sdk.android.LineAdsSdk");
			_sdk = _classSDK.CallStatic<AndroidJavaObject>("getInstance");
			
			Debug.Log("SDK..." + _sdk);
			
			_unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			
			Debug.Log("unityPlayerClass..." + _unityPlayerClass);
			
			_unityCurrentActivity = _unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
			
			Debug.Log("_unityCurrentActivity..." + _unityCurrentActivity);
			
			// Initialize Cross Promotion dictionary.

			crossPromotionDic = new Dictionary<string, AndroidJavaObject>();
			 
			_setup = true;
		}
	}

	// Debug
	public static bool debug
	{
		get
		{
			if (Application.platform == RuntimePlatform.Android) 
			{
				Setup();
				// Reads a Java field named debug on the SDK instance rather than calling a getter
				// method.
				return _sdk.Get<bool>("debug");
			}
			return false;
		}
		set
		{
			if (Application.platform == RuntimePlatform.Android) 
			{
				Setup();
				_sdk.Set<bool>("debug", value);
			}
		}
	}

	// Connect to Line Server
	public static void RequestConnect(string securityKey, string appId, string userId, Action handler) 
	{
		if (Application.platform == RuntimePlatform.Android) 
		{
			Setup();
			// The handler is wrapped as an AndroidJavaRunnable so the Java side can run it. The
			// bridge class chains its follow-up SDK calls inside this handler.
			_sdk.Call("requestConnect", _unityCurrentActivity, securityKey, appId, userId, new AndroidJavaRunnable(handler));
		}
	}

	// Valid Offerwall is ready or not
	public static bool ValidOfferwall(string publisherId)
	{
		if (Application.platform == RuntimePlatform.Android) 
		{
			Setup();
			return _sdk.Call<bool>("validOfferwall", publisherId);
		}
		return false;
	}

	// Open Offerwall
	public static bool OpenOfferwall(string mId, string publisherId, LineAdsSdk.Orientation orientation = LineAdsSdk.Orientation.Portrait)
	{
		if (Application.platform == RuntimePlatform.Android) 
		{
			Setup();
			// The orientation crosses JNI as its underlying int value.
			return _sdk.Call<bool>("openOfferwall", mId, publisherId, (int)orientation);
		}
		return false;
	}

	// Request an install
	public static bool RequestInstall(string mId)
	{
		if (Application.platform == RuntimePlatform.Android) 
		{
			Setup();
			return _sdk.Call<bool>("requestInstall", mId);
		}
		return false;
	}

	// Request an action
	public static bool RequestAction(string mId, string action)
	{
		if (Application.platform == RuntimePlatform.Android) 
		{
			Setup();
			return _sdk.Call<bool>("requestAction", mId, action);
		}
		return false;
	}

	// Delete the queue of unposted log information
	public static bool DeleteQueue()
	{
		if (Application.platform == RuntimePlatform.Android) 
		{
			Setup();
			return _sdk.Call<bool>("deleteQueue");
		}
		return false;
	}

	// Load Cross Promotion Ad
	public static void LoadCrossPromotion (string mId, string publisherId, LineAdsSdk.Orientation orientation, string identifier) {

		if (Application.platform == RuntimePlatform.Android) {

			Setup ();
			// The new object is not stored here. It only reaches crossPromotionDic through
			// onLoadFinish, so presenting straight after this call finds no entry.
			AndroidJavaObject crossPromotion = new AndroidJavaObject (
				"com.linecorp.ads.sdk.android.CrossPromotion", 
				_unityCurrentActivity,
				mId, 
				publisherId, 
				(int)orientation, 
				new CrossPromotionEvent ()
			);
			// The identifier is set before load so onLoadFinish can read it back with
			// getIdentifier and use it as the dictionary key.
			crossPromotion.Call("setIdentifier", identifier);
			Debug.Log ("crossPromotion: " + crossPromotion);
			crossPromotion.Call ("load");

		}
	}

	// Present Cross Promotion Ad
	public static void PresentCrossPromotion (string identifier) {

		if (Application.platform == RuntimePlatform.Android) {

			Setup ();

			// A missing key means loading has not yet finished successfully, or the ad was already
			// presented and removed.
			if (!crossPromotionDic.ContainsKey (identifier)) {
				Debug.LogError ("Did not found this cross promotion object.");
				return;
			}

			AndroidJavaObject crossPromtion = crossPromotionDic[identifier];

			if (crossPromtion == null) {
				Debug.LogError ("Can not file cross promotion object with this identifier: " + identifier);
				return;
			}
			// After this call the entry is removed, so each loaded ad is presented once, and a
			// second call with the same identifier logs an error.
			crossPromtion.Call ("presentFrom", _unityCurrentActivity);

			// remove this key.
			crossPromotionDic.Remove (identifier);
		}
	}

	// Is Cross Promotion Ad Ready or Not
	public static bool GetCrossPromotionIsReady (string identifier) {
		
		if (Application.platform == RuntimePlatform.Android) {
			
			Setup ();

			// Returns false before loading has finished, and also after the ad has been presented,
			// because presenting removes the entry.
			if (!crossPromotionDic.ContainsKey (identifier)) {
				Debug.Log ("Did not start loading yet.");
				return false;
			}

			AndroidJavaObject crossPromtion = crossPromotionDic[identifier];
			
			if (crossPromtion == null) {
				Debug.LogError ("Can not file cross promotion object with this identifier: " + identifier);
				return false;
			}
			
			return crossPromtion.Call<bool> ("getIsReady");

		}

		return false;
	}

	/// <summary>
	/// Java invokes these methods by name through the proxy, so their names must match the methods
	/// of the listener interface.
	/// </summary>
	private class CrossPromotionEvent : AndroidJavaProxy
	{
		public CrossPromotionEvent () : base ("com.linecorp.ads.sdk.android.CrossPromotionEventListener"){}

		private void onLoadFinish (AndroidJavaObject crossPromotion) {
			Debug.Log ("Unity CrossPromotion Load Finish.");

			// save cross promotion object into a dictionary for present.
			string identifier = crossPromotion.Call<string> ("getIdentifier");

			// Indexer assignment replaces any earlier object stored under the same identifier
			// instead of throwing.
			crossPromotionDic [identifier] = crossPromotion;

			isLoadFinish = true;
		}

		private void onLoadFail (AndroidJavaObject crossPromotion, string message) {
			Debug.Log ("Unity CrossPromotion Load Failed." + message);
			// The flag is also set on failure and on dismiss, so it marks that loading ended, not
			// that it succeeded.
			isLoadFinish = true;
		}

		private void onDismiss (AndroidJavaObject crossPromotion) {
			Debug.Log ("Unity CrossPromotion Dismiss");
			isLoadFinish = true;
		}

		/// <summary>
		/// Finds a scene object whose name equals the identifier and returns its
		/// LASCrossPromotionEventListener component, or null when no such object exists.
		/// </summary>
		private LASCrossPromotionEventListener FindListener (string identifier) {
			GameObject gameObject = GameObject.Find (identifier);
			if (gameObject == null) {
				return null;
			}
			return gameObject.GetComponent <LASCrossPromotionEventListener>();
		}
	}
}
