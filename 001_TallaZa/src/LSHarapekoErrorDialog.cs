/*
 * Shows an error popup whose three labels are filled from localization keys chosen by DialogType,
 * and closes itself when any button is clicked. Callers create it, call SetDialog, assign any of
 * OnOkClick, OnBackClick or OnCloseClick, and then show it. Each click handler closes the dialog
 * first and invokes its callback afterwards. After a callback has run, all three callbacks are
 * cleared.
 */
using UnityEngine;
using System.Collections;

public class LSHarapekoErrorDialog : SE9UIDialog {

	public enum DialogType {
		Top,
		Thanks,
		History,
		Help,
		Feed,
		AlreadyFullyFed,
	}

	public LSUILabel errorH1Message;
	public LSUILabel errorMainMessage;
	public LSUILabel errorSubMessage;

	public GameObject okButton;
	public GameObject backButton;
	public SE9UIGrid grid;

	public System.Action OnOkClick;
	public System.Action OnCloseClick;
	public System.Action OnBackClick;

	public DialogType dialogType = DialogType.Thanks;

	/// <summary>
	/// Returning true allows more than one instance of this dialog to be open at the same time.
	/// </summary>
	public override bool AllowsDuplicates { get { return true; } }

	protected override IEnumerator OnShow () {
		yield return StartCoroutine (base.OnShow ());
	}

	public void SetDialog (DialogType type) {
		string h1Message = string.Empty;
		string mainMessage = string.Empty;
		string subMessage = string.Empty;
		// Top and Help pick the same three keys. Every case calls SetButton() with its default, so
		// the back button is hidden for all types. A value not listed leaves all three labels as
		// empty strings.
		switch (type) {
			case DialogType.Top:
				h1Message = Localization.instance.Get ("ErrorPekota_Sippaisityatta");
				mainMessage = Localization.instance.Get ("ErrorPekota_Retry");
				subMessage = Localization.instance.Get ("ErrorPekota_NandomoSippai");
			SetButton ();
				break;
			case DialogType.Thanks:
				h1Message = Localization.instance.Get ("ErrorPekota_Watasenai");
				mainMessage = Localization.instance.Get ("ErrorPekota_RetryUketoru");
				subMessage = Localization.instance.Get ("ErrorPekota_NandomoSippai");
			SetButton();
				break;
			case DialogType.History:
				h1Message = Localization.instance.Get ("ErrorPekota_Miserarenai");
				mainMessage = Localization.instance.Get ("ErrorPekota_TuusinSippai");
				subMessage = Localization.instance.Get ("ErrorPekota_NandomoSippai");
			SetButton();
				break;
			case DialogType.Help:
				h1Message = Localization.instance.Get ("ErrorPekota_Sippaisityatta");
				mainMessage = Localization.instance.Get ("ErrorPekota_Retry");
				subMessage = Localization.instance.Get ("ErrorPekota_NandomoSippai");
			SetButton();
				break;
			case DialogType.Feed:
				h1Message = Localization.instance.Get ("ErrorPekota_Tabesaserenai");
				mainMessage = Localization.instance.Get ("ErrorPekota_Retry");
				subMessage = Localization.instance.Get ("ErrorPekota_NandomoSippai");
			SetButton();
				break;
			case DialogType.AlreadyFullyFed:
				h1Message = Localization.instance.Get ("ErrorPekota_Tabesaserenai");
				mainMessage = Localization.instance.Get ("ErrorPekota_OnakaMite");
				subMessage = Localization.instance.Get ("ErrorPekota_ItemHettenaiyo");
			SetButton();
				break;
		}

		errorH1Message.text =  h1Message;
		errorMainMessage.text = mainMessage;
		errorSubMessage.text = subMessage;
	}

	private void SetButton (bool isBackbuttonDisplay = false) {
		backButton.gameObject.SetActive(isBackbuttonDisplay);
		// Changing which grid children are active calls for a new layout, so the grid is flagged
		// to reposition its children.
		grid.repositionNow = true;
	}

	void Ok_Click (GameObject sender) {
		Close ();
		// When this callback is null, the reset is skipped and the other two callbacks stay
		// assigned.
		if (OnOkClick != null) {
			OnOkClick ();
			CallbackReset();
		}
	}

	void Back_Click (GameObject sender) {
		Close ();
		if (OnBackClick != null) {
			OnBackClick ();
			CallbackReset();
		}
	}

	void Close_Click (GameObject sender) {
		Close ();
		if (OnCloseClick != null) {
			OnCloseClick ();
			CallbackReset();
		}
	}

	/// <summary>
	/// Clearing all three delegates after one has run stops a later click on the same instance from
	/// replaying the previous caller's action.
	/// </summary>
	private void CallbackReset() {
		OnOkClick		= null;
		OnBackClick		= null;
		OnCloseClick	= null;
	}

    public override void Close()
	{
		base.Close();
	}

}
