using UnityEngine;
using System;

/// <summary>
/// The confirm dialog reports cancel on every close that was not preceded by OK, so OnCancel covers
/// the close button and any other dismissal.
/// </summary>
public class LSMarbleRetriesDeletionConfirmDialog : SE9UIDialog
{
	public event Action<LSMarbleRetriesDeletionConfirmDialog> OnOk;
	public event Action<LSMarbleRetriesDeletionConfirmDialog> OnCancel;

	bool okClicked = false;

	private void OnOkButtonClick (GameObject sender)
	{
		okClicked = true;
		if (OnOk != null) {
			OnOk (this);
		}
	}

	public override void Close ()
	{
		if (!okClicked) {
			if (OnCancel != null) {
				OnCancel (this);
			}
		}

		base.Close ();
	}

	/// <summary>
	/// Reset clears OnOk, OnCancel and the OK flag so a reused instance does not fire old handlers.
	/// </summary>
	public override void Reset ()
	{
		OnOk = null;
		OnCancel = null;
		okClicked = false;
		base.Reset ();
	}
}
