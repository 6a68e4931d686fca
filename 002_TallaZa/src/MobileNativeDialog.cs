/*
 * Holds popup text and opens an Android yes/no dialog on construction. When the dialog completes,
 * its result goes to the OnComplete delegate and is also dispatched as a "complete" event.
 */
using System;
using UnityEngine;
using UnionAssets.FLE;


public class MNPopup : EventDispatcher  {

	public string title;
	public string message;


}



public class MobileNativeDialog : EventDispatcherBase {

	/// <summary>
	/// Starts as an empty delegate, so OnCompleteListener can invoke it without a null check.
	/// </summary>
	public Action<MNDialogResult> OnComplete = delegate {};	
	
	

	public MobileNativeDialog(string title, string message) {
		init (title, message, "Yes", "No");
	}
	
	public MobileNativeDialog(string title, string message, string yes, string no) {
		init (title, message, yes, no);
	}
	private void init(string title, string message, string yes,  string no) {
		MNAndroidDialog dialog =  MNAndroidDialog.Create(title, message, yes, no);
		dialog.addEventListener ("complete", OnCompleteListener);
	}
	
	private void OnCompleteListener(CEvent e) {
		// The data is cast to MNDialogResult for the delegate, while the event forwards the uncast
		// data.
		OnComplete ((MNDialogResult)e.data);
		dispatch("complete", e.data);
	}

}
