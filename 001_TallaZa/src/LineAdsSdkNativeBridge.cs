/*
 * Static helpers that connect to the ads service with the class's key and app id, then make one
 * SDK call inside the connect callback and log its result. Each helper calls
 * LineAdsSdk.RequestConnect first and runs its action only in the delegate, so the action waits
 * for the connection handler. Overloads without an mId call the LineAdsSdk variant that takes
 * none. Start only switches SDK debug off.
 */
using UnityEngine;
using System.Collections;
using System;

public class LineAdsSdkNativeBridge : MonoBehaviour
{

	/*
	 * SCRIPT VARIABLES
	 */
	public GUISkin skin;

	/// <summary>
	/// Public statics read at call time: the key and app id when RequestConnect is invoked, and
	/// _publisherId only inside the callback, so later changes still affect pending callbacks.
	/// </summary>
	public static string _secretKey = "YOUR_SECRET_KEY";
	public static string _appId = "YOUR_APP_ID";
	public static string _publisherId = "YOUR_PUBLISHER_ID";
	/// <summary>
	/// Used for every offerwall opened from this class, and this class never changes it.
	/// </summary>
	private static LineAdsSdk.Orientation _orientation = LineAdsSdk.Orientation.Landscape;

	void Start() {
		LineAdsSdk.debug = false;
	}

	// valid Offerwall
	public static void ValidOfferwall(string _userId) {

		Debug.Log ("Valid Offerwall");
		
		// The result is only logged when the delegate runs, never returned to the caller.
		LineAdsSdk.RequestConnect(_secretKey, _appId, _userId, delegate {
			
			bool result = LineAdsSdk.ValidOfferwall(_publisherId);
			Debug.Log ("Valid Offerwall Result: " + result);
			
		});
	}

	// open Offerwall
	public static void OpenOfferwall(string _userId) {

		Debug.Log ("Open Offerwall");

		LineAdsSdk.RequestConnect(_secretKey, _appId, _userId, delegate {

			bool result = LineAdsSdk.OpenOfferwall(_publisherId, _orientation);
			Debug.Log ("Open Offerwall Result: " + result);
			
		});
	}

	// open Offerwall
	public static void OpenOfferwall(string _mId, string _userId) {
		
		Debug.Log ("Open Offerwall");
		
		LineAdsSdk.RequestConnect(_secretKey, _appId, _userId, delegate {
			
			bool result = LineAdsSdk.OpenOfferwall(_mId, _publisherId, _orientation);
			Debug.Log ("Open Offerwall Result: " + result);
			
		});
	}

	// request Install
	public static void RequestInstall(string _userId) {

		Debug.Log ("Request Install");

		LineAdsSdk.RequestConnect(_secretKey, _appId, _userId, delegate {
			
			// Unlike the two-argument overload, this one calls RequestInstall with no mId.
			bool result = LineAdsSdk.RequestInstall();
			Debug.Log ("Request Install Result: " + result);
			
		});
	}

	// request Install
	public static void RequestInstall(string _mId, string _userId) {
		
		Debug.Log ("Request Install");
		
		LineAdsSdk.RequestConnect(_secretKey, _appId, _userId, delegate {
			
			bool result = LineAdsSdk.RequestInstall(_mId);
			Debug.Log ("Request Install Result: " + result);
			
		});
	}
	
	// request Action
	public static void RequestAction(string _userId, String action) {

		Debug.Log ("Request Action");

		LineAdsSdk.RequestConnect(_secretKey, _appId, _userId, delegate {
			
			// This overload passes only the action; the three-argument version also passes _mId.
			bool result = LineAdsSdk.RequestAction(action);
			Debug.Log ("Request Action Result: " + result);
			
		});
	}
	
	// request Action
	public static void RequestAction(string _mId, string _userId, String action) {
		
		Debug.Log ("Request Action");
		
		LineAdsSdk.RequestConnect(_secretKey, _appId, _userId, delegate {

			bool result = LineAdsSdk.RequestAction(_mId, action);
			Debug.Log ("Request Action Result: " + result);
			
		});
	}

	// delete Queue
	public static void DeleteQueue(string _userId) {
		
		Debug.Log ("Delete Queue");
		
		LineAdsSdk.RequestConnect(_secretKey, _appId, _userId, delegate {
			
			bool result = LineAdsSdk.DeleteQueue();
			Debug.Log ("Delete Queue Result: " + result);
			
		});
	}
}
