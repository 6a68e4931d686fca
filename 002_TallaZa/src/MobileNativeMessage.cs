/*
 * Opens an Android one-button message on construction. When it completes, OnComplete is called and
 * "complete" is dispatched again with the original event data.
 */
using System;
using UnityEngine;

using UnionAssets.FLE;


public class MobileNativeMessage : EventDispatcherBase {
	/// <summary>
	/// Starts empty, so OnCompleteListener can invoke it without a null check.
	/// </summary>
	public Action OnComplete = delegate {};


	
	
	public MobileNativeMessage(string title, string message) {
		// Defaults the button label to "Ok".
		init (title, message, "Ok");
	}
	
	public MobileNativeMessage(string title, string message, string ok) {
		init (title, message, ok);
	}
	
	private void init(string title, string message, string ok) {
		MNAndroidMessage androidDialog =  MNAndroidMessage.Create(title, message, ok);
		androidDialog.addEventListener ("complete", OnCompleteListener);
	}

	private void OnCompleteListener(CEvent e) {
		OnComplete ();
		dispatch("complete", e.data);
	}
}
